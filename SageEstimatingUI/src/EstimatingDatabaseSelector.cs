/*
 * A WinForms user control for picking a server and three databases on it, which exposes the choice
 * as one semicolon-joined string through DatabaseName. Initialize and the DatabaseName setter both
 * split that string into four pieces, set the server box, and refresh the three combo boxes with
 * the saved names. When the user edits the server, the TextChanged handler refreshes the three
 * combos using whatever each one currently shows. The mInit flag is shared by all three paths and
 * stops the handler from starting a second refresh while code sets the server itself.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BrineTia.BuyOut.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.PlugIns.WindowsClient
{
	public class EstimatingDatabaseSelector : DatabaseSelectorBase
	{
		private Label label1;
		private BrineTia.Common.WindowsClient.CustomControls.ServerComboBox txtServer;
		private GroupBox groupBox1;
		private Label lblStdItems;
		private Label lblAddressBook;
		private Label lblEstimates;
		private PictureBox picStdItems;
		private PictureBox picAddressBook;
		private PictureBox picEstimating;
		private BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox ddlStdItems;
		private BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox ddlAddressBook;
		private BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox ddlEstimates;
		/// <summary>
		/// Suppresses the server TextChanged refresh while code sets the server itself. It starts
		/// true, so server edits refresh nothing until Initialize or the setter clears it.
		/// </summary>
		private bool mInit = true;
		private System.ComponentModel.IContainer components = null;

		public EstimatingDatabaseSelector()
		{
			InitializeComponent();
			txtServer.TextChanged += TxtServer_TextChanged;
		}

		/// <summary>
		/// Unlike the setter, this refreshes all three lists even when the server is unchanged.
		/// Exceptions are logged and not rethrown, so the caller sees no failure.
		/// </summary>
		public override void Initialize(string databaseIdentifier)
		{
			try
			{
				mInit = true;
				string vServerName = "";
				string vEstimatesDbName = "";
				string vAddressBookDbName = "";
				string vStdItemsDbName = "";

				// A null identifier throws inside Split, which lands in the catch and is only
				// logged, whereas the setter maps null to "".
				zzParseDatabaseIdentifier(databaseIdentifier, ref vServerName, ref vEstimatesDbName, ref vAddressBookDbName, ref vStdItemsDbName);

				// Set while mInit is true so the handler does not refresh with the combos' current
				// text. The lists are refreshed below with the saved names instead.
				txtServer.Text = vServerName;
				// Each combo is passed a different SageEstimating check along with its own saved
				// name.
				ddlEstimates.RefreshListAync(vServerName, vEstimatesDbName, SageEstimating.IsEstimatingDatabase);
				ddlAddressBook.RefreshListAync(vServerName, vAddressBookDbName, SageEstimating.IsAddressBookDatabase);
				ddlStdItems.RefreshListAync(vServerName, vStdItemsDbName, SageEstimating.IsItemDatabase);
			}
			catch (Exception ex)
			{
				BrineTia.Common.Diagnostics.Logging.LogException(ex);
			}
			finally
			{
				// Cleared even on failure so later server edits still refresh the lists.
				mInit = false;
			}
		}

		private void TxtServer_TextChanged(object sender, EventArgs e)
		{
			if (mInit) return;

			// Each combo's current text is passed in place of a saved name, so the refresh is
			// asked to keep what the user had already chosen.
			ddlEstimates.RefreshListAync(txtServer.Text, ddlEstimates.Text, SageEstimating.IsEstimatingDatabase);
			ddlAddressBook.RefreshListAync(txtServer.Text, ddlAddressBook.Text, SageEstimating.IsAddressBookDatabase);
			ddlStdItems.RefreshListAync(txtServer.Text, ddlStdItems.Text, SageEstimating.IsItemDatabase);
		}

		private void EstimatingDatabaseSelector_Resize(object sender, EventArgs e)
		{
			// The height fits the group box: 196 at the designer's font, more where a larger font
			// scales the controls up (MinimumSize and MaximumSize are not scaled); width is kept at
			// 300 or more.
			Height = groupBox1.Bottom + 3;
			if (Width < 300) Width = 300;
		}

		public override string DatabaseName
		{
			get
			{
				// Four pieces, e.g. "SRV;Est;Book;Items"; "" until every piece is chosen, so the
				// settings' check asks for the estimating database.
				string[] vDatabaseNames = { txtServer.Text, ddlEstimates.Text, ddlAddressBook.Text, ddlStdItems.Text };
				if (vDatabaseNames.Contains("")) return "";
				return string.Join(";", vDatabaseNames);
			}
			set
			{
				string vServerName = "";
				string vEstimatesDbName = "";
				string vAddressBookDbName = "";
				string vStdItemsDbName = "";
				// With null or "", Split yields one empty piece, so all four names become "". If
				// the server box already shows "", only the combos are cleared.
				string vText = value ?? "";

				zzParseDatabaseIdentifier(vText, ref vServerName, ref vEstimatesDbName, ref vAddressBookDbName, ref vStdItemsDbName);

				// Only a server change reloads the lists. Otherwise the names are just set on the
				// combos already loaded.
				if (txtServer.Text != vServerName)
				{
					mInit = true;

					txtServer.Text = vServerName;
					ddlEstimates.RefreshListAync(txtServer.Text, vEstimatesDbName, SageEstimating.IsEstimatingDatabase);
					ddlAddressBook.RefreshListAync(txtServer.Text, vAddressBookDbName, SageEstimating.IsAddressBookDatabase);
					ddlStdItems.RefreshListAync(txtServer.Text, vStdItemsDbName, SageEstimating.IsItemDatabase);

					mInit = false;
				}
				else
				{
					// Setting combo text does not touch the server box, so mInit is not needed on
					// this path.
					ddlEstimates.Text = vEstimatesDbName;
					ddlAddressBook.Text = vAddressBookDbName;
					ddlStdItems.Text = vStdItemsDbName;
				}
			}
		}

		/// <summary>
		/// Pieces are positional: server, estimates, address book, standard items. Missing pieces
		/// become "" and extras are ignored, so "SRV;Est" leaves the last two empty.
		/// </summary>
		private void zzParseDatabaseIdentifier(string text, ref string serverName, ref string estimatesDbName, ref string addressBookDbName, ref string stdItemsDbName)
		{
			// Split keeps empty entries, so ";Est" gives server "" and estimates "Est".
			string[] vPieces = text.Split(';');

			serverName = vPieces.Count() >= 1 ? vPieces[0] : "";
			estimatesDbName = vPieces.Count() >= 2 ? vPieces[1] : "";
			addressBookDbName = vPieces.Count() >= 3 ? vPieces[2] : "";
			stdItemsDbName = vPieces.Count() >= 4 ? vPieces[3] : "";
		}

		protected override void Dispose(bool disposing)
		{
			// InitializeComponent never creates components, so it stays null unless something else
			// assigns it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EstimatingDatabaseSelector));
			label1 = new Label();
			groupBox1 = new GroupBox();
			ddlStdItems = new BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox();
			ddlAddressBook = new BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox();
			ddlEstimates = new BrineTia.Common.WindowsClient.CustomControls.DatabaseComboBox();
			lblStdItems = new Label();
			lblAddressBook = new Label();
			lblEstimates = new Label();
			picStdItems = new PictureBox();
			picAddressBook = new PictureBox();
			picEstimating = new PictureBox();
			txtServer = new BrineTia.Common.WindowsClient.CustomControls.ServerComboBox();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)picStdItems).BeginInit();
			((System.ComponentModel.ISupportInitialize)picAddressBook).BeginInit();
			((System.ComponentModel.ISupportInitialize)picEstimating).BeginInit();
			SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(0, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(141, 13);
			label1.TabIndex = 0;
			label1.Text = "Sage Estimating SQL Server";
			// 
			// groupBox1
			// 
			groupBox1.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			groupBox1.Controls.Add(ddlStdItems);
			groupBox1.Controls.Add(ddlAddressBook);
			groupBox1.Controls.Add(ddlEstimates);
			groupBox1.Controls.Add(lblStdItems);
			groupBox1.Controls.Add(lblAddressBook);
			groupBox1.Controls.Add(lblEstimates);
			groupBox1.Controls.Add(picStdItems);
			groupBox1.Controls.Add(picAddressBook);
			groupBox1.Controls.Add(picEstimating);
			groupBox1.Location = new System.Drawing.Point(0, 48);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(500, 145);
			groupBox1.TabIndex = 2;
			groupBox1.TabStop = false;
			groupBox1.Text = "Databases";
			// 
			// ddlStdItems
			// 
			ddlStdItems.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			ddlStdItems.BackColor = System.Drawing.SystemColors.Window;
			ddlStdItems.Location = new System.Drawing.Point(145, 91);
			ddlStdItems.Name = "ddlStdItems";
			ddlStdItems.Size = new System.Drawing.Size(325, 21);
			ddlStdItems.TabIndex = 11;
			// 
			// ddlAddressBook
			// 
			ddlAddressBook.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			ddlAddressBook.BackColor = System.Drawing.SystemColors.Window;
			ddlAddressBook.Location = new System.Drawing.Point(145, 61);
			ddlAddressBook.Name = "ddlAddressBook";
			ddlAddressBook.Size = new System.Drawing.Size(325, 21);
			ddlAddressBook.TabIndex = 10;
			// 
			// ddlEstimates
			// 
			ddlEstimates.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			ddlEstimates.BackColor = System.Drawing.SystemColors.Window;
			ddlEstimates.Location = new System.Drawing.Point(145, 31);
			ddlEstimates.Name = "ddlEstimates";
			ddlEstimates.Size = new System.Drawing.Size(325, 21);
			ddlEstimates.TabIndex = 9;
			// 
			// lblStdItems
			// 
			lblStdItems.AutoSize = true;
			lblStdItems.Location = new System.Drawing.Point(53, 96);
			lblStdItems.Name = "lblStdItems";
			lblStdItems.Size = new System.Drawing.Size(78, 13);
			lblStdItems.TabIndex = 5;
			lblStdItems.Text = "Standard Items";
			// 
			// lblAddressBook
			// 
			lblAddressBook.AutoSize = true;
			lblAddressBook.Location = new System.Drawing.Point(53, 66);
			lblAddressBook.Name = "lblAddressBook";
			lblAddressBook.Size = new System.Drawing.Size(73, 13);
			lblAddressBook.TabIndex = 4;
			lblAddressBook.Text = "Address Book";
			// 
			// lblEstimates
			// 
			lblEstimates.AutoSize = true;
			lblEstimates.Location = new System.Drawing.Point(53, 36);
			lblEstimates.Name = "lblEstimates";
			lblEstimates.Size = new System.Drawing.Size(52, 13);
			lblEstimates.TabIndex = 3;
			lblEstimates.Text = "Estimates";
			// 
			// picStdItems
			// 
			picStdItems.Image = (System.Drawing.Image)resources.GetObject("picStdItems.Image");
			picStdItems.Location = new System.Drawing.Point(23, 91);
			picStdItems.Name = "picStdItems";
			picStdItems.Size = new System.Drawing.Size(24, 24);
			picStdItems.TabIndex = 2;
			picStdItems.TabStop = false;
			// 
			// picAddressBook
			// 
			picAddressBook.Image = (System.Drawing.Image)resources.GetObject("picAddressBook.Image");
			picAddressBook.Location = new System.Drawing.Point(23, 61);
			picAddressBook.Name = "picAddressBook";
			picAddressBook.Size = new System.Drawing.Size(24, 24);
			picAddressBook.TabIndex = 1;
			picAddressBook.TabStop = false;
			// 
			// picEstimating
			// 
			picEstimating.Image = (System.Drawing.Image)resources.GetObject("picEstimating.Image");
			picEstimating.Location = new System.Drawing.Point(23, 31);
			picEstimating.Name = "picEstimating";
			picEstimating.Size = new System.Drawing.Size(24, 24);
			picEstimating.TabIndex = 0;
			picEstimating.TabStop = false;
			// 
			// txtServer
			// 
			txtServer.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			txtServer.Location = new System.Drawing.Point(0, 16);
			txtServer.Name = "txtServer";
			txtServer.Size = new System.Drawing.Size(500, 26);
			txtServer.TabIndex = 1;
			// 
			// EstimatingDatabaseSelector
			// 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
			AutoScroll = true;
			Controls.Add(groupBox1);
			Controls.Add(txtServer);
			Controls.Add(label1);
			MinimumSize = new System.Drawing.Size(300, 196);
			MaximumSize = new System.Drawing.Size(10000, 0);
			Name = "EstimatingDatabaseSelector";
			Size = new System.Drawing.Size(500, 196);
			Resize += EstimatingDatabaseSelector_Resize;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)picStdItems).EndInit();
			((System.ComponentModel.ISupportInitialize)picAddressBook).EndInit();
			((System.ComponentModel.ISupportInitialize)picEstimating).EndInit();
			ResumeLayout(false);
			PerformLayout();

        }
		#endregion
	}
}
