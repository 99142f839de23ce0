using System;
using System.Collections.Generic;
using Prototype.Business.Model.Data;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void InsertedUserLoadsByIdAndName()
        {
            IDatabase db = TestInstallation.Install();
            DSUser users = new DSUser(db);

            int rows = users.InsertRecord("U2", "jdoe", "secret", "Jane", "Doe", "j@x.org", "1", "QA", "Dr", "", true, "R1", true, false, true, "admin");
            DSUser byId = users.Load("U2");
            DSUser byName = users.LoadFromUserName("JDOE");

            Assert.Equal(1, rows);
            Assert.Equal("jdoe", byId.UserName);
            Assert.Equal("Doe", byId.LastName);
            Assert.True(byId.IsActive && byId.IsModulePub && byId.IsModuleView && !byId.IsModuleVal);
            Assert.Equal(0, byId.PwdFailCounter);
            Assert.NotNull(byId.CreatedTS);
            Assert.Equal("U2", byName.UserID);
            Assert.Null(users.Load("U3"));
            db.CloseConnection();
        }

        [Fact]
        public void FailedWorkRollsBackAndRelatedRecordsAreReported()
        {
            IDatabase db = TestInstallation.Install();
            List<DatabaseParameter> app = new List<DatabaseParameter>();
            app.Add(new DatabaseParameter("@id", "A1"));
            db.Execute("INSERT INTO [Sys_APP] (AppID) VALUES (?)", app);

            // A failed ExecuteWithTransaction rolls back, so the connection's next statement
            // runs outside any transaction and is seen at once by another connection.
            Exception duplicate = Assert.ThrowsAny<Exception>(() => db.ExecuteWithTransaction("INSERT INTO [Sys_APP] (AppID) VALUES (?)", app));
            Assert.False(db.IsRelatedRecordsException(duplicate));
            db.Execute("INSERT INTO [Sys_APPUSERS] (MapID, AppID) VALUES ('M1', @a)", app);
            IDatabase other = db.GetDuplicateConnectionObject();
            other.OpenConnection();
            Assert.Equal("1", other.GetTableDataColumn("SELECT COUNT(*) FROM [Sys_APPUSERS]"));
            other.CloseConnection();

            Exception related = Assert.ThrowsAny<Exception>(() => db.ExecuteWithTransaction("DELETE FROM [Sys_APP] WHERE AppID = ?", app));
            Assert.True(db.IsRelatedRecordsException(related));
            Assert.Equal("A1", db.GetTableDataColumn("SELECT TOP 1 AppID FROM [Sys_APP]"));
            db.CloseConnection();
        }

        // A closed database object, opened again on demand as DocReaderUtils opens its own.
        [Fact]
        public void AClosedConnectionIsOpenedAgainOnDemand()
        {
            IDatabase db = TestInstallation.Install();
            db.CloseConnection();
            db.OpenConnectionIfNotYetOpened();
            List<DatabaseParameter> app = new List<DatabaseParameter>();
            app.Add(new DatabaseParameter("@id", "A1"));
            Assert.Equal(1, db.Execute("INSERT INTO [Sys_APP] (AppID) VALUES (?)", app));
            db.CloseConnection();
        }
    }
}
