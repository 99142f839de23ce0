/*
 * Handles sign-in, re-sign-in, sign-out and password-change requests, each on either a common
 * database path or a per-datastore path. ProcessRequest dispatches on the event name. Sign-in and
 * sign-out pick the path by comparing the supplied username with a fixed common login name.
 * Re-sign-in and password update pick it by the session's OverrideSession flag, which the common
 * sign-in sets. Sign-in decrypts the client's password, checks it against the stored record,
 * reuses or creates a user-activity row inside a transaction, and writes session details into the
 * response. Datastore paths also write a security log, count failed attempts toward a lock, prompt
 * about password expiry and record a best-effort event row.
 */
using System;
using System.Collections.Generic;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
using Prototype.Data.SysAdmin;
using Prototype.Business.Module.Mgmt.User;
using Prototype.Data.SysUser;
using Prototype.Business.Module.Mgmt.Security;
using Prototype.Business.Config;
using Prototype.Business.Module.Mgmt.Event;

namespace Prototype.Business.Controller
{
    public partial class SpecialConfigCtr : IRequestProcessor
    {
        /// <summary>
        /// Parameterless constructor. Every method shown builds its own helpers for each call and
        /// reads its input only from the RequestReader it is given.
        /// </summary>
        public SpecialConfigCtr() { }

        #region IRequestProcessor Members

        /// <summary>
        /// Compares the event name against four known events in order, and the first match wins.
        /// Any other name throws a plain Exception, so callers get an error instead of an empty
        /// response.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            string eventName = request.eventName;

            // Sign-in, re-sign-in, sign-out and password update are tested in that order. Each
            // branch hands over the whole request and returns nothing.
            if (TextOption.TextEquals(eventName, EventString.U_LOGIN))
                this.UserSignIn(request);
            else if (TextOption.TextEquals(eventName, StringTable.zd(1595436633)))
                this.UserReSignIn(request);
            else if (TextOption.TextEquals(eventName, EventString.U_SIGN_OUT))
                this.UserSignOut(request);
            else if (TextOption.TextEquals(eventName, EventString.U_USER_UPDATE_PASSWORD))
                this.UserUpdatePassword(request);
            else
                throw new Exception("Cannot find a method to process the request.");
        }

        #endregion

        /// <summary>
        /// Routes a sign-in to the common or datastore path. It then adds the caller's IP address
        /// to the response, whatever the outcome.
        /// </summary>
        private void UserSignIn(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
            // Only a username equal to U_LOGIN_COMMON takes the common path. Any other value goes
            // to the datastore path, including the "name]datastore" form split there.
            if (TextOption.TextEquals(username, RequestVars.U_LOGIN_COMMON))
                this.UserSignInCommon(request);
            else
                this.UserSignInDatastore(request);

            // The IP property is written after either path has set its success or failure status.
            // Any exception here is swallowed so that a missing session or IP cannot turn a
            // finished sign-in result into an error.
            try
            {
                request.Response.SetProperty(ResponseVars.P_USER_IP_ADDRESS, request.session.IPAddress);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Signs a user in against the common database. It checks the IP firewall, looks up the
        /// user by name and compares password checksums. It then reuses or replaces the user's
        /// active session row and fills the response with session settings.
        /// </summary>
        private void UserSignInCommon(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
            string pass = request.GetAttributeValue(RequestVars.U_USER_AUTH_PASSWORD);

            TextCryptoHelper crypto = new TextCryptoHelper();

            // The client sends the password encrypted. It is decrypted and then passed through
            // ComputeChecksum, because the stored Password is compared in that checksum form
            // below.
            string plainPassword = crypto.DecryptText(pass);

            string encPassword = crypto.ComputeChecksum(plainPassword);

            string deviceID = request.GetAttributeValue(RequestVars.U_USER_AUTH_MACHINE_ID);

            RequestProcessor rProcessor = new RequestProcessor();

            // Setting OverrideSession marks this session as a common-database session.
            // UserReSignIn and UserUpdatePassword later read this flag to choose their common
            // branch. The flag is set before any credential check, so it is set even when sign-in
            // fails.
            request.session.OverrideSession = true;
            // If the firewall check fails, the method returns without setting a status of its own
            // and without touching the user or activity tables.
            bool status = rProcessor.CheckIpFirewall(request);
            if (!status)
                return;

            SysUser user = new SysUser(request.CommonDB);
            user = user.LoadFromUserName(username);
            // An unknown username gets the generic incorrect-credentials failure. The common path
            // keeps no security log and no failed-attempt count.
            if (user == null)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                return;
            }
            // Case-sensitive comparison of checksums. A mismatch gives access denied with no
            // lockout handling.
            if (!TextOption.TextEqualsWithCase(encPassword, user.Password))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_ACCESS_DENIED, ErrorString.MSG_SIGN_IN_ACCESS_DENIED, string.Empty);
                return;
            }

            SysUserActivity userActivity = new SysUserActivity(request.CommonDB);
            // Loads the rows this user still has marked active, which the loops below search for a
            // session to reuse.
            List<SysUserActivity> activities = userActivity.LoadActiveSessions(user.UserID);

            SysUserActivity activity = null;
            CommonSessionSettings param = new CommonSessionSettings(request.CommonDB);
            // The session timeout from the common settings is the limit passed to
            // IsDiffTimeSpanOutOfLimit for each active row.
            int totalSessionHours = param.GetSessionTimeoutValue();
            // Picks the first active row for which IsDiffTimeSpanOutOfLimit(totalSessionHours)
            // returns true. Later rows are not examined, and if none qualifies a new session is
            // created.
            for (int i = 0; i < activities.Count; i++)
            {
                SysUserActivity act = activities[i];
                if (act.IsDiffTimeSpanOutOfLimit(totalSessionHours))
                {
                    activity = act;
                    break;
                }
            }

