namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A phase of the standard item catalogue that vendor pricing is stored against. Phases nest
	/// through ParentPhaseId.
	/// </summary>
	public class StandardPhase : ModelBase {
		public long StandardPhaseId { get; set; } = 0;
		public string PhaseCode { get; set; } = "";
		/// <summary>
		/// Null or zero marks a top-level phase.
		/// </summary>
		[NullIfLongZero]
		public long? ParentPhaseId { get; set; } = null;
		public string Description { get; set; } = "";
		public string Notes { get; set; } = "";

		public override string ToString() {
			return PhaseCode + " - " + Description;
		}
	}
}
