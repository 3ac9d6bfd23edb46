using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// Lets the user fill in an EnhancementRequest: contact details, the enhancement and its
	/// importance, the service provider to copy, and files to attach. The request is written only
	/// on OK.
	/// </summary>
	public partial class frmEnhancementRequest : CommunicationDialogBase
	{
		private EnhancementRequest mRequest;

		public frmEnhancementRequest()
		{
			InitializeComponent();
			zzFillList(ddlImpactSeverity, typeof(EnhancementRequest.ImportanceEnum));
		}

		public DialogResult ShowDialog(IWin32Window parent, EnhancementRequest request)
		{
			mRequest = request;
			return ShowDialog(parent);
		}

		protected override void zzCopyDataToUI()
		{
			zzCopyContactToUI(mRequest);
			txtEnhancementDescription.Text = mRequest.EnhancementDescription ?? "";
			txtImpactDescription.Text = mRequest.ImpactDescription ?? "";
			ddlImpactSeverity.SelectedIndex = (int)mRequest.ImpactSeverity;
		}

		protected override void zzCopyUIToData()
		{
			zzCopyContactToData(mRequest);
			mRequest.EnhancementDescription = txtEnhancementDescription.Text.Trim();
			mRequest.ImpactDescription = txtImpactDescription.Text.Trim();
			mRequest.ImpactSeverity = (EnhancementRequest.ImportanceEnum)ddlImpactSeverity.SelectedIndex;
		}

		/// <summary>
		/// Development also needs a description of the enhancement.
		/// </summary>
		protected override bool zzIsValid()
		{
			if (!base.zzIsValid())
				return false;
			if (Utility.IsBlank(txtEnhancementDescription.Text))
				return zzRefuse(tabEnhancement, txtEnhancementDescription, "Please describe the enhancement.");
			return true;
		}
	}
}
