/*
 * Manages the BuyOut databases on the server typed into txtServer. Each listed Database is the Tag
 * of its ListViewItem, and its status and drop events keep that row current. zzShowSelected is the
 * common step after every list or selection change: it enables the commands and, only for a
 * database whose status is Good, reloads its users and plug-in settings. The settings are read
 * into mSettings through a separate Database, and each plug-in choice builds a selector control
 * from that plug-in's UI assembly. Save writes mSettings back with the current plug-ins and
 * selector database names.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrineTia.Common;
using BrineTia.Common.WindowsClient;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.BuyOut.Core.Data;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.PlugIns.WindowsClient;
using BrineTia.BuyOut.WindowsClient.CustomControls;

namespace BrineTia.BuyOut.WindowsClient.DatabaseManager
{
	/// <summary>
	/// The administrator's window: the BuyOut databases of one server, their users and the
	/// estimating and operations plug-ins each one works with.
	/// </summary>
	public partial class frmMain : FormBase
	{
		/// <summary>
		/// Shared application object: it supplies the plug-in lists and is passed to every Database
		/// that reads or writes settings.
		/// </summary>
		private readonly BuyOutApplication mApp = new BuyOutApplication();
		/// <summary>
		/// Null while no database with Good status is selected; Save and the operations Settings
		/// button do nothing while it is null.
		/// </summary>
		private DatabaseSettings mSettings = null;
		/// <summary>
		/// The operations plug-in that mSettings.OperationsSettings belong to.
		/// </summary>
		private string mOperationsSettingsType = "";
		/// <summary>
		/// The selector controls currently in the two panels, or null when no plug-in is chosen or
		/// its UI assembly has none. Their DatabaseName values are what Save stores.
		/// </summary>
		private DatabaseSelectorBase mEstimatingSelector = null;
		private DatabaseSelectorBase mOperationsSelector = null;

		public frmMain()
		{
			InitializeComponent();
			lblCurrentVersion.Text = "This program works with database version " + Database.CurrentVersion + ".";
		}

		private void frmMain_Load(object sender, EventArgs e)
		{
			// The server list is not filled here: filling it picks its first server and connects.
			zzShowSelected();
		}

		private void txtServer_TextChanged(object sender, EventArgs e)
		{
			zzListDatabases();
		}

		private void cmdRefresh_Click(object sender, EventArgs e)
		{
			zzListDatabases();
		}

		private void lvwDatabases_SelectedIndexChanged(object sender, EventArgs e)
		{
			zzShowSelected();
		}

		private void cmdCreate_Click(object sender, EventArgs e)
		{
			Database db = null;
			try
			{
				string serverName = txtServer.Text.Trim();
				if (serverName == "")
				{
					Messaging.Alert(this, "Please enter the server first.", "Create Database");
					return;
				}

				string name;
				using (var dlg = new frmDatabaseName(serverName))
				{
					if (dlg.ShowDialog(this) != DialogResult.OK) return;
					name = dlg.DatabaseName;
				}

				// The row is added and selected before CreateDatabase, so status changes during
				// creation show on it. Selecting it already runs zzShowSelected, but with the
				// status from before creation.
				db = new Database(null, serverName, name, true);
				zzAddItem(db).Selected = true;
				Cursor = Cursors.WaitCursor;
				db.CreateDatabase();
				db.CloseDatabase();
				// Runs again now that creation has finished, so the commands and tabs follow the
				// new status.
				zzShowSelected();
			}
			catch (Exception ex)
			{
				// db is non-null only once a name was accepted; removing the row also unsubscribes
				// from its events.
				if (db != null) zzRemoveItem(db);
				ex.HandleUnexpected(this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void cmdUpgrade_Click(object sender, EventArgs e)
		{
			Database db = zzSelected();
			if (db == null) return;
			try
			{
				// Checked again here because the status may have changed since the button was
				// enabled.
				if (db.Status != DatabaseStatusEnum.UpgradeRequired)
				{
					Messaging.Alert(this, "The database " + db.Name + " needs no upgrade.", "Upgrade Database");
					return;
				}

				Cursor = Cursors.WaitCursor;
				db.UpgradeDatabase();
				// UpgradeDatabase raises no status event.
				db.RefreshStatus();
				zzShowItem(db);
				zzShowSelected();
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void cmdDrop_Click(object sender, EventArgs e)
		{
			Database db = zzSelected();
			if (db == null) return;
			try
			{
				if (MessageBox.Show(this, "Drop the database " + db.Name + "? All of its data will be lost.", "Drop Database",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;

				Cursor = Cursors.WaitCursor;
				// DropDatabase leaves an open connection as it is.
				db.CloseDatabase();
				// This handler does not remove the row itself; only Database_DatabaseDropped does.
				db.DropDatabase();
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void cmdAddUser_Click(object sender, EventArgs e)
		{
			Database db = zzSelected();
			if (db == null) return;
			string login = txtUser.Text.Trim();
			if (login == "")
			{
				Messaging.Alert(this, "Please enter the Windows login to add, for example DOMAIN\\user.", "Add User");
				return;
			}
			// The text box is cleared only when the add succeeded, and the list is reloaded in
			// either case.
			if (zzWithOpenDatabase(db, () => db.AddUser(login))) txtUser.Text = "";
			zzLoadUsers(db);
		}

		private void cmdRemoveUser_Click(object sender, EventArgs e)
		{
			Database db = zzSelected();
			if (db == null || lstUsers.SelectedItem == null) return;
			// The items are the login strings that zzLoadUsers added.
			string login = (string)lstUsers.SelectedItem;
			zzWithOpenDatabase(db, () => db.RemoveUser(login));
			zzLoadUsers(db);
		}

		private void ddlEstimating_SelectedIndexChanged(object sender, EventArgs e)
		{
			var plugIn = ddlEstimating.SelectedItem as PlugIn<EstimatingPlugInBase>;
			// The stored identifier is passed only when the chosen plug-in is the one saved in
			// mSettings. Switching to another plug-in starts its selector blank, and switching
			// back restores the stored value. With no selection the Assembly is null, so the panel
			// is just cleared.
			mEstimatingSelector = zzShowSelector(pnlEstimatingDatabase, plugIn?.Assembly, plugIn?.TypeGUID == mSettings?.EstimatingPlugInTypeID ? mSettings?.EstimatingDatabaseIdentifier : "");
		}

		private void ddlOperations_SelectedIndexChanged(object sender, EventArgs e)
		{
			var plugIn = ddlOperations.SelectedItem as PlugIn<OperationsPlugInBase>;
			mOperationsSelector = zzShowSelector(pnlOperationsDatabase, plugIn?.Assembly, plugIn?.TypeGUID == mSettings?.OperationsPlugInTypeID ? mSettings?.OperationsDatabaseIdentifier : "");
		}

		private void cmdEstimatingSettings_Click(object sender, EventArgs e)
		{
			try
			{
				var plugIn = ddlEstimating.SelectedItem as PlugIn<EstimatingPlugInBase>;
				if (plugIn == null) return;
				var ui = zzCreateFromUI<EstimatingPlugInBaseUI>(plugIn.Assembly);
				if (ui == null)
				{
					Messaging.Alert(this, plugIn.Name + " has no settings to configure.", "Estimating System Settings");
					return;
				}
				ui.EstimatingSystem = plugIn.CreateInstance();
				// With no selector, the instance gets an empty identifier.
				ui.EstimatingSystem.DatabaseIdentifier = mEstimatingSelector?.DatabaseName ?? "";
				ui.EditConfiguration(this);
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
		}

		private void cmdOperationsSettings_Click(object sender, EventArgs e)
		{
			try
			{
				var plugIn = ddlOperations.SelectedItem as PlugIn<OperationsPlugInBase>;
				// mSettings is required because edited settings are copied into it.
				if (plugIn == null || mSettings == null) return;
				var ui = zzCreateFromUI<OperationsPlugInBaseUI>(plugIn.Assembly);
				if (ui == null)
				{
					Messaging.Alert(this, plugIn.Name + " has no settings to configure.", "Operations System Settings");
					return;
				}
				ui.OperationsSystem = plugIn.CreateInstance();
				ui.OperationsSystem.DatabaseIdentifier = mOperationsSelector?.DatabaseName ?? "";
				// Stored settings are loaded only when they belong to this same plug-in and are
				// not blank; otherwise the plug-in keeps its own Settings.
				if (plugIn.TypeGUID == mOperationsSettingsType && !Utility.IsBlank(mSettings.OperationsSettings))
					ui.OperationsSystem.Settings.LoadXml(mSettings.OperationsSettings);
				// The settings are stored with the plug-in choice by Save.
				if (ui.EditConfiguration(this) == DialogResult.OK)
				{
					mSettings.OperationsSettings = ui.OperationsSystem.Settings.OuterXml;
					// Records which plug-in owns these settings, so Save can discard them if a
					// different plug-in is chosen.
					mOperationsSettingsType = plugIn.TypeGUID;
				}
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
		}

		private void cmdSave_Click(object sender, EventArgs e)
		{
			Database selected = zzSelected();
			if (selected == null || mSettings == null) return;
			var estimating = ddlEstimating.SelectedItem as PlugIn<EstimatingPlugInBase>;
			var operations = ddlOperations.SelectedItem as PlugIn<OperationsPlugInBase>;
			// Settings made for another plug-in are not kept with this one.
			if (operations?.TypeGUID != mOperationsSettingsType)
			{
				// Example: settings are edited for plug-in A, then B is chosen and saved. The
				// settings are blanked and B becomes the owner.
				mSettings.OperationsSettings = "";
				mOperationsSettingsType = operations?.TypeGUID;
			}
			// Choices that are not made are stored as empty strings.
			mSettings.EstimatingPlugInTypeID = estimating?.TypeGUID ?? "";
			mSettings.EstimatingDatabaseIdentifier = mEstimatingSelector?.DatabaseName ?? "";
			mSettings.OperationsPlugInTypeID = operations?.TypeGUID ?? "";
			mSettings.OperationsDatabaseIdentifier = mOperationsSelector?.DatabaseName ?? "";

			// A fresh Database built with mApp does the write and is closed in finally.
			var db = new Database(mApp, txtServer.Text.Trim(), selected.Name);
			try
			{
				db.DatabaseSettings.CreateOrUpdate(mSettings);
				Messaging.Alert(this, "The settings of " + selected.Name + " have been saved.", "Database Settings");
			}
			catch (DataValidationException ex)
			{
				// Validation failures are shown as a plain message, not as an unexpected error.
				Messaging.Alert(this, ex.Message, "Database Settings");
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
			finally
			{
				db.CloseDatabase();
			}
		}

		private void zzListDatabases()
		{
			// Matched by name because each listing creates new Database objects.
			string selectedName = zzSelected()?.Name;
			// Unsubscribing before Clear stops the old Database objects from updating rows.
			foreach (ListViewItem item in lvwDatabases.Items) zzUnsubscribe((Database)item.Tag);
			lvwDatabases.Items.Clear();
			// With the list empty, the per-database commands are disabled and the tabs are
			// cleared.
			zzShowSelected();

			string serverName = txtServer.Text.Trim();
			if (serverName == "") return;
			try
			{
				Cursor = Cursors.WaitCursor;
				// Sorted by name. Setting Selected raises SelectedIndexChanged, which runs
				// zzShowSelected for the reselected database.
				foreach (Database db in new Server(serverName).ListDatabases().OrderBy(d => d.Name))
					zzAddItem(db).Selected = db.Name == selectedName;
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private ListViewItem zzAddItem(Database db)
		{
			// The two empty subitems hold the status and version columns that zzShowItem fills.
			var item = new ListViewItem(new[] { db.Name, "", "" }) { Tag = db };
			lvwDatabases.Items.Add(item);
			zzShowItem(db);
			// zzUnsubscribe removes these subscriptions when the row is removed or the list is
			// rebuilt.
			db.DatabaseStatusChanged += Database_DatabaseStatusChanged;
			db.DatabaseDropped += Database_DatabaseDropped;
			return item;
		}

		private void zzRemoveItem(Database db)
		{
			zzUnsubscribe(db);
			ListViewItem item = zzItem(db);
			if (item != null) lvwDatabases.Items.Remove(item);
			zzShowSelected();
		}

		private void zzUnsubscribe(Database db)
		{
			db.DatabaseStatusChanged -= Database_DatabaseStatusChanged;
			db.DatabaseDropped -= Database_DatabaseDropped;
		}

		private ListViewItem zzItem(Database db)
		{
			// The Tag is compared by reference, so only this exact Database instance matches.
			return lvwDatabases.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == db);
		}

		private void zzShowItem(Database db)
		{
			ListViewItem item = zzItem(db);
			if (item == null) return;
			// Subitems 1 and 2 follow the column order Database, Status, Version.
			item.SubItems[1].Text = Database.StatusEnumToString(db.Status);
			item.SubItems[2].Text = db.DatabaseVersion ?? "";
			// Repainted at once, so "Creating..." shows while the database is being created.
			lvwDatabases.Update();
		}

		private void Database_DatabaseStatusChanged(object sender, EventArgs e)
		{
			zzShowItem((Database)sender);
		}

		private void Database_DatabaseDropped(object sender, EventArgs e)
		{
			zzRemoveItem((Database)sender);
		}

		private Database zzSelected()
		{
			// MultiSelect is off, so at most one item is selected.
			return lvwDatabases.SelectedItems.Count == 0 ? null : (Database)lvwDatabases.SelectedItems[0].Tag;
		}

		/// <summary>
		/// Enables the commands that fit the selected database and shows its users and plug-ins.
		/// </summary>
		private void zzShowSelected()
		{
			Database db = zzSelected();
			// Create and Refresh depend only on the server text being non-blank.
			cmdCreate.Enabled = txtServer.Text.Trim() != "";
			cmdRefresh.Enabled = cmdCreate.Enabled;
			cmdUpgrade.Enabled = db != null && db.Status == DatabaseStatusEnum.UpgradeRequired;
			cmdDrop.Enabled = db != null;
			// Passing null below clears the users and settings whenever the tabs are disabled.
			tabDatabase.Enabled = db != null && db.Status == DatabaseStatusEnum.Good;
			zzLoadUsers(tabDatabase.Enabled ? db : null);
			zzLoadSettings(tabDatabase.Enabled ? db : null);
		}

		private void zzLoadUsers(Database db)
		{
			lstUsers.Items.Clear();
			if (db == null) return;
			// Logins are sorted before they are shown.
			zzWithOpenDatabase(db, () => lstUsers.Items.AddRange(db.GetUserList().OrderBy(u => u).ToArray()));
		}

		/// <summary>
		/// Users are read and changed through the database's own connection, so it is opened
		/// first and closed again after.
		/// </summary>
		private bool zzWithOpenDatabase(Database db, Action action)
		{
			try
			{
				bool cancel = false;
				// The action runs only if opening does not throw. Any failure is reported and
				// returns false, and the database is closed in every case.
				db.OpenDatabase(ref cancel);
				action();
				return true;
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
				return false;
			}
			finally
			{
				db.CloseDatabase();
			}
		}

		private void zzLoadSettings(Database selected)
		{
			// Everything is reset first, so with no selection mSettings stays null and both panels
			// are empty.
			mSettings = null;
			ddlEstimating.Items.Clear();
			ddlOperations.Items.Clear();
			mEstimatingSelector = zzShowSelector(pnlEstimatingDatabase, null, "");
			mOperationsSelector = zzShowSelector(pnlOperationsDatabase, null, "");
			if (selected == null) return;

			// A database of its own, since its controllers keep the connection they were made with.
			var db = new Database(mApp, txtServer.Text.Trim(), selected.Name);
			try
			{
				// A missing row gives fresh default settings.
				mSettings = db.DatabaseSettings.SafeRead() ?? new DatabaseSettings();
				mOperationsSettingsType = mSettings.OperationsPlugInTypeID;
				foreach (PlugIn<EstimatingPlugInBase> plugIn in mApp.EstimatingPlugIns) ddlEstimating.Items.Add(plugIn);
				// Operations plug-ins come from mApp.AccountingPlugIns.
				foreach (PlugIn<OperationsPlugInBase> plugIn in mApp.AccountingPlugIns) ddlOperations.Items.Add(plugIn);
				// Setting SelectedItem raises SelectedIndexChanged, which builds the selector with
				// the stored identifier; mSettings must already be set for that. A TypeGUID with
				// no match leaves nothing selected.
				ddlEstimating.SelectedItem = ddlEstimating.Items.Cast<PlugIn<EstimatingPlugInBase>>().FirstOrDefault(p => p.TypeGUID == mSettings.EstimatingPlugInTypeID);
				ddlOperations.SelectedItem = ddlOperations.Items.Cast<PlugIn<OperationsPlugInBase>>().FirstOrDefault(p => p.TypeGUID == mSettings.OperationsPlugInTypeID);
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
			}
			finally
			{
				db.CloseDatabase();
			}
		}

		/// <summary>
		/// Puts the plug-in's database selector, from its UI assembly, into the panel.
		/// </summary>
		private DatabaseSelectorBase zzShowSelector(Panel panel, string plugInAssembly, string databaseIdentifier)
		{
			// The controls are copied with ToList because disposing a control removes it from
			// panel.Controls.
			foreach (Control control in panel.Controls.Cast<Control>().ToList()) control.Dispose();
			if (plugInAssembly == null) return null;
			try
			{
				var selector = zzCreateFromUI<DatabaseSelectorBase>(plugInAssembly);
				if (selector == null) return null;
				selector.Dock = DockStyle.Top;
				panel.Controls.Add(selector);
				// The selector is added to the panel before Initialize receives the identifier; a
				// null identifier becomes empty.
				selector.Initialize(databaseIdentifier ?? "");
				return selector;
			}
			catch (Exception ex)
			{
				ex.HandleUnexpected(this);
				return null;
			}
		}

		/// <summary>
		/// The first T in the plug-in's UI assembly, WindowsClient/&lt;plug-in&gt;UI.dll beside the
		/// plug-in, as the client loads it; null when there is none.
		/// </summary>
		private static T zzCreateFromUI<T>(string plugInAssembly) where T : class
		{
			// Example: Plugins\Foo.dll maps to Plugins\WindowsClient\FooUI.dll. Program's
			// AssemblyResolve handler then finds that assembly's dependencies one folder up, in
			// Plugins.
			string uiAssembly = Path.Combine(Path.GetDirectoryName(plugInAssembly), "WindowsClient", Path.GetFileNameWithoutExtension(plugInAssembly) + "UI.dll");
			if (!File.Exists(uiAssembly)) return null;
			foreach (Type t in Assembly.LoadFile(uiAssembly).GetTypes())
				if (t.IsSubclassOf(typeof(T)) && !t.IsAbstract) return (T)Activator.CreateInstance(t);
			return null;
		}
	}
}
