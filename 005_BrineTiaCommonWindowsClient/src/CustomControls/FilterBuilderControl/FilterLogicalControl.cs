using System;
using System.Drawing;
using System.Windows.Forms;

using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	/// <summary>
	/// 	The box on the left of a group that shows how its members are
	/// 	combined (AND / OR). Clicks on it stand for clicks on the group.
	/// </summary>
	public class FilterLogicalControl : UserControl, IFilterMemberControl {

		//Variables
		//**********************************
		private FilterLogicalOperatorEnum mOperator = FilterLogicalOperatorEnum.And;
		private bool mSelected = false;
		private FilterGroupControl mParent = null;


		//Events
		//**********************************
		public event EventHandler<FilterControlEventArgs> ItemClick;
		public event EventHandler<FilterControlEventArgs> ItemDoubleClick;

		private void zzRaise(EventHandler<FilterControlEventArgs> lDelegate, string eventName) {
			try {
				if(lDelegate == null) return;
				lDelegate(this, new FilterControlEventArgs(this));
			} catch(Exception ex) {
				Logging.LogEventException<FilterControlEventArgs>(ex, eventName, lDelegate);
			}
		}


		//Construction
		//**********************************
		public FilterLogicalControl() {
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}


		//Methods and Properties
		//**********************************
		public FilterLogicalOperatorEnum LogicalOperator {
			get { return mOperator; }
			set {
				mOperator = value;
				Invalidate();
			}
		}

		public bool Selected {
			get { return mSelected; }
			set {
				mSelected = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 	The group this operator belongs to.
		/// </summary>
		public IFilterMember Member {
			get { return mParent?.FilterGroup; }
			set { }
		}

		public FilterGroupControl ParentGroup {
			get { return mParent; }
			set { mParent = value; }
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
			Rectangle lRect = ClientRectangle;
			if(mSelected) e.Graphics.FillRectangle(SystemBrushes.Highlight, lRect);
			TextRenderer.DrawText(e.Graphics, Text, new Font(Font, FontStyle.Bold), lRect,
				mSelected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}

		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			zzRaise(ItemClick, "ItemClick");
		}

		protected override void OnDoubleClick(EventArgs e) {
			base.OnDoubleClick(e);
			zzRaise(ItemDoubleClick, "ItemDoubleClick");
		}
	}
}
