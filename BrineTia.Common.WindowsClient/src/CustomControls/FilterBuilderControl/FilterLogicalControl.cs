using System.Drawing;
using System.Windows.Forms;

using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	/// <summary>
	/// 	The box on the left of a group that shows how its members are
	/// 	combined (AND / OR). Clicks on it stand for clicks on the group.
	/// </summary>
	public class FilterLogicalControl : FilterMemberControl {

		//Variables
		//**********************************
		private FilterLogicalOperatorEnum mOperator = FilterLogicalOperatorEnum.And;


		//Methods and Properties
		//**********************************
		public FilterLogicalOperatorEnum LogicalOperator {
			get { return mOperator; }
			set {
				mOperator = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 	The group this operator belongs to.
		/// </summary>
		public override IFilterMember Member {
			get { return ParentGroup?.FilterGroup; }
			set { }
		}

		public override string Text {
			get { return mOperator == FilterLogicalOperatorEnum.And ? "AND" : "OR"; }
			set { }
		}

		public override Size GetPreferredSize(Size proposedSize) {
			Size lText = TextRenderer.MeasureText(Text, Font);
			return new Size(lText.Width + 16, lText.Height + 12);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(Selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, ClientRectangle);
			using(Font lBold = new Font(Font, FontStyle.Bold))
				TextRenderer.DrawText(e.Graphics, Text, lBold, ClientRectangle,
					Selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}
}
