using System.Collections.Generic;
using Prototype.Business.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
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

        // A temp installation with one data store and in it the user "jdoe", password "pass1".
        private static IDatabase Install()
        {
            IDatabase db = TestInstallation.Install();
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

        private const string DSActivitySql = "Fails at DSUserActivity's SELECT: LoadBasicFields' columns #type#(tblUserActivity.<col>, 21), a style-21 type conversion (SQL Server's CONVERT) Access rejects, kept as given";

        // The common account: no record class or first-run code writes one, so the test does.
        private static void SysAdmins(string password)
        {
            IDatabase common = TestInstallation.Open(ConfigUtil.GetDBCommonDatabase());
            List<DatabaseParameter> values = new List<DatabaseParameter>();
            values.Add(new DatabaseParameter("@id", "S1"));
            values.Add(new DatabaseParameter("@name", RequestVars.U_LOGIN_COMMON));
            values.Add(new DatabaseParameter("@pwd", Checksum(password)));
            common.Execute("INSERT INTO SysUser (UserID, UserName, Password) VALUES (@id, @name, @pwd)", values);
            common.CloseConnection();
        }

        [Fact(Skip = DSActivitySql)]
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

            // The common account counts nothing: a wrong password is refused as such.
            SysAdmins("admin1");
            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", SignIn("SysAdmins", "nope").ErrorCode);

            // ChangePWDWindow's request, sent with no signed-in session: refused by the session check.
            RequestGenerator change = new RequestGenerator(PrototypeModules.SECURITY_AUTHENTICATION, PrototypeAction.SAVE, "CHANGE_PASSWORD");
            change.AddItem("PSOLD", Encrypt("pass1"));
            change.AddItem("PSNEW", Encrypt("pass2"));
            ResponseReader refused = Send(change);
            Assert.Equal("200", refused.ErrorCode);
            Assert.True(refused.IsSessionException);
            db.CloseConnection();
        }

        // The session LoginWindow.AssignSessionInfo keeps after jdoe's sign-in, its activity open.
        private static void SignedIn(IDatabase db)
        {
            new DSUserActivity(db).InsertRecord("ACT1", "U1", null, "1.0", true, "jdoe");
            ActiveSession.Instance.Session = new UserSessionInfo("DS1", "U1", "jdoe", "1.0", "ACT1", "", false, "");
        }

        [Fact(Skip = DSActivitySql)]
        public void ReSignInAfterASessionException()
        {
            IDatabase db = Install();
            SignedIn(db);
            // As ReLoginWindow.ReLogin builds it.
            RequestGenerator request = new RequestGenerator(PrototypeModules.WINDOW, PrototypeAction.WORK, StringTable.zd(1595436633));
            request.AddItem(RequestVars.U_USER_AUTH_PASSWORD, Encrypt("pass1"));
            request.AddItem(RequestVars.U_USER_AUTH_MACHINE_ID, "1.0");
            request.AddItem("ORIGINAL_ACTION", "RELOGIN");
            ResponseReader response = Send(request);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("ACT1", response.GetAttributeValue(ResponseVars.P_ACTIVITY_ID));
            db.CloseConnection();
        }

        [Fact]
        public void SignOutClosesTheSessionsActivity()
        {
            IDatabase db = Install();
            SignedIn(db);
            // No window sends the sign-out: built as SpecialConfigCtr.UserSignOut reads it.
            RequestGenerator request = new RequestGenerator(PrototypeModules.Configuration, PrototypeAction.Special, EventString.U_SIGN_OUT);
            request.AddItem(RequestVars.U_USER_AUTH_USERNAME, "jdoe");
            request.AddItem(RequestVars.U_SESSION_ID, "ACT1");
            ResponseReader response = Send(request);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            List<DatabaseParameter> values = new List<DatabaseParameter>();
            values.Add(new DatabaseParameter("@id", "ACT1"));
            Assert.Equal("N", db.GetTableDataRecord("SELECT isActive FROM tbSysUserActivity WHERE activityID = @id", values)["isActive"].ToString());
            db.CloseConnection();
        }

        [Fact(Skip = DSActivitySql)]
        public void ChangePassword()
        {
            IDatabase db = Install();
            SignedIn(db);
            // As ChangePWDWindow.ChangePassword builds it.
            RequestGenerator request = new RequestGenerator(PrototypeModules.SECURITY_AUTHENTICATION, PrototypeAction.SAVE, "CHANGE_PASSWORD");
            request.AddItem("PSOLD", Encrypt("pass1"));
            request.AddItem("PSNEW", Encrypt("pass2"));
            ResponseReader response = Send(request);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            DSUser user = new DSUser(db).Load("U1");
            Assert.Equal(Checksum("pass2"), user.Password);
            // A new user's password is marked expired (a change is forced); a changed one is not.
            Assert.False(user.IsExpired);
            db.CloseConnection();
        }
    }
}
