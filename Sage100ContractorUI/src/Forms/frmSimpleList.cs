using System;
using System.Data;
using System.Windows.Forms;
using BrineTia.Common.WindowsClient;

namespace BrineTia.BuyOut.PlugIns.WindowsClient.Forms
{
	/// <summary>
	/// Lists items of two columns, an id and a description (jobs, tax groups), and returns the one
	/// chosen.
	/// </summary>
	public partial class frmSimpleList : DialogBase
	{
		private DataTable mItems;
		private string mItemName = "";
		private string mId = "";
		private string mDescription = "";

		public frmSimpleList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// itemName names one item in messages ("job"); id and description come back changed only
		/// with OK.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window parent, string title, string itemName, DataTable items, ref string id, ref string description)
		{
			Text = title;
			mItemName = itemName;
			mItems = items;
			mId = id ?? "";
			mDescription = description ?? "";

			DialogResult result = ShowDialog(parent);
			if (result == DialogResult.OK)
			{
				id = mId;
				description = mDescription;
			}
			return result;
		}

		protected override void zzCopyDataToUI()
		{
			lvwItems.Columns[0].Text = mItems.Columns[0].ColumnName;
			lvwItems.Columns[1].Text = mItems.Columns[1].ColumnName;
			lvwItems.Items.Clear();
			foreach (DataRow row in mItems.Rows)
			{
				ListViewItem item = lvwItems.Items.Add(Convert.ToString(row[0]));
				item.SubItems.Add(Convert.ToString(row[1]));
				// The item passed in is selected when it is in the list.
				if (item.Text == mId) item.Selected = true;
			}
		}

		protected override void zzCopyUIToData()
		{
			mId = lvwItems.SelectedItems[0].Text;
			mDescription = lvwItems.SelectedItems[0].SubItems[1].Text;
		}

		protected override bool zzIsValid()
		{
			if (lvwItems.SelectedItems.Count == 1) return true;

			Messaging.Alert(this, "Select a " + mItemName + " from the list.", Text);
			return false;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (lvwItems.SelectedItems.Count == 1) lvwItems.SelectedItems[0].EnsureVisible();
		}

		private void lvwItems_DoubleClick(object sender, EventArgs e)
		{
			if (lvwItems.SelectedItems.Count == 1) DialogResult = DialogResult.OK;
		}
	}
}
