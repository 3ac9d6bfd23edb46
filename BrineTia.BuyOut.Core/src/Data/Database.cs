/*
 * Wraps one SQL Server database of the application: it tracks the database's status, creates,
 * opens, upgrades, closes and drops it, and hands out controllers built on first use that receive
 * this object. DBSchema is built once from the table definitions, a generated dbo view per table
 * and a few special views, and it drives creation, upgrade and the SQL fragments from ColumnSQL
 * and TableSQL. RefreshStatus compares the stored Application and Version properties with the
 * constants here, and CreateDatabase and UpgradeDatabase write those properties. OpenDatabase
 * keeps the connection and then opens the estimating and operations plug-ins named in the cached
 * settings row.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;

using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.SQLServer;
using BrineTia.BuyOut.Core;
using BrineTia.BuyOut.Core.Schema;
using BrineTia.BuyOut.Core.Models;
using BrineTia.BuyOut.Core.PlugIns;
using BrineTia.BuyOut.Core.Controllers;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Data
{
    /// <summary>
    /// GetUserList, AddUser, RemoveUser and BeginTransaction use mDB directly, so CreateDatabase,
    /// OpenDatabase or Connection must have set it first.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Raised when the database status changes.
        /// </summary>
        public event System.EventHandler DatabaseStatusChanged;
        /// <summary>
        /// The handler is copied to a local before the null check so an unsubscribe cannot null it
        /// between check and call; a subscriber's exception is logged here instead of reaching the
        /// code that changed the status.
        /// </summary>
        private void OnDatabaseStatusChanged()
        {
            EventHandler ev = DatabaseStatusChanged;

            try
            {
                if (ev == null) return;
                ev(this, new EventArgs());
            }
            catch (System.Exception e_)
            {
                Logging.LogEventException(e_, "DatabaseStatusChanged", ev);
            }
        }

        /// <summary>
        /// Raised when a database is dropped.
        /// </summary>
        public event System.EventHandler DatabaseDropped;
        /// <summary>
        /// Same pattern as OnDatabaseStatusChanged: a failing listener is logged and does not make
        /// DropDatabase throw after the drop itself succeeded.
        /// </summary>
        private void OnDatabaseDropped()
        {
            EventHandler ev = DatabaseDropped;

            try
            {
                if (ev == null) return;
                ev(this, new EventArgs());
            }
            catch (System.Exception e_)
            {
                Logging.LogEventException(e_, "DatabaseDropped", ev);
            }
        }

        private string       mServerName;
        private string       mDatabaseName;
        /// <summary>
        /// Version property as last read by RefreshStatus; null when the database did not exist at
        /// that time.
        /// </summary>
        private string       mVersion;
        /// <summary>
        /// Read through DBSchema, which builds it on first access; the zzInit methods use the field
        /// directly only while that build runs.
        /// </summary>
        private DatabaseDefinition mDBSchema;

        private BuyOutApplication mApp;

        /// <summary>
        /// Settings row loaded by CurrentSettings on first use and written back by
        /// OpsPlugIn_SettingsUpdated.
        /// </summary>
        private DatabaseSettings mDatabaseSettings = null;

        private DatabaseStatusEnum mStatus           = DatabaseStatusEnum.Unknown;

        /// <summary>
        /// The one connection shared by this object; null until opened and again after
        /// CloseDatabase.
        /// </summary>
        private SqlConnection      mDB               = null;
        /// <summary>
        /// At most one transaction at a time on mDB; null when none is open.
        /// </summary>
        private SqlTransaction     mTransaction      = null;

        /// <summary>
        /// Working plug-in instances created from the descriptors below; CloseDatabase clears these
        /// but keeps the descriptors, so the next access builds fresh instances.
        /// </summary>
        private EstimatingPlugInBase mEstimatingSystem = null;
        private OperationsPlugInBase mOperationsSystem = null;

        /// <summary>
        /// Descriptors picked from the application's registered plug-in lists by the type IDs in
        /// the settings; cached only after validation passes.
        /// </summary>
        private PlugIn<EstimatingPlugInBase> mEstimatingPlugIn = null;
        private PlugIn<OperationsPlugInBase> mOperationsPlugIn = null;

        /// <summary>
        /// Each controller is created by its property on first access and the same instance is
        /// returned afterwards.
        /// </summary>
        private GeneralSettingsController       mGeneralSettingsController       = null;
        private DatabaseSettingsController      mDatabaseSettingsController      = null;
        private BuyOutPackageFolderController   mBuyOutPackageFolderController   = null;
        private BuyOutPackageController         mBuyOutPackageController         = null;
        private EstimateController              mEstimateController              = null;
        private EstimatePhaseController         mEstimatePhaseController         = null;
        private EstimateItemController          mEstimateItemController          = null;
        private CompanyController               mCompanyController               = null;
        private CompanyAddressController        mCompanyAddressController        = null;
        private CompanyContactController        mCompanyContactController        = null;
        private ItemViewController              mItemViewController              = null;
        private QuoteGroupController            mQuoteGroupController            = null;
        private QuoteController                 mQuoteController                 = null;
        private QuoteItemController             mQuoteItemController             = null;
        private StandardPhaseController         mStandardPhaseController         = null;
        private StandardItemController          mStandardItemController          = null;
        private VendorItemController            mVendorItemController            = null;
        private TaxGroupController              mTaxGroupController              = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app"></param>
        /// <param name="serverName"></param>
        /// <param name="databaseName"></param>
        /// <param name="isNew"></param>
        public Database(BuyOutApplication app, string serverName, string databaseName, bool isNew = false)
        {
            mApp          = app;
            mServerName   = serverName;
            mDatabaseName = databaseName;

            // A database about to be created is not probed; otherwise its status is read from the
            // server during construction.
            if (isNew) return;
            RefreshStatus();
        }

        /// <summary>
        /// Returns the login names of Windows users and groups (principal types U and G) in this
        /// database, skipping principals whose SID maps to no server login, for which SUSER_SNAME
        /// gives NULL.
        /// </summary>
        public List<string> GetUserList()
        {
            // Declared outside the try so the catch can log the statement that failed.
            string sql = "";

            try
            {
                List<string> userList = new List<string>();

                sql = "SELECT name AS UserName, SUSER_SNAME(sid) AS LoginName FROM sys.database_principals WHERE type IN ('U','G')";

                SqlCommand cmd = new SqlCommand(sql, mDB);

                using (SqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read()) if (!(r["LoginName"] is DBNull)) userList.Add((string)r["LoginName"]);
                }

                return userList;
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_, "sql", sql);
            }
        }

        /// <summary>
        /// Creates the server login and database user only when missing, then grants the reader,
        /// writer and DDL-admin roles one by one, skipping roles already held, so a repeat call for
        /// the same user adds nothing.
        /// </summary>
        public void AddUser(string userName, string defaultSchema = "dbo")
        {
            if (!SQLHelper.ServerLoginExists (mDB, userName)) SQLHelper.CreateServerLogin (mDB, userName);
            if (!SQLHelper.DatabaseUserExists(mDB, userName)) SQLHelper.CreateDatabaseUser(mDB, userName, defaultSchema);

            string[] roles = { "db_datareader", "db_datawriter", "db_ddladmin" };

            foreach (string role in roles)
            {
                if (!SQLHelper.DatabaseUserRoleExists(mDB, userName, role)) SQLHelper.AddDatabaseUserRole(mDB, userName, role);
            }
        }

        public void RemoveUser(string userName)
        {
            SQLHelper.RemoveDatabaseUser(mDB, userName);
        }

        /// <summary>
        /// Raises Creating, builds the database from DBSchema, writes the Application and Version
        /// properties that IsValid and RefreshStatus later read, and keeps the new connection in
        /// mDB. On failure the status falls back to Unknown, listeners are told, and the logged
        /// exception is thrown.
        /// </summary>
        public SqlConnection CreateDatabase()
        {
            try
            {
                mStatus = DatabaseStatusEnum.Creating;
                OnDatabaseStatusChanged();

                SqlConnection conn = DBSchema.CreateDatabase(mServerName, mDatabaseName);

                SQLHelper.SetDatabaseProperty(conn, "Application", "BrineTia BuyOut");
                SQLHelper.SetDatabaseProperty(conn, "Version", CurrentVersion);

                // This runs before mDB is assigned; the status it picks is replaced by Good just
                // below, but the call still reloads mVersion, which IsUpgradeRequired reads.
                RefreshStatus();

                mDB = conn;

                mStatus = DatabaseStatusEnum.Good;
                OnDatabaseStatusChanged();

                return conn;
            }
            catch (Exception e_)
            {
                mStatus = DatabaseStatusEnum.Unknown;
                OnDatabaseStatusChanged();

                throw Logging.LogException(e_, "mServerName", mServerName, "mDatabaseName", mDatabaseName);
            }
        }

        /// <summary>
        /// mDB is assigned before zzConnectToSystems, which reads the settings row through the
        /// DatabaseSettings controller. When the operations plug-in sets cancel, null is returned
        /// while mDB keeps the opened connection.
        /// </summary>
        public SqlConnection OpenDatabase(ref bool cancel)
        {
            try
            {
                SqlConnection conn = SQLHelper.OpenConnection(mServerName, mDatabaseName);

                mDB = conn;

                zzConnectToSystems(ref cancel);
                if (cancel) return null;

                return conn;
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_, "mServerName", mServerName, "mDatabaseName", mDatabaseName);
            }
        }

        /// <summary>
        /// Does nothing when the stored version already matches; otherwise DBSchema performs the
        /// upgrade, both properties are rewritten, and RefreshStatus then finds the versions equal.
        /// Unlike CreateDatabase, the returned connection is not kept in mDB and no status event is
        /// raised.
        /// </summary>
        public void UpgradeDatabase()
        {
            try
            {
                if (!IsUpgradeRequired) return;

                SqlConnection conn = DBSchema.UpgradeDatabase(mServerName, mDatabaseName);

                SQLHelper.SetDatabaseProperty(conn, "Application", "BrineTia BuyOut");
                SQLHelper.SetDatabaseProperty(conn, "Version", CurrentVersion);

                RefreshStatus();
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_, "mServerName", mServerName, "mDatabaseName", mDatabaseName);
            }
        }


        /// <summary>
        /// Each plug-in closes its own database before the shared connection is closed; the
        /// instances are then dropped so EstimatingSystem and OperationsSystem build new ones on
        /// next access.
        /// </summary>
        public void CloseDatabase()
        {
            try
            {
                if (mEstimatingSystem != null) mEstimatingSystem.CloseDatabase();
                if (mOperationsSystem != null) mOperationsSystem.CloseDatabase();

                if (mDB != null) mDB.Close();

                mEstimatingSystem = null;
                mOperationsSystem = null;
                mDB = null;
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_, "mServerName", mServerName, "mDatabaseName", mDatabaseName);
            }
        }

        /// <summary>
        /// DatabaseDropped is raised only after the drop succeeds; Status is not changed here, so a
        /// caller needing Missing must call RefreshStatus.
        /// </summary>
        public void DropDatabase()
        {
            try
            {
                DBSchema.DropDatabase(mServerName, mDatabaseName);
                OnDatabaseDropped();
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_, "mServerName", mServerName, "mDatabaseName", mDatabaseName);
            }
        }

        public string Name
        {
            get
            {
                return mDatabaseName;
            }
        }

        public DatabaseStatusEnum Status
        {
            get
            {
                return mStatus;
            }
        }

        /// <summary>
        /// Asks the server each time by server and database name, not through mDB, so it works on a
        /// closed database; true only for the exact Application string that CreateDatabase and
        /// UpgradeDatabase write.
        /// </summary>
        public bool IsValid
        {
            get
            {
                string val = SQLHelper.GetDatabaseProperty(mServerName, mDatabaseName, "Application");
                return (val == "BrineTia BuyOut");
            }
        }

        /// <summary>
        /// False both when no connection exists and when the held one is closed or broken.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                if (mDB == null) return false;
                if (mDB.State != System.Data.ConnectionState.Open) return false;

                return true;
            }
        }

        /// <summary>
        /// Exact string comparison, not version order: against "1.0.27", a stored "1.0.26", a newer
        /// "1.0.28" and a null version all give true.
        /// </summary>
        public bool IsUpgradeRequired
        {
            get
            {
                return !(CurrentVersion.Equals(DatabaseVersion));
            }
        }

        /// <summary>
        /// Version written into new and upgraded databases and given to DBSchema.
        /// </summary>
        public static string CurrentVersion
        {
            get
            {
                return "1.0.27";
            }
        }

        public string DatabaseVersion
        {
            get
            {
                return mVersion;
            }
        }

        /// <summary>
        /// Every value without its own case, including Good and Unknown, maps to "Good".
        /// </summary>
        public static string StatusEnumToString(DatabaseStatusEnum status)
        {
            switch (status)
            {
                case DatabaseStatusEnum.Invalid:
                    return "Invalid";

                case DatabaseStatusEnum.Missing:
                    return "Missing";

                case DatabaseStatusEnum.Open:
                    return "Open";

                case DatabaseStatusEnum.UpgradeRequired:
                    return "Upgrade Required";

                case DatabaseStatusEnum.Upgrading:
                    return "Upgrading...";

                case DatabaseStatusEnum.Creating:
                    return "Creating...";

                default:
                    return "Good";
            }
        }

        /// <summary>
        /// Checks in priority order: an open connection wins, then a missing database, a wrong
        /// Application property, a version mismatch, else Good; so an open but outdated database
        /// still reports Open. No status event is raised here.
        /// </summary>
        public void RefreshStatus()
        {
            // The version is read first because the IsUpgradeRequired check below depends on it. A
            // missing database has none.
            mVersion = SQLHelper.DatabaseExists(mServerName, mDatabaseName) ? SQLHelper.GetDatabaseProperty(mServerName, mDatabaseName, "Version") : null;

            if (IsOpen)
            {
                mStatus = DatabaseStatusEnum.Open; 
            }
            else if (!SQLHelper.DatabaseExists(mServerName, mDatabaseName))
            {
                mStatus = DatabaseStatusEnum.Missing;
            }
            else if (!IsValid)
            {
                mStatus = DatabaseStatusEnum.Invalid;
            }
            else if (IsUpgradeRequired)
            {
                mStatus = DatabaseStatusEnum.UpgradeRequired;
            }
            else mStatus = DatabaseStatusEnum.Good;
        }

        /// <summary>
        /// Registers the Secured schema before the tables placed in it; must run before
        /// zzInitTableViews, which makes one view for each table added here.
        /// </summary>
        private void zzInitTables()
        {
            try
            {
                mDBSchema.Schemas.Add("Secured", "Secured");

                mDBSchema.Tables.Add(Core.Schema.Secured.GeneralSettings.Definition       (), "GeneralSettings");
                mDBSchema.Tables.Add(Core.Schema.Secured.BuyOutPackage.Definition         (), "BuyOutPackage");
                mDBSchema.Tables.Add(Core.Schema.Secured.BuyOutPackageFolder.Definition   (), "BuyOutPackageFolder");
                mDBSchema.Tables.Add(Core.Schema.Secured.Company.Definition                (), "Company");
                mDBSchema.Tables.Add(Core.Schema.Secured.CompanyAddress.Definition         (), "CompanyAddress");
                mDBSchema.Tables.Add(Core.Schema.Secured.CompanyContact.Definition         (), "CompanyContact");
                mDBSchema.Tables.Add(Core.Schema.Secured.Estimate.Definition               (), "Estimate");
                mDBSchema.Tables.Add(Core.Schema.Secured.EstimateItem.Definition           (), "EstimateItem");
                mDBSchema.Tables.Add(Core.Schema.Secured.EstimatePhase.Definition          (), "EstimatePhase");
                mDBSchema.Tables.Add(Core.Schema.Secured.Quote.Definition                  (), "Quote");
                mDBSchema.Tables.Add(Core.Schema.Secured.QuoteGroup.Definition             (), "QuoteGroup");
                mDBSchema.Tables.Add(Core.Schema.Secured.QuoteItem.Definition              (), "QuoteItem");
                mDBSchema.Tables.Add(Core.Schema.Secured.DatabaseSettings.Definition       (), "DatabaseSettings");
                mDBSchema.Tables.Add(Core.Schema.Secured.ItemView.Definition               (), "ItemView");
                mDBSchema.Tables.Add(Core.Schema.Secured.StandardPhase.Definition          (), "StandardPhase");
                mDBSchema.Tables.Add(Core.Schema.Secured.StandardItem.Definition           (), "StandardItem");
                mDBSchema.Tables.Add(Core.Schema.Secured.VendorItem.Definition             (), "VendorItem");
                mDBSchema.Tables.Add(Core.Schema.Secured.TaxGroup.Definition               (), "TaxGroup");
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_);
            }
        }

        private void zzInitTableViews()
        {
            foreach (Table tbl in mDBSchema.Tables)
            {
                zzInitTableView(tbl);
            }
        }

        /// <summary>
        /// Builds a dbo view with the table's name that selects every column under its own name,
        /// e.g. a table Company with columns Id and Name gives CREATE VIEW [dbo].[Company] AS
        /// SELECT [Id] AS [Id],[Name] AS [Name] FROM followed by whatever QualifiedName returns.
        /// </summary>
        private void zzInitTableView(Table tbl)
        {
            List<string> cols = new List<string>();
            string sql;
            foreach (Column col in tbl.Columns) cols.Add("[" + col.Name + "] AS [" + col.Name + "]");

            sql = "CREATE VIEW [dbo].[" + tbl.Name + "] AS SELECT " + String.Join(",", cols) + " FROM " + tbl.QualifiedName();
            mDBSchema.Views.Add("dbo", tbl.Name, sql);
        }

        /// <summary>
        /// Registers the SecuredView schema before adding these views, which supply complete
        /// definitions of their own instead of coming from the per-table generator.
        /// </summary>
        private void zzInitSpecialViews()
        {
            //// Secured Views
            mDBSchema.Schemas.Add("SecuredView", "SecuredView");

            mDBSchema.Views.Add(BrineTia.BuyOut.Core.Schema.Secured.QuoteItemView              .Definition());
            mDBSchema.Views.Add(BrineTia.BuyOut.Core.Schema.Secured.QuoteView                  .Definition());
            mDBSchema.Views.Add(BrineTia.BuyOut.Core.Schema.Secured.QuoteGroupView             .Definition());
            mDBSchema.Views.Add(BrineTia.BuyOut.Core.Schema.Secured.BuyoutPackageSummaryView   .Definition());
            mDBSchema.Views.Add(BrineTia.BuyOut.Core.Schema.Secured.VendorItemView             .Definition());
        }

        /// <summary>
        /// Accesses the current transaction object.
        /// </summary>
        public SqlTransaction CurrentTransaction
        {
            get
            {
                return mTransaction;
            }
        }

        /// <summary>
        /// Starts a transaction.
        /// </summary>
        public void BeginTransaction()
        {
            // A call while a transaction is open is ignored, so nested begins share one
            // transaction and the first commit or rollback ends it for all of them.
            if (mTransaction != null) return;
            mTransaction = mDB.BeginTransaction();
        }

        /// <summary>
        /// Executes a transaction.
        /// </summary>
        public void CommitTransaction()
        {
            // With no open transaction, commit and rollback return without doing anything.
            if (mTransaction == null) return;
            mTransaction.Commit();
            mTransaction = null;
        }

        /// <summary>
        /// Terminates a transaction.
        /// </summary>
        public void RollBackTransaction()
        {
            if (mTransaction == null) return;
            mTransaction.Rollback();
            mTransaction = null;
        }

        /// <summary>
        /// Generates the sql for selecting a column.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="alias">If specified, it is used as a column alias.</param>
        /// <returns></returns>
        public string ColumnSQL(string tableName, string columnName, string alias = "")
        {
            // Both SQL helpers go through DBSchema, so the first call also builds the whole schema
            // definition.
            return DBSchema.GetColumnSQL(tableName, columnName, alias);
        }

        /// <summary>
        /// Generates the sql for selecting a table.
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="alias">If specified, it is used as a table alias.</param>
        /// <returns></returns>
        public string TableSQL(string tableName, string alias = "")
        {
            return DBSchema.GetTableSQL(tableName, alias);
        }

        /// <summary>
        /// Built once and cached; the order of the three init calls matters because the table views
        /// are generated from the tables added first.
        /// </summary>
        public DatabaseDefinition DBSchema
        {
            get
            {
                if (mDBSchema == null)
                {
                    mDBSchema = new DatabaseDefinition();

                    mDBSchema.AppName = "BrineTia BuyOut";
                    mDBSchema.Version = CurrentVersion;

                    zzInitTables();
                    zzInitTableViews();
                    zzInitSpecialViews();
                }

                return mDBSchema;
            }
        }

        /// <summary>
        /// All controller properties below follow this create-once pattern and pass this Database
        /// to the new controller.
        /// </summary>
        public GeneralSettingsController GeneralSettings
        {
            get
            {
                if (mGeneralSettingsController == null) mGeneralSettingsController = new GeneralSettingsController(this);
                return mGeneralSettingsController;
            }
        }

        public DatabaseSettingsController DatabaseSettings
        {
            get
            {
                if (mDatabaseSettingsController == null) mDatabaseSettingsController = new DatabaseSettingsController(this);
                return mDatabaseSettingsController;
            }
        }

        public BuyOutPackageFolderController BuyOutPackageFolders
        {
            get
            {
                if (mBuyOutPackageFolderController == null) mBuyOutPackageFolderController = new BuyOutPackageFolderController(this);
                return mBuyOutPackageFolderController;
            }
        }

        public BuyOutPackageController BuyOutPackages
        {
            get
            {
                if (mBuyOutPackageController == null) mBuyOutPackageController = new BuyOutPackageController(this);
                return mBuyOutPackageController;
            }
        }

        public EstimateController Estimates
        {
            get
            {
                if (mEstimateController == null) mEstimateController = new EstimateController(this);
                return mEstimateController;
            }
        }

        public EstimatePhaseController EstimatePhases
        {
            get
            {
                if (mEstimatePhaseController == null) mEstimatePhaseController = new EstimatePhaseController(this);
                return mEstimatePhaseController;
            }
        }

        public EstimateItemController EstimateItems
        {
            get
            {
                if (mEstimateItemController == null) mEstimateItemController = new EstimateItemController(this);
                return mEstimateItemController;
            }
        }

        public CompanyController Companies
        {
            get 
            {
                if (mCompanyController == null) mCompanyController = new CompanyController(this);
                return mCompanyController;
            }
        }

        public CompanyAddressController CompanyAddresses
        {
            get
            {
                if (mCompanyAddressController == null) mCompanyAddressController = new CompanyAddressController(this);
                return mCompanyAddressController;
            }
        }

        public CompanyContactController CompanyContacts
        {
            get
            {
                if (mCompanyContactController == null) mCompanyContactController = new CompanyContactController(this);
                return mCompanyContactController;
            }
        }

        public ItemViewController ItemViews
        {
            get
            {
                if (mItemViewController == null) mItemViewController = new ItemViewController(this);
                return mItemViewController;
            }
        }

        public QuoteGroupController QuoteGroups
        {
            get
            {
                if (mQuoteGroupController == null) mQuoteGroupController = new QuoteGroupController(this);
                return mQuoteGroupController;
            }
        }

        public QuoteController Quotes
        {
            get
            {
                if (mQuoteController == null) mQuoteController = new QuoteController(this);
                return mQuoteController;
            }
        }

        public QuoteItemController QuoteItems
        {
            get
            {
                if (mQuoteItemController == null) mQuoteItemController = new QuoteItemController(this);
                return mQuoteItemController;
            }
        }

        public StandardPhaseController StandardPhases
        {
            get
            {
                if (mStandardPhaseController == null) mStandardPhaseController = new StandardPhaseController(this);
                return mStandardPhaseController;
            }
        }

        public StandardItemController StandardItems
        {
            get
            {
                if (mStandardItemController == null) mStandardItemController = new StandardItemController(this);
                return mStandardItemController;
            }
        }

        public VendorItemController VendorItems
        {
            get
            {
                if (mVendorItemController == null) mVendorItemController = new VendorItemController(this);
                return mVendorItemController;
            }
        }

        public TaxGroupController TaxGroups
        {
            get
            {
                if (mTaxGroupController == null) mTaxGroupController = new TaxGroupController(this);
                return mTaxGroupController;
            }
        }

        /// <summary>
        /// Returns without doing anything unless both plug-in descriptors resolve from the
        /// settings. Estimating opens before operations, and only the operations plug-in can set
        /// cancel; any nonblank saved operations XML is then loaded into that plug-in, with ??
        /// treating a null value as blank.
        /// </summary>
        private void zzConnectToSystems(ref bool cancel)
        {
            try
            {
                if (!IsConfigured()) return;

                EstimatingSystem.OpenDatabase();
                OperationsSystem.OpenDatabase(ref cancel);

                if ((CurrentSettings.OperationsSettings ?? "").Trim() != "") OperationsSystem.Settings.LoadXml(CurrentSettings.OperationsSettings);
            }
            catch (Exception e_)
            {
                throw Logging.LogException(e_);
            }
        }

        /// <summary>
        /// Resolves the descriptor from the settings' type ID and throws a user-facing message when
        /// the ID is blank or unregistered, or when the plug-in needs a database and no identifier
        /// is set; a throwaway instance is made only to ask RequiresDatabase. Only success is
        /// cached, so a bad setup is rechecked on every access.
        /// </summary>
        public BrineTia.BuyOut.Core.PlugIns.PlugIn<EstimatingPlugInBase> EstimatingPlugIn
        {
            get
            {
                if (mEstimatingPlugIn == null)
                {
                    if (Utility.IsBlank(CurrentSettings.EstimatingPlugInTypeID)) throw new Exception("No estimating system specified.");
                    if (!mApp.EstimatingPlugIns.Exists(CurrentSettings.EstimatingPlugInTypeID)) throw new Exception("Invalid estimating system specified.");

                    PlugIn<EstimatingPlugInBase> plugIn = mApp.EstimatingPlugIns[CurrentSettings.EstimatingPlugInTypeID];
                    EstimatingPlugInBase estInstance = plugIn.CreateInstance();

                    if (estInstance.RequiresDatabase && Utility.IsBlank(CurrentSettings.EstimatingDatabaseIdentifier)) throw new Exception("No estimating database specified.");

                    mEstimatingPlugIn = plugIn;
                }

                return mEstimatingPlugIn;
            }
        }

        /// <summary>
        /// Creates the working instance from the descriptor and hands it the database identifier
        /// from the settings; throws the same exceptions as EstimatingPlugIn when the settings are
        /// incomplete.
        /// </summary>
        public EstimatingPlugInBase EstimatingSystem
        {
            get
            {
                if (mEstimatingSystem == null)
                {
                    EstimatingPlugInBase estInstance = EstimatingPlugIn.CreateInstance();
                    estInstance.DatabaseIdentifier = CurrentSettings.EstimatingDatabaseIdentifier; 

                    mEstimatingSystem = estInstance;
                }

                return mEstimatingSystem;
            }
        }

        /// <summary>
        /// Same validation as EstimatingPlugIn, but the type ID is looked up in the application's
        /// AccountingPlugIns list.
        /// </summary>
        public BrineTia.BuyOut.Core.PlugIns.PlugIn<OperationsPlugInBase> OperationsPlugIn
        {
            get
            {
                if (mOperationsSystem == null)
                {
                    if (Utility.IsBlank(CurrentSettings.OperationsPlugInTypeID)) throw new Exception("No operations system specified.");
                    if (!mApp.AccountingPlugIns.Exists(CurrentSettings.OperationsPlugInTypeID)) throw new Exception("Invalid operations system specified.");

                    PlugIn<OperationsPlugInBase> plugIn = mApp.AccountingPlugIns[CurrentSettings.OperationsPlugInTypeID];
                    OperationsPlugInBase opsInstance = plugIn.CreateInstance();

                    if (opsInstance.RequiresDatabase && Utility.IsBlank(CurrentSettings.OperationsDatabaseIdentifier)) throw new Exception("No operations database specified.");

                    mOperationsPlugIn = plugIn;
                }

                return mOperationsPlugIn;
            }
        }

        /// <summary>
        /// Also subscribes to SettingsUpdated so changes the plug-in makes to its settings XML are
        /// saved back to the settings row.
        /// </summary>
        public OperationsPlugInBase OperationsSystem
        {
            get
            {
                if (mOperationsSystem == null)
                {
                    OperationsPlugInBase opsInstance = OperationsPlugIn.CreateInstance();
                    opsInstance.DatabaseIdentifier = CurrentSettings.OperationsDatabaseIdentifier;
                    opsInstance.SettingsUpdated += new EventHandler(OpsPlugIn_SettingsUpdated);

                    mOperationsSystem = opsInstance;
                }

                return mOperationsSystem;
            }
        }

        /// <summary>
        /// Copies the plug-in's current XML into the cached settings row and saves it through the
        /// DatabaseSettings controller; mDatabaseSettings is loaded by then because
        /// OperationsSystem reads CurrentSettings before subscribing.
        /// </summary>
        private void OpsPlugIn_SettingsUpdated(object sender, EventArgs e)
        {
            // when called, OperationsSystem has been initialized
            mDatabaseSettings.OperationsSettings = mOperationsSystem.Settings.OuterXml;
            DatabaseSettings.Update(mDatabaseSettings, true);
        }



        public bool IsOperationsSystemInitialized
        {
            get
            {
                return (mOperationsPlugIn != null);
            }
        }

        public bool IsEstimatingSystemInitialized
        {
            get
            {
                return (mEstimatingSystem != null);
            }
        }

        public bool IsConfigured()
        {
            string message;
            return IsConfigured(out message);
        }

        /// <summary>
        /// Tests configuration by touching both descriptor properties and catching whatever they
        /// throw; e.g. a blank estimating type ID yields message "No estimating system specified."
        /// and the operations settings are not reached.
        /// </summary>
        public bool IsConfigured(out string message)
        {
            try
            {
                // sanity
                var est_ = EstimatingPlugIn;
                var acc_ = OperationsPlugIn;

                message = "";
                return true;
            }
            catch (Exception e_)
            {
                message = e_.Message;
                return false;
            }
        }

        /// <summary>
        /// Loaded on first access and cached for the rest of this object's life; nothing shown here
        /// reloads it.
        /// </summary>
        public DatabaseSettings CurrentSettings
        {
            get
            {
                if (mDatabaseSettings == null) mDatabaseSettings = DatabaseSettings.Read();
                return mDatabaseSettings;
            }
        }

        /// <summary>
        /// Opens a connection when none is held but, unlike OpenDatabase, does not connect the
        /// plug-ins; a closed connection that is still assigned is returned without reopening.
        /// </summary>
        internal SqlConnection Connection
        {
            get
            {
                if (mDB == null) mDB = SQLHelper.OpenConnection(mServerName, mDatabaseName);
                return mDB;
            }
        }
    }
}
