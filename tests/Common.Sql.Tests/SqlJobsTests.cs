/*
 * Tests SQLHelper and the schema-management classes against a live SQL Server. SqlFixture builds
 * one database from Define under a fresh random name, and every test in SqlJobsTests shares that
 * database and its open connection. Some tests only read the schema Define built, while others
 * write to it: one sets a database property and another creates and alters its own table. The
 * database is dropped when the fixture is disposed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BrineTia.Common.SQLServer;
using BrineTia.Common.SQLServer.SchemaManagement;
using Xunit;

namespace BrineTia.Common.Sql.Tests
{
    /// <summary>A database made by DatabaseDefinition on the SQL Server stand-in (scripts/services.sh starts it).</summary>
    public class SqlFixture : IDisposable
    {
        public const string Server = "localhost";
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, and the first 8 are kept, so runs
        /// get names such as "SqlJobs_1a2b3c4d" and do not collide.
        /// </summary>
        public readonly string Name = "SqlJobs_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// The same definition builds the database in the constructor, and Dispose drops it by
        /// name.
        /// </summary>
        public readonly DatabaseDefinition Definition = SqlJobsTests.Define();
        public readonly SqlConnection Db;

        public SqlFixture() { Db = Definition.CreateDatabase(Server, Name); }

        /// <summary>
        /// Db is disposed before DropDatabase, so this fixture's own connection is closed when the
        /// drop runs.
        /// </summary>
        public void Dispose() { Db.Dispose(); Definition.DropDatabase(Server, Name); }
    }

    /// <summary>
    /// xUnit builds one SqlFixture before the first test of this class and disposes it after the
    /// last, so every test here works on the same database.
    /// </summary>
    public class SqlJobsTests : IClassFixture<SqlFixture>
    {
        readonly SqlFixture f;
        public SqlJobsTests(SqlFixture fixture) { f = fixture; }

        /// <summary>Two tables joined by a foreign key, and a view over them.</summary>
        public static DatabaseDefinition Define()
        {
            var d = new DatabaseDefinition();
            d.Schemas.Add("Secured", "Secured");
            Table vendor = d.Tables.Add("Secured", "Vendor");
            // Columns.Add returns the new column, so VendorId is both added and made the primary
            // key in one step.
            vendor.PrimaryKey.Add(vendor.Columns.Add("VendorId", SqlDbType.BigInt, 0, false, true));
            vendor.Columns.Add("Name", SqlDbType.NVarChar, 50, false);
            vendor.Indexes.Add("IDX_Name", "Name");
            Table quote = d.Tables.Add("Secured", "Quote");
            quote.PrimaryKey.Add(quote.Columns.Add("QuoteId", SqlDbType.BigInt, 0, false, true));
            quote.Columns.Add("VendorId", SqlDbType.BigInt, 0, false);
            quote.Columns.Add("Amount", SqlDbType.Float);
            quote.Columns.Add("RowVersion", SqlDbType.VarChar, 36);
            // Both tables carry an index named IDX_Name, and either one satisfies the name-only
            // IndexExists check below.
            quote.Indexes.Add("IDX_Name", "VendorId");
            quote.ForeignKeys.Add("FK_Quote_Vendor", "Secured", "Vendor", new ForeignKeyColumn("VendorId", "VendorId"));
            // ISNULL turns a missing Amount into 0 in the view, and the existence test checks only
            // that the stored text begins with the CREATE VIEW header.
            d.Views.Add("dbo", "QuoteList", "CREATE VIEW [dbo].[QuoteList] AS SELECT [Secured].[Quote].[QuoteId], [Secured].[Vendor].[Name], " +
                "ISNULL([Secured].[Quote].[Amount], 0) AS [Amount] FROM [Secured].[Quote] INNER JOIN [Secured].[Vendor] ON [Secured].[Vendor].[VendorId] = [Secured].[Quote].[VendorId]");
            return d;
        }

        static object Scalar(SqlConnection db, string sql, params object[] values)
        {
            var cmd = new SqlCommand(sql, db);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd.ExecuteScalar();
        }

        [Fact]
        public void OpenConnectionWithWindowsSignInAndWithUserAndPassword()
        {
            using (var db = SQLHelper.OpenConnection(SqlFixture.Server, f.Name))
                Assert.Equal(ConnectionState.Open, db.State);
            // The sa password comes from SQLSERVER_SA_PASSWORD, with a fixed default when the
            // variable is unset.
            string password = Environment.GetEnvironmentVariable("SQLSERVER_SA_PASSWORD") ?? "StandIn-sa-1";
            using (var db = SQLHelper.OpenConnection(SqlFixture.Server, f.Name, "sa", password))
                Assert.Equal(f.Name, db.Database);
            // Appending "x" makes the password wrong, and the check matches SQL Server's
            // login-failure text.
            var e = Assert.Throws<SqlException>(() => SQLHelper.OpenConnection(SqlFixture.Server, f.Name, "sa", password + "x"));
            Assert.Contains("Login failed for user 'sa'", e.Message);
        }

        [Fact]
        public void DatabaseListAndExistence()
        {
            Assert.Contains(f.Name, SQLHelper.GetDatabaseList(SqlFixture.Server, ""));
            Assert.True(SQLHelper.DatabaseExists(SqlFixture.Server, f.Name));
            // The fixture never creates a database with the "_none" suffix, so this name must be
            // reported missing.
            Assert.False(SQLHelper.DatabaseExists(SqlFixture.Server, f.Name + "_none"));
        }

        [Fact]
        public void DatabasePropertyIsSetUpdatedAndReadFromAnotherDatabase()
        {
            SQLHelper.SetDatabaseProperty(f.Db, "Version", "1.0");
            // Setting the same property twice shows that a second set replaces the value instead
            // of failing.
            SQLHelper.SetDatabaseProperty(f.Db, "Version", "1.1");
            Assert.Equal("1.1", SQLHelper.GetDatabaseProperty(f.Db, "Version"));
            using (var master = SQLHelper.OpenConnection(SqlFixture.Server, "master"))
            {
                // From master, the overload that names the database reads its property, and the
                // unset "Application" property returns the supplied default "none".
                Assert.Equal("1.1", SQLHelper.GetDatabaseProperty(master, f.Name, "Version", ""));
                Assert.Equal("none", SQLHelper.GetDatabaseProperty(master, f.Name, "Application", "none"));
            }
        }

        [Fact]
        public void SchemaTableViewAndIndexExistence()
        {
            Assert.True(SQLHelper.SchemaExists(f.Db, "Secured"));
            Assert.True(SQLHelper.TableExists(f.Db, "Secured", "Quote"));
            // QuoteList is a view, so TableExists must not count it.
            Assert.False(SQLHelper.TableExists(f.Db, "dbo", "QuoteList"));
            string definition = "";
            Assert.True(SQLHelper.ViewExists(f.Db, "dbo", "QuoteList", ref definition));
            Assert.StartsWith("CREATE VIEW [dbo].[QuoteList]", definition);
            Assert.True(SQLHelper.IndexExists(f.Db, "IDX_Name"));
            Assert.True(SQLHelper.ForeignKeyExists(f.Db, "Secured", "Quote", "FK_Quote_Vendor"));
            Assert.False(SQLHelper.IndexExists(f.Db, "PK_Secured_Quote"));
        }

        [Fact]
        public void UpdateTableAddsAndRemovesColumns()
        {
            // This table is not part of Define. It is created straight on the shared database and
            // lasts until the fixture drops it.
            var table = new Table("dbo", "Contact");
            table.PrimaryKey.Add(table.Columns.Add("ContactId", SqlDbType.BigInt, 0, false, true));
            table.Columns.Add("Name", SqlDbType.NVarChar, 20, false);
            table.Columns.Add("Fax", SqlDbType.NVarChar, 20);
            table.CreateTable(f.Db);
            Assert.True(table.Exists(f.Db));

            table.Columns.Remove("Fax");
            table.Columns.Add("IsActive", SqlDbType.Bit);
            table.Columns["Name"].Length = 60;
            // UpdateTable must bring the live table in line with the edited definition: Fax is
            // dropped, IsActive is added and Name is widened from 20 to 60.
            table.UpdateTable(f.Db);

            // The filter uses only the table name, not its schema, which works because the
            // fixture's database has a single Contact table.
            string sql = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@p0 AND COLUMN_NAME=@p1";
            // COUNT(*) comes back as a boxed int, so it compares equal to the int literal.
            Assert.Equal(0, Scalar(f.Db, sql, "Contact", "Fax"));
            Assert.Equal(1, Scalar(f.Db, sql, "Contact", "IsActive"));
            Assert.Equal(60, Scalar(f.Db, "SELECT CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@p0 AND COLUMN_NAME=@p1", "Contact", "Name"));
        }
    }
}
