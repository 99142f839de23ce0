using System;
using System.Collections.Generic;
using System.IO;
using Prototype.Business.Model.Data;
using Prototype.Data;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    public class ValidationEngineTests
    {
        private static IDatabase OpenDatastore()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "CommonData"), file);
            IDatabase db = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, DatabaseFactory.GetMSAccessConnectionURL(file));
            db.OpenConnection();
            return db;
        }

        // The messages the engine sends a user are what the sign-in counts and the message list shows.
        [Fact]
        public void MessagesOfAUserAreCountedAndExportedUnderTheNamesTheClientReads()
        {
            IDatabase db = OpenDatastore();
            DSMessage messages = new DSMessage(db);
            messages.InsertRecord("Info", "Run 1", "Validation done", new List<string> { "U1" }, "admin", "", "", "");
            messages.InsertRecord("Info", "Run 2", "Validation failed", new List<string> { "U1", "U2" }, "admin", "", "", "");

            MessageRepository repository = new MessageRepository(db);
            int last;
            int unread = repository.CountUnreadMessages("U1", out last);
            // Under the string stand-in the names are key texts, which XML cannot parse back, so
            // the export is read as text.
            string exported = repository.ExportMessagesAsXml("U2");

            Assert.Equal(2, unread);
            Assert.Equal(2, last);
            Assert.Contains(StringTable.aip(-20677803) + "=\"Run 2\"", exported);
            Assert.Contains(StringTable.aip(-20677817) + "=\"Validation failed\"", exported);
            Assert.Contains(StringTable.aip(-20681999) + "=\"False\"", exported);
            Assert.DoesNotContain("Run 1", exported);
            db.CloseConnection();
        }
    }
}
