/*
 * Holds the header of one estimate, tied to a buy-out package by BuyOutPackageId. It adds a typed
 * Clone and a caption that puts the estimate name in double quotes after the word Estimate.
 */
using BrineTia.Common;


namespace BrineTia.BuyOut.Core.Models {
	public class Estimate : ModelBase {

		public long EstimateId { get; set; } = 0;
		public long BuyOutPackageId { get; set; } = 0;
		public string Name { get; set; } = "";
		public string JobNumber { get; set; } = "";
		public string Estimator { get; set; } = "";
		public string EstimatingId { get; set; } = "";

		public override string ToString() {
			return Name;
		}

		// re-declare clone to avoid unnecessary casting...
		public new Estimate Clone() {
			return (Estimate)base.Clone<Estimate>();
		}

		/// <summary>
		/// The caption is "Estimate " followed by the name as Str.Quote formats it with a
		/// double-quote character.
		/// </summary>
		public override string EntityCaption {
			get {
				return "Estimate " + Str.Quote(Name, '"');
			}
		}

	}
}
