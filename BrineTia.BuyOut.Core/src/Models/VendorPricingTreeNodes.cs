using System.Collections.Generic;

namespace BrineTia.BuyOut.Core.Models {
	/// <summary>
	/// A standard phase in the vendor pricing tree, with its child phases and its items, each keyed
	/// by id.
	/// </summary>
	public class VendorPricingTreePhaseNode {
		public VendorPricingTreePhaseNode(StandardPhase phase) {
			Phase = phase;
		}

		public StandardPhase Phase { get; private set; }

		public long ID {
			get {
				return Phase.StandardPhaseId;
			}
		}

		public Dictionary<long, VendorPricingTreePhaseNode> ChildPhases { get; } = new Dictionary<long, VendorPricingTreePhaseNode>();
		public Dictionary<long, VendorPricingTreeItemNode> Items { get; } = new Dictionary<long, VendorPricingTreeItemNode>();
	}

	/// <summary>
	/// A standard item in the vendor pricing tree.
	/// </summary>
	public class VendorPricingTreeItemNode {
		public VendorPricingTreeItemNode(StandardItem item) {
			Item = item;
		}

		public StandardItem Item { get; private set; }

		public long ID {
			get {
				return Item.StandardItemId;
			}
		}
	}

	/// <summary>
	/// A vendor in the vendor pricing tree, with the standard phases it has prices under.
	/// </summary>
	public class VendorPricingTreeVendorNode {
		public VendorPricingTreeVendorNode(Company vendor) {
			Vendor = vendor;
		}

		public Company Vendor { get; private set; }

		public long ID {
			get {
				return Vendor.CompanyId;
			}
		}

		public Dictionary<long, VendorPricingTreePhaseNode> ChildPhases { get; } = new Dictionary<long, VendorPricingTreePhaseNode>();
	}
}
