/*
 * Models one phase of an estimate. A phase can form a tree through ParentPhaseId, which is null
 * for a top-level phase, and through the ChildPhases list. ID reports PhaseId, and ToString joins
 * the trimmed code and description.
 */
using System;
using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Models {
	public class EstimatePhase : ModelBase {

		/// <summary>
		/// Stays null until ChildPhases is first read or set.
		/// </summary>
		private List<EstimatePhase> mChildPhases;

		public long PhaseId { get; set; } = 0;
		[NullIfLongZero]
		public long? ParentPhaseId { get; set; } = null;
		public long EstimateId { get; set; } = 0;
		public string PhaseCode { get; set; } = "";
		public string Description { get; set; } = "";
		public string EstimatingId { get; set; } = "";

		/// <summary>
		/// The first read creates an empty list, so a new phase has no children rather than a null
		/// list. The public setter can replace the list outright.
		/// </summary>
		public List<EstimatePhase> ChildPhases {
			get {
				if (mChildPhases == null)
					mChildPhases = new List<EstimatePhase>();
				return mChildPhases;
			}
			set {
				mChildPhases = value;
			}
		}

		public override string ToString() {
			// Both parts are trimmed first, so PhaseCode "01 " and Description " Site" give "01 -
			// Site". A null PhaseCode or Description would throw here.
			return PhaseCode.Trim() + " - " + Description.Trim();
		}

		/// <summary>
		/// Maps ModelBase's ID onto PhaseId.
		/// </summary>
		public override long ID {
			get {
				return PhaseId;
			}
		}

		// re-declare clone to avoid unnecessary casting...
		public new EstimatePhase Clone() {
			return (EstimatePhase)base.Clone<EstimatePhase>();
		}
	}
}