            string sActivityID = null;
            // No row was chosen, so a new activity ID is generated. All of the user's active rows
            // are closed before the new one is inserted.
            if (activity == null)
            {
                sActivityID = TextOption.Get34BitGUID();
                try
                {
                    // The close and the insert share one transaction, so either both apply or
                    // neither does. On any failure the transaction is rolled back and the
                    // exception is rethrown to the caller.
                    request.CommonDB.StartTransaction();
                    userActivity.CloseAllActiveActivities(user.UserID, user.UserName);
                    userActivity.InsertRecord(sActivityID, user.UserID, request.session.IPAddress, deviceID, true, user.UserName);
                    request.CommonDB.CommitTransaction();
                }
                catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }
            }
            else
            {
                // A chosen row is reused only if both its machine ID and its IP address match this
                // request. A difference in either means another session exists, and sign-in fails
                // without changing the row.
                if(!TextOption.TextEquals(activity.MachineID, deviceID) || !TextOption.TextEquals(activity.IPAddress, request.session.IPAddress))
                {
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_OTHER_SESSION_EXISTS, ErrorString.MSG_SIGN_IN_OTHER_SESSION_EXISTS, string.Empty);
                    return;
                }


                // The existing activity ID is kept and UpdateActivity refreshes that row inside
                // its own transaction. The count it returns is not used.
                sActivityID = activity.ActivityID;
                try
                {
                    request.CommonDB.StartTransaction();
                    int no = userActivity.UpdateActivity(sActivityID, user.UserName);
                    request.CommonDB.CommitTransaction();
                }
                catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }
            }

            // Success is set before the properties. Every return above this point leaves the
            // response with a failure status and no session properties.
            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);

            request.Response.SetProperty(ResponseVars.P_ACTIVITY_ID, sActivityID);
            request.Response.SetProperty(ResponseVars.P_SERVER_INSTANCE_ID, ConfigUtil.GetServerInstanceID());
            request.Response.SetProperty(ResponseVars.P_USER_ID, user.UserID);
            // An empty datastore ID is what the common path returns in place of a real one.
            request.Response.SetProperty(ResponseVars.P_DATASTORE_ID, string.Empty);

            // The session length is sent as two separate values, hours and minutes, both taken
            // from the common session settings.
            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_HOURS, param.GetSessionHour().ToString());
            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_MINS, param.GetSessionMin().ToString());

            // The common path never authenticates through LDAP, so this flag is always NO here.
            request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.NO);
        }

        /// <summary>
        /// Signs a user in to one datastore. It resolves the datastore from the username or from
        /// the single active store, then opens its database. It checks the firewall, the user's
        /// status and the password (through LDAP or checksum), with lockout counting. It then
        /// manages the session row and returns role, module and password-expiry details.
        /// </summary>
        private void UserSignInDatastore(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);

            string loginDatastore = string.Empty;
            string tryUsername = username;
            // A username may carry a datastore name after a closing bracket. For example,
            // "alice]Sales" gives index 5, tryUsername "alice" and loginDatastore "Sales". With no
            // bracket, or a bracket at index 0, the whole string stays the username and the
            // datastore name stays empty.
            int index = username.IndexOf("]");
            if (index > 0)
            {
                tryUsername = username.Substring(0, index);
                loginDatastore = username.Substring(index + 1);
            }

            string pass = request.GetAttributeValue(RequestVars.U_USER_AUTH_PASSWORD);

            TextCryptoHelper crypto = new TextCryptoHelper();

            string plainPassword = crypto.DecryptText(pass);

            string encPassword = crypto.ComputeChecksum(plainPassword);

            string deviceID = request.GetAttributeValue(RequestVars.U_USER_AUTH_MACHINE_ID);

            SysDatastore sysDS = new SysDatastore(request.CommonDB);

            // Only active datastores registered in the common database are candidates.
            List<SysDatastore> storeList = sysDS.LoadActiveDatastoreList();
            // With no active datastore at all, sign-in fails before any user lookup.
            if (storeList.Count <= 0)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_NO_DATASTORE_FOUND, ErrorString.MSG_SIGN_IN_NO_DATASTORE_FOUND, string.Empty);
                return;
            }

            // When more than one datastore is active, the user must name one. With exactly one,
            // the name is optional.
            if (storeList.Count > 1)
            {
                if (TextOption.IsEmpty(loginDatastore))
                {
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_DS_NOT_PROVIDED, ErrorString.MSG_SIGN_IN_DS_NOT_PROVIDED, string.Empty);
                    return;
                }
            }

            SysDatastore store = null;
            // An empty name only gets this far when the list holds exactly one store, so index 0
            // is that store.
            if (TextOption.IsEmpty(loginDatastore))
            {
                store = storeList[0];
            }
            else
            {
                // Finds the first store whose name matches through TextOption.TextEquals. A name
                // that matches no active store fails with DS_NOT_FOUND.
                for (int a = 0; a < storeList.Count; a++)
                {
                    SysDatastore item = storeList[a];
                    if (TextOption.TextEquals(item.DatasoreName, loginDatastore))
                    {
                        store = item;
                        break;
                    }
                }

                if (store == null)
                {
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_DS_NOT_FOUND, ErrorString.MSG_SIGN_IN_DS_NOT_FOUND, string.Empty);
                    return;
                }
            }

            string datastorePath = store.DatasorePath;
            string datastoreID = store.DatasoreID;

            // The datastore's folder must exist before its database is opened. Otherwise sign-in
            // fails with DS_FILE_NOT_FOUND.
            bool isDSExist = FileSystemOptions.VerifyFolderExists(datastorePath);
            if (!isDSExist)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_DS_FILE_NOT_FOUND, ErrorString.MSG_SIGN_IN_DS_FILE_NOT_FOUND, string.Empty);
                return;
            }

            // request.DatastoreDB is assigned here. Every datastore object created afterwards, and
            // the firewall check that follows, uses this connection.
            request.DatastoreDB = BasicConfig.GetDatastoreDB(request, datastorePath);
            RequestProcessor rProcessor = new RequestProcessor();

            bool status = rProcessor.CheckIpFirewall(request);
            if (!status)
                return;

            DSUser user = new DSUser(request.DatastoreDB);
            // The lookup uses tryUsername, without any datastore suffix. The security log entries
            // below record the full username as typed.
            user = user.LoadFromUserName(tryUsername);

            DSSecurityLog secLog = new DSSecurityLog(request.DatastoreDB);
            DatastoreSessionSettings secSetting = new DatastoreSessionSettings(request.DatastoreDB);

            // An unknown user is logged to the security log and answered with incorrect
            // credentials. ValidateAttempts then runs, after this log row has been written, to
            // decide whether administrators should be alerted about repeated wrong usernames.
            if (user == null)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN, SecComment.USER_SIGN_IN_INCORRECT_CREDENTIALS, username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                this.ValidateAttempts(request, secSetting, secLog, request.session.IPAddress, deviceID, username);
                return;
            }

            // Inactive and locked accounts are rejected before the password is checked. Neither
            // case changes the failed-attempt counter.
            if (!user.IsActive)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, SecComment.USER_SIGN_IN_FAILED_INACTIVE, username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_NOT_ACTIVE, ErrorString.MSG_SIGN_IN_NOT_ACTIVE, string.Empty);
                return;
            }

            if (user.IsLocked)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, SecComment.USER_SIGN_IN_FAILED_LOCKED, username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_LOCKED, ErrorString.MSG_SIGN_IN_LOCKED, string.Empty);
                return;
            }

            // Check Password
            bool isOkay = false;
            // LDAP stores authenticate the decrypted plain password against the store's LDAP
            // server using the record's UserName. Other stores compare the checksum with the
            // stored Password, case-sensitively.
            if (store.IsLDAPAuth)
            {
                LdapAuthenticator ldapOption = new LdapAuthenticator();
                isOkay = ldapOption.Authenticate(store.LdapServer, store.LdapPort, store.LdapContext, user.UserName, plainPassword);
            }
            else
            {
                isOkay = TextOption.TextEqualsWithCase(encPassword, user.Password);
            }
            if (!isOkay)
            {
                string error = ErrorString.MSG_SIGN_IN_INCORRECT_DS_CRENDENTIAL;

                // With locking enabled, each failure raises the counter by one. With 3 allowed
                // attempts and a counter of 2, newCounter 3 is not above 3, so 3 is saved and the
                // message ends with "." because 0 attempts remain. The next failure gives 4, which
                // is above 3 and locks the account.
                if (secSetting.IsAllowLocking())
                {
                    int allowFailAttempts = secSetting.GetPasswordFailAttempts();
                    int newCounter = user.PwdFailCounter + 1;
                    if (newCounter > allowFailAttempts)
                    {
                        // Locking returns the locked status straight away. The counter is not
                        // rewritten, and the incorrect-credential log row further down is not
                        // added.
                        user.UpdateAsLocked(user.UserID);
                        secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, SecComment.USER_SIGN_IN_FAILED_MAX_ATTEMPT_EXCEED, username);
                        request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_LOCKED, ErrorString.MSG_SIGN_IN_LOCKED, string.Empty);
                        return;
                    }

                    user.UpdatePasswordFailedCounter(user.UserID, newCounter);

                    // The remaining count goes into the message. With 5 allowed and newCounter 2,
                    // remaining is 3, so " 3" plus MSG_ATTEMPTS_REMAINING is appended.
                    int remaining = allowFailAttempts - newCounter;
                    if (remaining > 0)
                        error += (" " + remaining.ToString() + MSG_ATTEMPTS_REMAINING);
                    else
                        error += (".");
                }

                // Reached by every non-locking failure. With locking disabled, the message is the
                // base text with nothing appended.
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, SecComment.USER_SIGN_IN_FAILED_INCORRECT_DS_CRENDENTIAL, username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_ACCESS_DENIED, error, string.Empty);
                return;
            }

            // A successful check resets the counter, but only writes when it is above zero.
            if (user.PwdFailCounter > 0)
                user.UpdatePasswordFailedCounter(user.UserID, 0);

            // An account with no password date gets today's date, both stored and in memory. The
            // expiry calculation later casts PasswordDate, and it relies on the value being set.
            if (user.PasswordDate == null)
            {
                user.UpdatePasswordChangedDate(user.UserID);
                user.PasswordDate = DateTime.Now.Date;
            }

            //Check whether there is any active sessions
            DSUserActivity userActivity = new DSUserActivity(request.DatastoreDB);
            // Loads the rows still marked active for this user, so one can be reused or all
            // replaced.
            List<DSUserActivity> activities = userActivity.LoadActiveSessions(user.UserID);

            DSUserActivity activity = null;
            int totalSessionHours = secSetting.GetSessionTimeoutValue();
            // This path picks the first active row for which
            // IsDiffTimeSpanOutOfLimit(totalSessionHours) returns false. If none is picked, all
            // rows are closed and a new one is inserted.
            for (int i = 0; i < activities.Count; i++)
            {
                DSUserActivity act = activities[i];

                if (!act.IsDiffTimeSpanOutOfLimit(totalSessionHours))
                {
                    activity = act;
                    break;
                }
            }

            string sActivityID = null;
            // Same close-then-insert transaction as the common path, run on the datastore
            // database. On failure it rolls back and rethrows.
            if (activity == null)
            {
                sActivityID = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int cNo = userActivity.CloseAllActiveActivities(user.UserID, user.UserName);
                    int iNo = userActivity.InsertRecord(sActivityID, user.UserID, request.session.IPAddress, deviceID, true, user.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }
            }
            else
            {
                // A reusable row from a different machine or IP blocks sign-in. The security log
                // comment records both the active session's IP [machine] and the requested IP
                // [device], so administrators can see where each came from.
                if (!TextOption.TextEquals(activity.MachineID, deviceID) || !TextOption.TextEquals(activity.IPAddress, request.session.IPAddress))
                {
                    string actDet = MSG_ACTIVE_SESSION + activity.IPAddress + " [" + activity.MachineID + CLOSE_BRACKET;
                    string reqDet = MSG_REQUESTED_FROM + request.session.IPAddress + " [" + deviceID + CLOSE_BRACKET;
                    string comment = SecComment.USER_SIGN_IN_FAILED_HAS_ACTIVE_SESSIONS + actDet + ", " + reqDet;
                    secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, comment, username);
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_OTHER_SESSION_EXISTS, ErrorString.MSG_SIGN_IN_OTHER_SESSION_EXISTS, string.Empty);
                    return;
                }

                sActivityID = activity.ActivityID;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int no = userActivity.UpdateActivity(sActivityID, user.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }
            }

            // Success is set before the properties. Unlike the common path, the real datastore ID
            // is returned.
            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);

            request.Response.SetProperty(ResponseVars.P_ACTIVITY_ID, sActivityID);
            request.Response.SetProperty(ResponseVars.P_SERVER_INSTANCE_ID, ConfigUtil.GetServerInstanceID());
            request.Response.SetProperty(ResponseVars.P_USER_ID, user.UserID);
            request.Response.SetProperty(ResponseVars.P_DATASTORE_ID, datastoreID);

            MessageRepository messageRepo = new MessageRepository(request.DatastoreDB);
            int totalCount;
            // CountUnreadMessages returns the unread count and supplies the total through the out
            // parameter. Both are sent under the ASSIGNED_GROUP property names.
            int unreadCount = messageRepo.CountUnreadMessages(user.UserID, out totalCount);

            request.Response.SetProperty(ResponseVars.P_ASSIGNED_GROUP_COUNT, unreadCount.ToString());
            request.Response.SetProperty(ResponseVars.P_TOTAL_ASSIGNED_GROUP, totalCount.ToString());

            DSRole role = new DSRole(request.DatastoreDB);
            // The user's role decides the admin flag, the sections and the module properties
            // below.
            role = role.LoadRecord(user.RoleID);

            // Three outcomes: an admin role sends YES; a non-admin role with a BA group sends NO
            // plus that group's Sections; a non-admin role without a group sends
            // CommonConstant.NULL and no sections.
            if (role.IsAdmin)
            {
                request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.YES);
            }
            else
            {
                if (!TextOption.IsEmpty(role.BAGroupID))
                {
                    DSBAGroup baGroup = new DSBAGroup(request.DatastoreDB);
                    baGroup = baGroup.LoadRecord(role.BAGroupID);
                    request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.NO);
                    request.Response.SetProperty(ResponseVars.P_P_SECTIONS, baGroup.Sections);
                }
                else
                {
                    request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.NULL);
                }
            }

            request.Response.SetProperty(ResponseVars.P_P_MODULE_PUB, role.ModulePub);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_VAL, role.ModuleVal);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_VIEW, role.ModuleView);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_TOOLS, role.ModuleTools);

            // Builds the user's own module list by appending each enabled module type followed by
            // MODULE_SEPARATOR. Trim('|') then strips pipe characters from both ends. A user with
            // no module flags ends with an empty string.
            string moduleOverride = string.Empty;
            if (user.IsModulePub)
                moduleOverride += MODULE_TYPE.PUBLISHING + MODULE_SEPARATOR;

            if (user.IsModuleView)
                moduleOverride += MODULE_TYPE.VIEWING + MODULE_SEPARATOR;

            if (user.IsModuleVal)
                moduleOverride += MODULE_TYPE.VALIDATION + MODULE_SEPARATOR;

            moduleOverride = moduleOverride.Trim('|');

            request.Response.SetProperty(ResponseVars.P_P_MODULE_OVERRIDE, moduleOverride);

            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_HOURS, secSetting.GetSessionHour().ToString());
            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_MINS, secSetting.GetSessionMin().ToString());

            if (store.IsLDAPAuth)
                request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.YES);
            else
                request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.NO);

            // Expiry checks run only for non-LDAP stores with the password policy enabled and a
            // prompt window above zero days.
            if (!store.IsLDAPAuth && secSetting.IsPasswordPolicy() && secSetting.GetPasswordPromptExpiryDays() > 0)
            {
                // An account already flagged expired is told to change its password without any
                // date calculation.
                if (user.IsExpired)
                {
                    request.Response.SetProperty(ResponseVars.P_P_PW_STATUS, ResponseVars.P_P_VALUE_PW_STATUS_CHANGE);
                    string change = MSG_PASSWORD_EXPIRED;

                    request.Response.SetProperty(ResponseVars.P_P_PW_STATUS_MSG, change);
                }
                else
                {
                    int pwdExpiryDays        = secSetting.GetPasswordPeriodDays();
                    int promptExpiryDays     = secSetting.GetPasswordPromptExpiryDays();
                    DateTime currentDateTime = DateTime.Now.Date;
                    // PasswordDate is never null here, because it was set above when missing.
                    // Example: a password set 80 days ago with a 90-day period expires 10 days
                    // from today.
                    DateTime pwdExpiryDate   = ((DateTime)user.PasswordDate).Date.AddDays(pwdExpiryDays);

                    // Only a date strictly before today counts as expired. A password expiring
                    // today falls through to the prompt branch with diffDays 0.
                    if (pwdExpiryDate < currentDateTime) // Expired
                    {
                        request.Response.SetProperty(ResponseVars.P_P_PW_STATUS, ResponseVars.P_P_VALUE_PW_STATUS_CHANGE);
                        string change = MSG_PASSWORD_EXPIRED;
                        request.Response.SetProperty(ResponseVars.P_P_PW_STATUS_MSG, change);

                        // Marking the account expired sends later sign-ins through the IsExpired
                        // branch above.
                        user.UpdateAsExpired(user.UserID);
                    }
                    else
                    {
                        TimeSpan diff = pwdExpiryDate - currentDateTime;
                        // Both dates are at midnight, so TotalDays is a whole number. With 10 days
                        // left, a 14-day prompt window shows the prompt, while a 7-day window sets
                        // no password status at all.
                        int diffDays = (int)diff.TotalDays;
                        if (diffDays <= promptExpiryDays)
                        {
                            string prompt = MSG_PASSWORD_EXPIRES_IN + diffDays.ToString() + MSG_DAYS_CHANGE_PASSWORD_NOW;
                            // Day counts 0 and 1 replace the generic "expires in N days" text with
                            // their own messages.
                            if (diffDays == 0)
                                prompt = MSG_PASSWORD_EXPIRES_TODAY;
                            else if (diffDays == 1)
                                prompt = MSG_PASSWORD_EXPIRES_TOMORROW;

                            request.Response.SetProperty(ResponseVars.P_P_PW_STATUS, ResponseVars.P_P_VALUE_PW_STATUS_PROMPT);
                            // A prompt sets both the PROMPT status and the PW_CHANGE property,
                            // unlike the expired case, which sets only the status.
                            request.Response.SetProperty(ResponseVars.P_P_PW_CHANGE, ResponseVars.P_P_VALUE_PW_STATUS_CHANGE);
                            request.Response.SetProperty(ResponseVars.P_P_PW_STATUS_MSG, prompt);
                        }
                    }
                }
            }

            UserInfoReader infoReader = new UserInfoReader(request.DatastoreDB, user.UserID);
            // Returns the last page this user visited, read from the datastore.
            string lastAccessPageURL = infoReader.GetLastAccessPageURL();
            request.Response.SetProperty(ResponseVars.P_LAST_ACCESSED_PAGE, lastAccessPageURL);

            // CommonDBEventLog writes a sign-in event to the datastore database. It swallows its
            // own failures, so the sign-in result already in the response stands either way.
            this.CommonDBEventLog(request, username, user.UserID, sActivityID);
        }

        /// <summary>
        /// Re-authenticates an existing session. OverrideSession, set by the common sign-in,
        /// selects the common branch. The IP address is then added to the response, as in
        /// UserSignIn.
        /// </summary>
        private void UserReSignIn(RequestReader request)
        {
            bool doOverride = request.session.OverrideSession;
            if (doOverride)
                this.UserReSignInCommon(request);
            else
                this.UserReSignInDatastore(request);

            // As in UserSignIn, a failure while adding the IP address is swallowed and the status
            // already set is kept.
            try
            {
                request.Response.SetProperty(ResponseVars.P_USER_IP_ADDRESS, request.session.IPAddress);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Re-checks the password of the user in the current session against the common database.
        /// It then keeps or replaces the session row. The user is found by session.UserID, not by a
        /// username in the request.
        /// </summary>
        private void UserReSignInCommon(RequestReader request)
        {
            string pass = request.GetAttributeValue(RequestVars.U_USER_AUTH_PASSWORD);

            TextCryptoHelper crypto = new TextCryptoHelper();

            string plainPassword = crypto.DecryptText(pass);

            string encPassword = crypto.ComputeChecksum(plainPassword);

            string deviceID = request.GetAttributeValue(RequestVars.U_USER_AUTH_MACHINE_ID);

            SysUser user = new SysUser(request.CommonDB);
            user = user.Load(request.session.UserID);
            if (user == null)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                return;
            }
            if (!TextOption.TextEqualsWithCase(encPassword, user.Password))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_ACCESS_DENIED, ErrorString.MSG_SIGN_IN_ACCESS_DENIED, string.Empty);
                return;
            }

            SysUserActivity userActivity = new SysUserActivity(request.CommonDB);
            List<SysUserActivity> activities = userActivity.LoadActiveSessions(user.UserID);

            SysUserActivity currentActivity = null;
            SysUserActivity activity = null;
            // The first loop finds this session's own row, the one whose ActivityID equals the
            // session ID.
            for (int i = 0; i < activities.Count; i++)
            {
                SysUserActivity act = activities[i];
                if (TextOption.TextEquals(act.ActivityID, request.session.SessionID))
                {
                    currentActivity = act;
                    break;
                }
            }

            CommonSessionSettings param = new CommonSessionSettings(request.CommonDB);
            int totalSessionHours = param.GetSessionTimeoutValue();
            // The second loop uses the same timeout rule as the common sign-in. Its result takes
            // priority, and the session's own row is used only when it finds nothing.
            for (int i = 0; i < activities.Count; i++)
            {
                SysUserActivity act = activities[i];
                if (act.IsDiffTimeSpanOutOfLimit(totalSessionHours))
                {
                    activity = act;
                    break;
                }
            }

            if (activity == null)
                activity = currentActivity;

            string sActivityID = null;
            // With neither row found, all active rows are closed and a new one is inserted in one
            // transaction.
            if (activity == null)
            {
                sActivityID = TextOption.Get34BitGUID();
                try
                {
                    request.CommonDB.StartTransaction();
                    userActivity.CloseAllActiveActivities(user.UserID, user.UserName);
                    userActivity.InsertRecord(sActivityID, user.UserID, request.session.IPAddress, deviceID, true, user.UserName);
                    request.CommonDB.CommitTransaction();
                }
                catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }
            }
            else
            {
                // The ID is taken before the device check. On a mismatch the method returns a
                // failure, and the ID is not sent.
                sActivityID = activity.ActivityID;
                if (!TextOption.TextEquals(activity.MachineID, deviceID) || !TextOption.TextEquals(activity.IPAddress, request.session.IPAddress))
                {
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_OTHER_SESSION_EXISTS, ErrorString.MSG_SIGN_IN_OTHER_SESSION_EXISTS, string.Empty);
                    return;
                }

                try
                {
                    request.CommonDB.StartTransaction();
                    int no = userActivity.UpdateActivity(sActivityID, user.UserName);
                    request.CommonDB.CommitTransaction();
                }
                catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }
            }

            // Unlike the first sign-in, the user ID and datastore ID are not sent again, only the
            // activity, server and session-length properties.
            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);

            request.Response.SetProperty(ResponseVars.P_ACTIVITY_ID, sActivityID);
            request.Response.SetProperty(ResponseVars.P_SERVER_INSTANCE_ID, ConfigUtil.GetServerInstanceID());

            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_HOURS, param.GetSessionHour().ToString());
            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_MINS, param.GetSessionMin().ToString());

            request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.NO);
        }

        /// <summary>
        /// Re-checks the password of the session's user in its datastore. It applies the same
        /// status, LDAP and lockout rules as the datastore sign-in, then keeps or replaces the
        /// session row and re-sends the role and module properties. It relies on
        /// request.DatastoreDB already being set for this request.
        /// </summary>
        private void UserReSignInDatastore(RequestReader request)
        {
            string pass = request.GetAttributeValue(RequestVars.U_USER_AUTH_PASSWORD);

            TextCryptoHelper crypto = new TextCryptoHelper();

            string plainPassword = crypto.DecryptText(pass);

            string encPassword = crypto.ComputeChecksum(plainPassword);

            string deviceID = request.GetAttributeValue(RequestVars.U_USER_AUTH_MACHINE_ID);

            SysDatastore sysDS = new SysDatastore(request.CommonDB);
            // The datastore record is read from the common database by the session's datastore ID,
            // for its LDAP settings.
            SysDatastore store = sysDS.Load(request.session.DatastoreID);

            DatastoreSessionSettings secSetting = new DatastoreSessionSettings(request.DatastoreDB);

            DSUser user = new DSUser(request.DatastoreDB);
            user = user.Load(request.session.UserID);

            DSSecurityLog secLog = new DSSecurityLog(request.DatastoreDB);

            // When the session's user no longer exists, the session user ID is logged in place of
            // a username. No wrong-username alert check runs on this path.
            if (user == null)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, request.session.UserID, SecEvent.USER_SIGN_IN, StringTable.zd(1595440305), request.session.UserID);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                return;
            }

            // From here on the username comes from the loaded record, not from the request.
            string username = user.UserName;

            if (!user.IsActive)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, StringTable.zd(1595440192), username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_NOT_ACTIVE, ErrorString.MSG_SIGN_IN_NOT_ACTIVE, string.Empty);
                return;
            }

            if (user.IsLocked)
            {
                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, StringTable.zd(1595440155), username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_LOCKED, ErrorString.MSG_SIGN_IN_LOCKED, string.Empty);
                return;
            }

            // Check Password
            bool isOkay = false;
            // Same password check as the sign-in: an LDAP bind for LDAP stores, otherwise a
            // case-sensitive checksum comparison.
            if (store.IsLDAPAuth)
            {
                LdapAuthenticator ldapOption = new LdapAuthenticator();
                isOkay = ldapOption.Authenticate(store.LdapServer, store.LdapPort, store.LdapContext, user.UserName, plainPassword);
            }
            else
            {
                isOkay = TextOption.TextEqualsWithCase(encPassword, user.Password);
            }
            if (!isOkay)
            {
                string error = ErrorString.MSG_SIGN_IN_INCORRECT_DS_CRENDENTIAL;

                // Same lockout counting as the sign-in. The attempt that pushes the counter above
                // the allowed number locks the account.
                if (secSetting.IsAllowLocking())
                {
                    int allowFailAttempts = secSetting.GetPasswordFailAttempts();
                    int newCounter = user.PwdFailCounter + 1;
                    if (newCounter > allowFailAttempts)
                    {
                        user.UpdateAsLocked(user.UserID);
                        secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, StringTable.zd(1595440169), username);
                        request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_LOCKED, ErrorString.MSG_SIGN_IN_LOCKED, string.Empty);
                        return;
                    }

                    user.UpdatePasswordFailedCounter(user.UserID, newCounter);

                    int remaining = allowFailAttempts - newCounter;
                    if (remaining > 0)
                        error += (" " + remaining.ToString() + MSG_ATTEMPTS_REMAINING);
                    else
                        error += (".");
                }

                secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, StringTable.zd(1595440616), username);
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_ACCESS_DENIED, error, string.Empty);
                return;
            }

            if (user.PwdFailCounter > 0)
                user.UpdatePasswordFailedCounter(user.UserID, 0);

            // Only the stored date is set. This method runs no expiry check afterwards, so the
            // in-memory value is left unchanged.
            if (user.PasswordDate == null)
                user.UpdatePasswordChangedDate(user.UserID);

            DSUserActivity userActivity = new DSUserActivity(request.DatastoreDB);
            List<DSUserActivity> activities = userActivity.LoadActiveSessions(user.UserID);

            DSUserActivity currentActivity = null;
            DSUserActivity activity = null;
            // Finds the row belonging to the current session ID, used only as a fallback below.
            for (int i = 0; i < activities.Count; i++)
            {
                DSUserActivity act = activities[i];
                if (TextOption.TextEquals(act.ActivityID, request.session.SessionID))
                {
                    currentActivity = act;
                    break;
                }
            }

            int totalSessionHours = secSetting.GetSessionTimeoutValue();
            // Timeout-based choice, as in the common re-sign-in. A row found here takes priority
            // over the session's own row.
            for (int i = 0; i < activities.Count; i++)
            {
                DSUserActivity act = activities[i];
                if (act.IsDiffTimeSpanOutOfLimit(totalSessionHours))
                {
                    activity = act;
                    break;
                }
            }

            if (activity == null)
                activity = currentActivity;

            string sActivityID = null;
            // With no row to reuse, all active rows are closed and a new one is inserted in one
            // datastore transaction.
            if (activity == null)
            {
                sActivityID = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int cNo = userActivity.CloseAllActiveActivities(user.UserID, user.UserName);
                    int iNo = userActivity.InsertRecord(sActivityID, user.UserID, request.session.IPAddress, deviceID, true, user.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }
            }
            else
            {
                // A row from another machine or IP blocks re-sign-in. Both endpoints are written
                // to the security log before the failure is returned.
                if (!TextOption.TextEquals(activity.MachineID, deviceID) || !TextOption.TextEquals(activity.IPAddress, request.session.IPAddress))
                {
                    string actDet = MSG_ACTIVE_SESSION + activity.IPAddress + " [" + activity.MachineID + CLOSE_BRACKET;
                    string reqDet = MSG_REQUESTED_FROM + request.session.IPAddress + " [" + deviceID + CLOSE_BRACKET;
                    string comment = StringTable.zd(1595440571) + actDet + ", " + reqDet;
                    secLog.InsertRecord(request.session.IPAddress, deviceID, string.Empty, username, SecEvent.USER_SIGN_IN_FAILED, comment, username);
                    request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_OTHER_SESSION_EXISTS, StringTable.zd(1595440502), string.Empty);
                    return;
                }

                sActivityID = activity.ActivityID;
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int no = userActivity.UpdateActivity(sActivityID, user.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }
            }

            // Success is followed by the same message, role, module, session-length and LDAP
            // properties as the datastore sign-in. No password-expiry status is sent.
            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);

            request.Response.SetProperty(ResponseVars.P_ACTIVITY_ID, sActivityID);
            request.Response.SetProperty(ResponseVars.P_SERVER_INSTANCE_ID, ConfigUtil.GetServerInstanceID());

            MessageRepository messageRepo = new MessageRepository(request.DatastoreDB);
            int totalCount;
            int unreadCount = messageRepo.CountUnreadMessages(user.UserID, out totalCount);

            request.Response.SetProperty(ResponseVars.P_ASSIGNED_GROUP_COUNT, unreadCount.ToString());
            request.Response.SetProperty(ResponseVars.P_TOTAL_ASSIGNED_GROUP, totalCount.ToString());

            DSRole role = new DSRole(request.DatastoreDB);
            role = role.LoadRecord(user.RoleID);

            if (role.IsAdmin)
            {
                request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.YES);
            }
            else
            {
                if (!TextOption.IsEmpty(role.BAGroupID))
                {
                    DSBAGroup baGroup = new DSBAGroup(request.DatastoreDB);
                    baGroup = baGroup.LoadRecord(role.BAGroupID);
                    request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.NO);
                    request.Response.SetProperty(ResponseVars.P_P_SECTIONS, baGroup.Sections);
                }
                else
                {
                    request.Response.SetProperty(ResponseVars.P_P_IS_ADMIN, CommonConstant.NULL);
                }
            }

            request.Response.SetProperty(ResponseVars.P_P_MODULE_PUB, role.ModulePub);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_VAL, role.ModuleVal);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_VIEW, role.ModuleView);
            request.Response.SetProperty(ResponseVars.P_P_MODULE_TOOLS, role.ModuleTools);

            string moduleOverride = string.Empty;
            if (user.IsModulePub)
                moduleOverride += MODULE_TYPE.PUBLISHING + MODULE_SEPARATOR;

            if (user.IsModuleView)
                moduleOverride += MODULE_TYPE.VIEWING + MODULE_SEPARATOR;

            if (user.IsModuleVal)
                moduleOverride += MODULE_TYPE.VALIDATION + MODULE_SEPARATOR;

            moduleOverride = moduleOverride.Trim('|');

            request.Response.SetProperty(ResponseVars.P_P_MODULE_OVERRIDE, moduleOverride);

            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_HOURS, secSetting.GetSessionHour().ToString());
            request.Response.SetProperty(ResponseVars.P_P_TOTAL_SESSION_MINS, secSetting.GetSessionMin().ToString());

            if (store.IsLDAPAuth)
                request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.YES);
            else
                request.Response.SetProperty(ResponseVars.P_USER_AUTH_LDAP, CommonConstant.NO);

            UserInfoReader infoReader = new UserInfoReader(request.DatastoreDB, user.UserID);
            string lastAccessPageURL = infoReader.GetLastAccessPageURL();
            request.Response.SetProperty(ResponseVars.P_LAST_ACCESSED_PAGE, lastAccessPageURL);

            // Records the re-sign-in as a best-effort event. A failure there does not change the
            // response.
            this.DatastoreDBReSignInEvent(request, user.UserName, user.UserID, sActivityID);
        }

        /// <summary>
        /// Alerts administrators about repeated wrong usernames from one IP and machine, but only
        /// when fail alerts are enabled. The count comes from the security log for the period given
        /// by GetPasswordFailTimeFrame. An alert is raised only when that count is above
        /// GetFailAlertAttempts.
        /// </summary>
        private void ValidateAttempts(RequestReader request, DatastoreSessionSettings secSetting, DSSecurityLog secLog, string ip, string machineID, string username)
        {
            if (secSetting.IsAllowFailAlert())
            {
                int allowedFailAttempts = secSetting.GetPasswordFailTimeFrame();
                int lockPeriodAttempts = secSetting.GetFailAlertAttempts();

                string securityLogDateSelected = string.Empty;
                int totalWrongUserNameAttempts = secLog.GetWrongUserNameAttemps(ip, machineID, allowedFailAttempts, out securityLogDateSelected);
                // With a threshold of 5, the sixth wrong-username attempt in the window sends a
                // message. Every later attempt also sends one while the count stays above 5.
                if (totalWrongUserNameAttempts > lockPeriodAttempts)
                {
                    string category = ServiceCategory.SYSTEM_SERVICE;
                    string subject = ServiceSubject.LOGIN_FAILED_ATTEMPTS_EXCEEDED;

                    // The message body starts with the subject, followed by the detail text, then
                    // the IP, the username as typed, the selected log date and a closing pointer
                    // line.
                    string content = subject;
                    content += Environment.NewLine + ServiceMessage.LOGIN_FAILED_ATTEMPTS_EXCEEDED_DET;
                    content += Environment.NewLine + "IP              : " + ip;
                    content += Environment.NewLine + "Login UserName       : " + username;
                    content += Environment.NewLine + "Date Selected   : " + securityLogDateSelected;
                    content += Environment.NewLine + Environment.NewLine + InfoString.CHECK_ALERT_MGMT;

                    DSMessage message = new DSMessage(request.DatastoreDB);
                    DSUser user = new DSUser(request.DatastoreDB);
                    // Every administrator returned by GetAdministratorList becomes a recipient of
                    // one system message.
                    List<DSUser> users = user.GetAdministratorList();

                    List<string> userIDs = new List<string>();
                    for (int i = 0; i < users.Count; i++)
                        userIDs.Add(users[i].UserID);

                    message.InsertRecord(MessageEvent.SYSTEM_MESSAGE, category, content, userIDs, username, InfoString.ADMIN, username, username);
                }
            }
        }

        /// <summary>
        /// Sign-out picks its path by comparing the username with U_LOGIN_COMMON, as sign-in does.
        /// It does not use the OverrideSession flag.
        /// </summary>
        private void UserSignOut(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
            if (TextOption.TextEquals(username, RequestVars.U_LOGIN_COMMON))
                this.UserSignOutCommon(request);
            else
                this.UserSignOutDatastore(request);
        }

        /// <summary>
        /// Closes the session user's activity in the common database within a transaction. On
        /// failure it rolls back and rethrows. No event row is written on this path.
        /// </summary>
        private void UserSignOutCommon(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
            string activityID = request.GetAttributeValue(RequestVars.U_SESSION_ID);

            SysUserActivity activity = new SysUserActivity(request.CommonDB);
            try
            {
                request.CommonDB.StartTransaction();
                // The row to close is chosen through session.UserID and the username from the
                // request.
                int val = activity.CloseActivity(request.session.UserID, username);
                request.CommonDB.CommitTransaction();
            }
            catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }

            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);
        }

        /// <summary>
        /// Closes the session user's activity in the datastore within a transaction. It then
        /// records a sign-out event after the success status is set.
        /// </summary>
        private void UserSignOutDatastore(RequestReader request)
        {
            string username = request.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
            string activityID = request.GetAttributeValue(RequestVars.U_SESSION_ID);

            DSUserActivity activity = new DSUserActivity(request.DatastoreDB);
            try
            {
                request.DatastoreDB.StartTransaction();
                int val = activity.CloseActivity(request.session.UserID, username);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }

            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);
            // The event write swallows its own errors, so sign-out stays successful even if
            // logging fails.
            this.DatastoreDBEventLog(request);
        }

        /// <summary>
        /// Password changes use OverrideSession to pick the common or datastore user table, as
        /// re-sign-in does.
        /// </summary>
        private void UserUpdatePassword(RequestReader request)
        {
            bool doOverride = request.session.OverrideSession;
            if (doOverride)
                this.UserUpdatePasswordCommon(request);
            else
                this.UserUpdatePasswordDatastore(request);
        }

        /// <summary>
        /// Changes the password of the session's common-database user. Both the current and the new
        /// password arrive encrypted and are turned into checksums first, so every comparison and
        /// the stored value use the same form.
        /// </summary>
        private void UserUpdatePasswordCommon(RequestReader request)
        {
            string sPassword = request.GetAttributeValue(RequestVars.U_USER_UPDATE_PASSWORD_SECRET);
            string nPassword = request.GetAttributeValue(RequestVars.U_USER_UPDATE_PASSWORD_NEW);

            TextCryptoHelper crypto = new TextCryptoHelper();

            sPassword = crypto.DecryptText(sPassword);
            sPassword = crypto.ComputeChecksum(sPassword);

            nPassword = crypto.DecryptText(nPassword);
            nPassword = crypto.ComputeChecksum(nPassword);

            // Password
            SysUser user = new SysUser(request.CommonDB);
            user = user.Load(request.session.UserID);

            if (user == null)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                return;
            }

            // A current password that does not match the stored one fails with the SAME_PASSWORD
            // error codes.
            if (!TextOption.TextEqualsWithCase(sPassword, user.Password))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_OUT_SAME_PASSWORD, ErrorString.MSG_SIGN_OUT_SAME_PASSWORD, string.Empty);
                return;
            }

            // A new password whose checksum equals the current one fails with NO_CHANGE_PASSWORD.
            // Nothing is written.
            if (TextOption.TextEqualsWithCase(nPassword, sPassword))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_OUT_NO_CHANGE_PASSWORD, ErrorString.MSG_SIGN_OUT_NO_CHANGE_PASSWORD, string.Empty);
                return;
            }

            try
            {
                request.CommonDB.StartTransaction();
                // The new checksum is stored inside a transaction. On failure it rolls back and
                // rethrows.
                int val = user.UpdatePassword(user.UserID, nPassword);
                request.CommonDB.CommitTransaction();
            }
            catch (Exception ex) { request.CommonDB.RollbackTransaction(); throw ex; }

            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);
        }

        /// <summary>
        /// Same checks and update as the common version, against the session's datastore user. A
        /// password event is then recorded after success.
        /// </summary>
        private void UserUpdatePasswordDatastore(RequestReader request)
        {
            string sPassword = request.GetAttributeValue(RequestVars.U_USER_UPDATE_PASSWORD_SECRET);
            string nPassword = request.GetAttributeValue(RequestVars.U_USER_UPDATE_PASSWORD_NEW);

            TextCryptoHelper crypto = new TextCryptoHelper();

            sPassword = crypto.DecryptText(sPassword);
            sPassword = crypto.ComputeChecksum(sPassword);

            nPassword = crypto.DecryptText(nPassword);
            nPassword = crypto.ComputeChecksum(nPassword);

            // Password
            DSUser user = new DSUser(request.DatastoreDB);
            user = user.Load(request.session.UserID);

            if (user == null)
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_IN_INCORRECT_CREDENTIALS, ErrorString.MSG_SIGN_IN_INCORRECT_CREDENTIALS, string.Empty);
                return;
            }

            if (!TextOption.TextEqualsWithCase(sPassword, user.Password))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_OUT_SAME_PASSWORD, ErrorString.MSG_SIGN_OUT_SAME_PASSWORD, string.Empty);
                return;
            }

            if (TextOption.TextEqualsWithCase(nPassword, sPassword))
            {
                request.Response.SetStatusAsFailure(ErrorString.ERR_SIGN_OUT_NO_CHANGE_PASSWORD, ErrorString.MSG_SIGN_OUT_NO_CHANGE_PASSWORD, string.Empty);
                return;
            }

            try
            {
                request.DatastoreDB.StartTransaction();
                int val = user.UpdatePassword(user.UserID, nPassword);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception ex) { request.DatastoreDB.RollbackTransaction(); throw ex; }
            request.Response.SetStatusAsSuccess(ErrorString.ERR_SIGN_IN_SUCCESSFUL, string.Empty, string.Empty);

            // Logs the change with EventAction.SIGN_PASSWORD. Errors inside the event write are
            // swallowed.
            this.DatastoreDBExpiredUpdatePasswordEvent(request);
        }

        /// <summary>
        /// Writes a successful SIGN_IN event for the given user and activity into the datastore
        /// database. An insert failure is rolled back and dropped. The outer catch also absorbs
        /// errors from building the helpers, so a failed event write never affects the caller.
        /// </summary>
        private void CommonDBEventLog(RequestReader request, string username, string userID, string activityID)
        {
            try
            {
                DSEvent eventLog = new DSEvent(request.DatastoreDB);
                DSEventDet eventDetLog = new DSEventDet(request.DatastoreDB);

                string eventLogKey = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    // The same DateTime.Now value is taken twice, once for each of the two time
                    // fields of the event row.
                    int no = eventLog.InsertRecord(eventLogKey, userID, username, request.session.IPAddress, activityID, DateTime.Now, DateTime.Now, EventType.SIGN_IN_OUT, EventAction.SIGN_IN, EventStatus.SUCCESS, username, EventVersion.ACTIVITY_VERSION, string.Empty, string.Empty, string.Empty, string.Empty, username);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception)
                {
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch { }
        }

        /// <summary>
        /// Same best-effort event write as CommonDBEventLog, for a re-sign-in. The action comes
        /// from the string table instead of EventAction.
        /// </summary>
        private void DatastoreDBReSignInEvent(RequestReader request, string username, string userID, string activityID)
        {
            try
            {
                DSEvent eventLog = new DSEvent(request.DatastoreDB);
                DSEventDet eventDetLog = new DSEventDet(request.DatastoreDB);

                string eventLogKey = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int no = eventLog.InsertRecord(eventLogKey, userID, username, request.session.IPAddress, activityID, DateTime.Now, DateTime.Now, EventType.SIGN_IN_OUT, StringTable.zd(1595439348), EventStatus.SUCCESS, username, EventVersion.ACTIVITY_VERSION, string.Empty, string.Empty, string.Empty, string.Empty, username);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception)
                {
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch { }
        }

        /// <summary>
        /// Records a successful SIGN_OUT event. All identity fields (user ID, name and session ID)
        /// come from the session, not from the request attributes.
        /// </summary>
        private void DatastoreDBEventLog(RequestReader request)
        {
            try
            {
                DSEvent eventLog = new DSEvent(request.DatastoreDB);
                DSEventDet eventDetLog = new DSEventDet(request.DatastoreDB);

                string eventLogKey = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int no = eventLog.InsertRecord(eventLogKey, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID, DateTime.Now, DateTime.Now, EventType.SIGN_IN_OUT, EventAction.SIGN_OUT, EventStatus.SUCCESS, request.session.UserName, EventVersion.ACTIVITY_VERSION, string.Empty, string.Empty, string.Empty, string.Empty, request.session.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception)
                {
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch { }
        }

        /// <summary>
        /// Records a successful SIGN_PASSWORD event using session identity, marked as completed
        /// through EventCompleteThru.SIGN_PW. Failures are rolled back and swallowed.
        /// </summary>
        private void DatastoreDBExpiredUpdatePasswordEvent(RequestReader request)
        {
            try
            {
                DSEvent eventLog = new DSEvent(request.DatastoreDB);
                DSEventDet eventDetLog = new DSEventDet(request.DatastoreDB);

                string eventLogKey = TextOption.Get34BitGUID();
                try
                {
                    request.DatastoreDB.StartTransaction();
                    int no = eventLog.InsertRecord(eventLogKey, request.session.UserID, request.session.UserName, request.session.IPAddress, request.session.SessionID, DateTime.Now, DateTime.Now, EventType.SIGN_IN_OUT, EventAction.SIGN_PASSWORD, EventStatus.SUCCESS, request.session.UserName, EventVersion.ACTIVITY_VERSION, EventCompleteThru.SIGN_PW, string.Empty, string.Empty, string.Empty, request.session.UserName);
                    request.DatastoreDB.CommitTransaction();
                }
                catch (Exception)
                {
                    request.DatastoreDB.RollbackTransaction();
                }
            }
            catch { }
        }
    }
}
