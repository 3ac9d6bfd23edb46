using System.Linq;
using BrineTia.BuyOut.Core.Data;
using BrineTia.Common.SQLServer;
using Xunit;

namespace BrineTia.BuyOut.Core.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void CreateListUpgradeOpenCloseAndDropADatabase()
        {
            var app = new BuyOutApplication();
            string name = CoreFixture.NewName();
            var created = new Database(app, CoreFixture.ServerName, name, true);
            created.CreateDatabase();
            created.CloseDatabase();

            var listed = new Server(CoreFixture.ServerName).ListDatabases().Single(d => d.Name == name);
            Assert.Equal(DatabaseStatusEnum.Good, listed.Status);
            Assert.Equal("1.0.27", listed.DatabaseVersion);

            SQLHelper.SetDatabaseProperty(CoreFixture.ServerName, name, "Version", "1.0.26");
            var db = new Database(app, CoreFixture.ServerName, name);
            Assert.Equal(DatabaseStatusEnum.UpgradeRequired, db.Status);
            db.UpgradeDatabase();
            Assert.Equal(DatabaseStatusEnum.Good, db.Status);
            Assert.Equal("1.0.27", db.DatabaseVersion);

            bool cancel = false;
            Assert.NotNull(db.OpenDatabase(ref cancel));
            db.RefreshStatus();
            Assert.Equal(DatabaseStatusEnum.Open, db.Status);
            db.CloseDatabase();
            Assert.False(db.IsOpen);

            db.DropDatabase();
            Assert.Equal(DatabaseStatusEnum.Missing, new Database(app, CoreFixture.ServerName, name).Status);
        }

        [Fact]
        public void AddListAndRemoveAUser()
        {
            using (var fixture = new CoreFixture())
            {
                var db = fixture.Db;
                db.AddUser(@"BUYOUT\clerk");
                Assert.Contains(@"BUYOUT\clerk", db.GetUserList());
                db.RemoveUser(@"BUYOUT\clerk");
                Assert.DoesNotContain(@"BUYOUT\clerk", db.GetUserList());
            }
        }
    }
}
