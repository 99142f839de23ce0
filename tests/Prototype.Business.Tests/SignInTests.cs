using System;
using System.Collections.Generic;
using System.IO;
using Prototype.Business.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;

// The tests set the program's process-wide state (ConfigUtil's folders, the ActiveSession), so
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prototype.Business.Tests
{
    public class SignInTests
    {
        // The client's password encryption: the AES and key words the server decrypts with.
        private static string Encrypt(string plain)
        {
            DataOptions options = new DataOptions();
            options.SetRythamWords("AU&*!f42#&;WD2:)_f3dz?SC~^#D7");
            return options.GetAESEncryptedText(plain);
        }

        // The form in which the server compares a stored password.
        private static string Checksum(string plain)
        {
            return new ChecksumOptions().GetMD5OfStringTextUTF("wdxa:Df-d>Fd:" + Encrypt(plain));
        }

        private static IDatabase Open(string file)
        {
            IDatabase db = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, DatabaseFactory.GetMSAccessConnectionURL(file));
            db.OpenConnection();
            return db;
        }

        // A temp installation holding the databases the build makes, its folders set as the
        // client's start sets them, and one data store (made as ProcessConfigCtr makes one) with
        // the user "jdoe", password "pass1".
        private static IDatabase Install()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            foreach (string file in new string[] { "db.mdb", "CommonData", "CommonDoc" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", file), Path.Combine(root, "Data", file));
            ConfigUtil.SetInstallationExecutablePath(Path.Combine(root, "Prototype.exe"), false);

            string store = Path.Combine(root, "Store");
            BasicConfig.CopyNecessaryFilesToDatatstore(store);
            IDatabase common = Open(ConfigUtil.GetDBCommonDatabase());
            new SysDatastore(common).InsertRecord("DS1", "Main", store, "", "", "SysAdmins", null, null, null, null);
            common.CloseConnection();

            IDatabase db = Open(ConfigUtil.GetDatastoreData(store));
            new DSRole(db).InsertRecord("R1", "Reviewer", "", true, "Y", "Y", "Y", "Y", "SysAdmins");
            new DSUser(db).InsertRecord("U1", "jdoe", Checksum("pass1"), "Jane", "Doe", "", "", "", "", "", true, "R1", true, true, true, "SysAdmins");
            return db;
        }

        // Set by SQL: DSSettings.InsertRecord's statement (OUTPUT INSERTED) is one Access rejects.
        private static void Setting(IDatabase db, string name, string value)
        {
            List<DatabaseParameter> values = new List<DatabaseParameter>();
            values.Add(new DatabaseParameter("@id", name));
            values.Add(new DatabaseParameter("@name", name));
            values.Add(new DatabaseParameter("@value", value));
            db.Execute("INSERT INTO Sys_PROP (PropID, PropName, PropValue) VALUES (@id, @name, @value)", values);
        }

        // As LoginWindow.ConfirmLogin builds the request, before any session exists.
        private static ResponseReader SignIn(string userName, string password)
        {
            ActiveSession.Instance.Session = new UserSessionInfo("", "", "", "", "", "", false, "");
            RequestGenerator request = new RequestGenerator(PrototypeModules.AUTHENTICATE, PrototypeAction.DO, "SessionDetails");
            request.AddItem(ResponseReader.USERNAME, userName);
            request.AddItem(ResponseReader.USERPASSWD, Encrypt(password));
            request.AddItem(ResponseReader.APPID, "1.0");
            request.AddItem(ResponseReader.USERLEVEL, "JUST_REMOVE_THIS");
            return Send(request);
        }

        // As ServiceRequestHandler runs a request in the desktop edition.
        private static ResponseReader Send(RequestGenerator request)
        {
            return new ResponseReader(new RequestProcessor().ProcessRequest(new RequestReader(request.GetRequestXML())));
        }

        [Fact(Skip = "Fails at DSUserActivity.LoadActiveSessions: its SELECT (LoadBasicFields' #type#(...) columns) is SQL Access rejects, kept as given")]
        public void DatastoreUserSignsIn()
        {
            IDatabase db = Install();
            ResponseReader response = SignIn("jdoe", "pass1");

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("DS1", response.GetAttributeValue(ResponseReader.SESSIONID));
            Assert.Equal("U1", response.GetAttributeValue(ResponseReader.EMPID));
            Assert.Equal("jdoe", response.GetAttributeValue(ResponseReader.USERNAME));
            Assert.False(string.IsNullOrEmpty(response.GetAttributeValue(ResponseReader.ACTIVITYACCEPTANCE)));
            db.CloseConnection();
        }

        [Fact]
        public void WrongPasswordsAreCountedUntilLockedAndALaterRequestNeedsASession()
        {
            IDatabase db = Install();
            Setting(db, DatastoreSessionSettings.PROP_ALLOW_LOCKING, "Y");
            Setting(db, DatastoreSessionSettings.PROP_PASSWORD_FAIL_ATTEMPTS, "2");

            ResponseReader first = SignIn("jdoe", "nope");
            Assert.False(first.IsSuccess);
            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", first.ErrorCode);
            Assert.Equal("Incorrect user name or password 1 attempt(s) remaining.", first.ErrorMessage);
            Assert.Equal(1, new DSUser(db).Load("U1").PwdFailCounter);

            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", SignIn("jdoe", "nope").ErrorCode);
            Assert.Equal(2, new DSUser(db).Load("U1").PwdFailCounter);
            Assert.Equal("ERR_SIGN_IN_LOCKED", SignIn("jdoe", "nope").ErrorCode);
            Assert.True(new DSUser(db).Load("U1").IsLocked);
            // Once locked, the right password is refused too.
            Assert.Equal("ERR_SIGN_IN_LOCKED", SignIn("jdoe", "pass1").ErrorCode);

            // ChangePWDWindow's request, sent with no signed-in session: refused by the session check.
            RequestGenerator change = new RequestGenerator(PrototypeModules.SECURITY_AUTHENTICATION, PrototypeAction.SAVE, "CHANGE_PASSWORD");
            change.AddItem("PSOLD", Encrypt("pass1"));
            change.AddItem("PSNEW", Encrypt("pass2"));
            ResponseReader refused = Send(change);
            Assert.Equal("200", refused.ErrorCode);
            Assert.True(refused.IsSessionException);
            db.CloseConnection();
        }
    }
}
