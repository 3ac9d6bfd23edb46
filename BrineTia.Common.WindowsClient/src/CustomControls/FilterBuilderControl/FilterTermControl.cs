/*
 * Shows one filter term as one line of text, rebuilt from the term's column, operator and value.
 * It is rebuilt whenever the term is assigned or raises MemberChanged. The setter moves the
 * MemberChanged subscription from the old term to the new one. Each update resets Text, lays out
 * this control and its parent again, and repaints; the size comes from the measured text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BrineTia.Common.Filters;

namespace BrineTia.Common.WindowsClient.CustomControls.FilterBuilderControl {
	/// <summary>
	/// 	One term of a group, shown as a line of text such as
	/// 	"Quote.Vendor like 'Acme%'". It follows changes of its term.
	/// </summary>
	public class FilterTermControl : FilterMemberControl {

		//Variables
		//**********************************
		private FilterTerm mTerm = null;


		//Construction
		//**********************************
		public FilterTermControl() {
			this.AutoSize = true;
			this.BackColor = SystemColors.Window;
		}


		//Control Events
		//**********************************
		private void MTerm_MemberChanged(object sender, FilterEventArgs e) {
			zzUpdateUI();
		}


		//Methods and Properties
		//**********************************
		public FilterTerm FilterTerm {
			get { return mTerm; }
			set {
				// Unhooking the replaced term stops it from updating this control later.
				if(mTerm != null) mTerm.MemberChanged -= MTerm_MemberChanged;
				mTerm = value;
				if(mTerm != null) mTerm.MemberChanged += MTerm_MemberChanged;
				zzUpdateUI();
			}
		}

		public override IFilterMember Member {
			get { return mTerm; }
			// A member that is not a FilterTerm throws InvalidCastException; null passes and
			// clears the text.
			set { FilterTerm = (FilterTerm)value; }
		}

		public override Size GetPreferredSize(Size proposedSize) {
			Size lText = TextRenderer.MeasureText(Text, Font);
			return new Size(lText.Width + 12, lText.Height + 12);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(Selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, ClientRectangle);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle,
				Selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}


		//Non Exposed Functions
		//**********************************
		private void zzUpdateUI() {
			Text = zzDescription();
			PerformLayout();
			// With AutoSize on, new text can change the size, so the parent must arrange its
			// children again.
			if(Parent != null) Parent.PerformLayout();
			Invalidate();
		}

		/// <summary>
		/// 	Column, operator and value in words; text values are quoted.
		/// </summary>
		private string zzDescription() {
			// A term with no column shows no text.
			if(mTerm == null || mTerm.Column == null) return "";
			string lColumn = mTerm.Column.TableName + "." + mTerm.Column.Caption;
			string lOperator = Str.TitleCaseify(mTerm.Operator.ToString()).ToLower();
			object lValue = mTerm.Value;
			string lValueText;
			// A string value Acme% becomes 'Acme%'. A DateTime at midnight shows only its short
			// date. Anything else goes through Convert.ToString, so null gives an empty value
			// after the operator.
			if(lValue is string) lValueText = "'" + lValue + "'";
			else if(lValue is DateTime && ((DateTime)lValue).TimeOfDay == TimeSpan.Zero) lValueText = ((DateTime)lValue).ToShortDateString();
			else lValueText = Convert.ToString(lValue);
			return lColumn + " " + lOperator + " " + lValueText;
		}
	}
}
