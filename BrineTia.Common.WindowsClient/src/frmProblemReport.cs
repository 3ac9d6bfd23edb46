using System.Windows.Forms;
using BrineTia.Common.Diagnostics;

namespace BrineTia.Common.WindowsClient
{
	/// <summary>
	/// Lets the user fill in a ProblemReport: contact details, the problem and its impact, the
	/// service provider to copy, and files to attach. The report is written only on OK.
	/// </summary>
	public partial class frmProblemReport : CommunicationDialogBase
	{
		private ProblemReport mReport;

		public frmProblemReport()
		{
			InitializeComponent();
			zzFillList(ddlImpactSeverity, typeof(ProblemReport.SeverityEnum));
		}

		public DialogResult ShowDialog(IWin32Window parent, ProblemReport report)
		{
			mReport = report;
			return ShowDialog(parent);
		}

		protected override void zzCopyDataToUI()
		{
			zzCopyContactToUI(mReport);
			txtProblemType.Text = mReport.ProblemType ?? "";
			txtProblemDescription.Text = mReport.ProblemDescription ?? "";
			txtProblemBegan.Text = mReport.ProblemBegan ?? "";
			txtProblemEnvironmentChanges.Text = mReport.ProblemEnvironmentChanges ?? "";
			txtProblemForOtherUsers.Text = mReport.ProblemForOtherUsers ?? "";
			txtImpactDescription.Text = mReport.ImpactDescription ?? "";
			ddlImpactSeverity.SelectedIndex = (int)mReport.ImpactSeverity;
		}

		protected override void zzCopyUIToData()
		{
			zzCopyContactToData(mReport);
			mReport.ProblemType = txtProblemType.Text.Trim();
			mReport.ProblemDescription = txtProblemDescription.Text.Trim();
			mReport.ProblemBegan = txtProblemBegan.Text.Trim();
			mReport.ProblemEnvironmentChanges = txtProblemEnvironmentChanges.Text.Trim();
			mReport.ProblemForOtherUsers = txtProblemForOtherUsers.Text.Trim();
			mReport.ImpactDescription = txtImpactDescription.Text.Trim();
			mReport.ImpactSeverity = (ProblemReport.SeverityEnum)ddlImpactSeverity.SelectedIndex;
		}

		/// <summary>
		/// Support also needs a description of the problem.
		/// </summary>
		protected override bool zzIsValid()
		{
			if (!base.zzIsValid())
				return false;
			if (Utility.IsBlank(txtProblemDescription.Text))
				return zzRefuse(tabProblem, txtProblemDescription, "Please describe the problem.");
			return true;
		}
	}
}
