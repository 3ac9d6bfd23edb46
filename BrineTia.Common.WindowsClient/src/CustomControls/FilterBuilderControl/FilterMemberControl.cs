/*
 * Base of the clickable parts of a filter group display. It turns the control's Click and
 * DoubleClick into ItemClick and ItemDoubleClick, which carry the control itself, and repaints
 * when Selected changes. It also holds the owning FilterGroupControl, which is set from outside.
 * Derived controls supply Member and paint their own highlight from Selected.
 */
using System;
using System.Windows.Forms;

using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	/// <summary>
	/// 	What FilterLogicalControl and FilterTermControl share: the parent group,
	/// 	the selection and the click events of IFilterMemberControl. Both paint
	/// 	their own text.
	/// </summary>
	public abstract class FilterMemberControl : UserControl, IFilterMemberControl {

		//Variables
		//**********************************
		private bool mSelected = false;
		private FilterGroupControl mParent = null;


		//Events
		//**********************************
		public event EventHandler<FilterControlEventArgs> ItemClick;
		public event EventHandler<FilterControlEventArgs> ItemDoubleClick;

		/// <summary>
		/// A handler's exception is logged, not rethrown, so a failing subscriber does not break
		/// the click; with no subscribers nothing is raised.
		/// </summary>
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
		protected FilterMemberControl() {
			// ResizeRedraw repaints the whole control on resize, which the full-rectangle
			// highlight and the aligned text of derived controls rely on.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
		}


		//Methods and Properties
		//**********************************
		public abstract IFilterMember Member { get; set; }

		public bool Selected {
			get { return mSelected; }
			set {
				mSelected = value;
				// Invalidate so the highlight appears or disappears at once.
				Invalidate();
			}
		}

		public FilterGroupControl ParentGroup {
			get { return mParent; }
			set { mParent = value; }
		}

		/// <summary>
		/// base.OnClick runs first, so plain Click subscribers are called before ItemClick.
		/// </summary>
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
