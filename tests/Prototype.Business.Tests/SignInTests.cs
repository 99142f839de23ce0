using System;
using System.Collections.Generic;
using System.IO;
using Prototype.Business.Model;
using Prototype.Business.Model.Common;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

// The tests set the program's process-wide state (ConfigUtil's folders, the ActiveSession), so
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prototype.Business.Tests
{
    public class SignInTests
    {
        private static void Setting(IDatabase db, string name, string value)
        {
            new DSSettings(db).InsertRecord(name, value, string.Empty, "admin");
        }

        // The common account's initial password, as the README names it.
        private const string SysAdminsPassword = "admin";

        // ConfigureWindow's LoginWindow signs SysAdmins in; SysAdminWindow.OpenWindow's request and
        // its new data store (SaveNewCredentialData, then SaveNew) run under that session. With two
        // data stores, a user names the store at sign-in and reaches MainWindow's statistics.
        [Fact]
        public void SysAdminsAddsADatastoreAndAStoreUserSignsIn()
        {
            Install().CloseConnection();
            ResponseReader admin = SignIn(RequestVars.U_LOGIN_COMMON, SysAdminsPassword);
            Assert.True(admin.IsSuccess, admin.ErrorMessage);
            Assert.True(ActiveSession.Instance.Session.OverrideSession);

            ResponseReader opened = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, "Base"));
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string[] items = { "Number", "Second", "CorporateName", folder, StringTable.Get(1595422885), "Other store", "AliasUpperCase", "No" };
            ResponseReader validated = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveNewCredentialData", items));
            Assert.True(validated.IsSuccess, validated.ErrorMessage);
            Assert.True(Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveNew", items)).IsSuccess);
            Assert.True(File.Exists(ConfigUtil.GetDatastoreData(folder)));

            Assert.Equal("ERR_SIGN_IN_DS_NOT_PROVIDED", SignIn("admin", Password).ErrorCode);
            ResponseReader user = SignIn("admin]Store", Password);
            Assert.True(user.IsSuccess, user.ErrorMessage);
            Assert.Equal("DS1", ActiveSession.Instance.Session.DatastoreID);
            Assert.False(ActiveSession.Instance.Session.OverrideSession);
            ResponseReader counted = Statistics();
            Assert.True(counted.IsSuccess, counted.ErrorMessage);
        }

        // MainWindow's statistics (SEQStatistics), of the data store's folder.
        private static ResponseReader Statistics()
        {
            RequestGenerator stats = new RequestGenerator(PrototypeModules.SUBMISSION, PrototypeAction.LOAD_DETAILS, EventName.LOAD_STATISTICAL_DATA);
            stats.AddItem(XmlAttributes.AppID, Store);
            return Send(stats);
        }

        // A wrong password is counted until the account locks; the common account counts nothing.
        [Fact]
        public void WrongPasswordsAreCountedUntilLocked()
        {
            IDatabase db = Install("jdoe");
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
            // Locking leaves a new user's forced password change in place.
            Assert.True(new DSUser(db).Load("U1").IsExpired);
            // Once locked, the right password is refused too.
            Assert.Equal("ERR_SIGN_IN_LOCKED", SignIn("jdoe", Password).ErrorCode);

            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", SignIn(RequestVars.U_LOGIN_COMMON, "nope").ErrorCode);
            db.CloseConnection();
        }

        // Past the password period a sign-in marks the password expired and asks for a change; the
        // next sign-in asks again instead of refusing the user.
        [Fact]
        public void AnExpiredPasswordIsAskedToBeChangedAtEachSignIn()
        {
            IDatabase db = Install("jdoe");
            Assert.True(ChangePassword(Password, "pass2").IsSuccess);
            Setting(db, DatastoreSessionSettings.PROP_PASSWORD_POLICY, "Y");
            Setting(db, DatastoreSessionSettings.PROP_PASSWORD_PROMPT_EXPIRY_DAYS, "5");
            List<DatabaseParameter> values = new List<DatabaseParameter>();
            values.Add(new DatabaseParameter("@ts", DateTime.UtcNow.AddDays(-100), DatabaseParamType.DateTime));
            values.Add(new DatabaseParameter("@id", "U1"));
            db.Execute("UPDATE SysUser SET PasswordDate = @ts WHERE UserID = @id", values);

            for (int i = 0; i < 2; i++)
            {
                ResponseReader response = SignIn("jdoe", "pass2");
                Assert.True(response.IsSuccess, response.ErrorMessage);
                Assert.Equal(ResponseVars.P_P_VALUE_PW_STATUS_CHANGE, response.GetAttributeValue(ResponseVars.P_P_PW_STATUS));
            }
            Assert.True(new DSUser(db).Load("U1").IsExpired);
            db.CloseConnection();
        }

        // ChangePWDWindow.ChangePassword's request.
        private static ResponseReader ChangePassword(string oldPassword, string newPassword)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.SECURITY_AUTHENTICATION, PrototypeAction.SAVE, "CHANGE_PASSWORD");
            request.AddItem("PSOLD", Encrypt(oldPassword));
            request.AddItem("PSNEW", Encrypt(newPassword));
            return Send(request);
        }

        // A request with no session, one whose session is signed out, and one whose session has
        // been idle past the timeout (8 hours unless set) are refused with the code ServiceRequestHandler acts on.
        [Fact]
        public void RequestsWithoutALiveSessionAreRefused()
        {
            IDatabase db = Install("jdoe");
            UserSessionInfo session = ActiveSession.Instance.Session;
            Assert.True(Statistics().IsSuccess);

            ActiveSession.Instance.Session = new UserSessionInfo("DS1", "", "", "", "", "", false, "");
            ResponseReader none = Statistics();
            Assert.Equal("200", none.ErrorCode);
            Assert.True(none.IsSessionException);

            ActiveSession.Instance.Session = session;
            List<DatabaseParameter> values = new List<DatabaseParameter>();
            values.Add(new DatabaseParameter("@ts", DateTime.UtcNow.AddHours(-9), DatabaseParamType.DateTime));
            values.Add(new DatabaseParameter("@id", session.SessionID));
            db.Execute("UPDATE tbSysUserActivity SET lastActivityTS = @ts WHERE activityID = @id", values);
            ResponseReader idle = Statistics();
            Assert.True(idle.IsSessionException);
            Assert.Equal("User session is expired. Please try to re-login", idle.ErrorMessage);

            // ReLoginWindow.ReLogin's request, after the session exception: the same activity
            // goes on, and the next request passes.
            RequestGenerator relogin = new RequestGenerator(PrototypeModules.WINDOW, PrototypeAction.WORK, StringTable.zd(1595436633));
            relogin.AddItem(RequestVars.U_USER_AUTH_PASSWORD, Encrypt(Password));
            relogin.AddItem(RequestVars.U_USER_AUTH_MACHINE_ID, "1.0");
            relogin.AddItem("ORIGINAL_ACTION", "RELOGIN");
            ResponseReader again = Send(relogin);
            Assert.True(again.IsSuccess, again.ErrorMessage);
            ActiveSession.Instance.Session.SessionID = again.GetAttributeValue(ResponseVars.P_ACTIVITY_ID);
            Assert.True(Statistics().IsSuccess);
            db.CloseConnection();
        }

        // Sign-out closes the session's activity: a later request is refused. No window sends it:
        // built as SpecialConfigCtr.UserSignOut reads it.
        [Fact]
        public void SignOutEndsTheSession()
        {
            Install("jdoe").CloseConnection();
            RequestGenerator request = new RequestGenerator(PrototypeModules.Configuration, PrototypeAction.Special, EventString.U_SIGN_OUT);
            request.AddItem(RequestVars.U_USER_AUTH_USERNAME, "jdoe");
            request.AddItem(RequestVars.U_SESSION_ID, ActiveSession.Instance.Session.SessionID);
            ResponseReader response = Send(request);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("200", Statistics().ErrorCode);
        }

        // ChangePWDWindow, then a sign-in with the new password; the old one is refused. The same
        // for the common account, whose password is the README's until changed.
        [Fact]
        public void ChangedPasswordsSignIn()
        {
            IDatabase db = Install("jdoe");
            ResponseReader response = ChangePassword(Password, "pass2");

            Assert.True(response.IsSuccess, response.ErrorMessage);
            DSUser user = new DSUser(db).Load("U1");
            Assert.Equal(Checksum("pass2"), user.Password);
            // A new user's password is marked expired (a change is forced); a changed one is not.
            Assert.False(user.IsExpired);
            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", SignIn("jdoe", Password).ErrorCode);
            Assert.True(SignIn("jdoe", "pass2").IsSuccess);

            Assert.True(SignIn(RequestVars.U_LOGIN_COMMON, SysAdminsPassword).IsSuccess);
            Assert.True(ChangePassword(SysAdminsPassword, "admin2").IsSuccess);
            Assert.Equal("ERR_SIGN_IN_ACCESS_DENIED", SignIn(RequestVars.U_LOGIN_COMMON, SysAdminsPassword).ErrorCode);
            Assert.True(SignIn(RequestVars.U_LOGIN_COMMON, "admin2").IsSuccess);
            db.CloseConnection();
        }
    }
}
