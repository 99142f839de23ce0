using System;
using System.Xml;
using Prototype.Business.Config;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Events;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Validate;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

namespace Prototype.Business.Tests
{
    // The administration windows' requests, built as each window builds them and run as
    // ServiceRequestHandler's desktop path runs them: RequestProcessor over a RequestReader.
    public class AdminJobTests
    {
        // A data store registered in db.mdb, and its user "admin" signed in.
        private static IDatabase SignIn()
        {
            return Install();
        }

        [Fact]
        public void UsersAreAddedAndInactivated()
        {
            SignIn();
            // DlgAddEditUser, a new user in no group.
            ResponseReader added = Send(Request(PrototypeModules.Administration, PrototypeAction.ManageUser, "Registro de Usuarios",
                "EvX1Hq2W8XOWwWKY", "", "AbdH1W6Fk6AhRqW5", "ARZAEwEYD9Uf3_y8", "EvX1Hq2W8XOWwWKz", "jdoe", "EvX1Hq2W8XOWwWKh", "Jane",
                "EvX1Hq2W8XOWwWKK", "Doe", "EvX1Hq2W8XOWwWMf", "Dr", "EvX1Hq2W8XOWw6Ea", "", "EvX1Hq2W8XOWr6Qy", "1", "EvX1Hq2W8XOWr2Nj", "QA",
                "EvX1Hq2W8XOWr6QF", "j@x.org", "Co1EH93lc7IcyhzZ", "R1", "EvX1Hq2W8XOSwWsR", "True", "EvX1Hq2W8XOSwWuH", "True",
                "EvX1Hq2W8XOSwWtX", "False", "EvX1Hq2W8XOSwWtw", "True", "EvX1Hq2W8XOWwWK2", "0"));
            Assert.True(added.IsSuccess, added.ErrorMessage);
            Assert.Equal(1, added.RecordsAffected);
            string userID = added.GetAttributeValue("AbdH1W6Fk6AhRqW5");
            Assert.Equal("jdoe", added.GetAttributeValue("EvX1Hq2W8XOWwWKz"));

            // AdmUserManagement's inactivation.
            ResponseReader inactivated = Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Update, "gusi", "ID", userID));
            Assert.Equal(1, inactivated.RecordsAffected);
            IDatabase ds = OpenStore();
            DSUser user = new DSUser(ds).Load(userID);
            ds.CloseConnection();
            Assert.False(user.IsActive);
            Assert.Equal("Doe", user.LastName);
            Assert.True(user.IsModulePub && user.IsModuleView && !user.IsModuleVal);

            // DlgBulkUser: its defaults, then the list it creates.
            ResponseReader defaults = Send(Request(PrototypeModules.USER, PrototypeAction.GetBulkUserTemplateProperties, Keys.KW_LOAD_CONFIG.EVENT));
            Assert.True(defaults.IsSuccess, defaults.ErrorMessage);
            ResponseReader bulk = Send(Request(PrototypeModules.ACCOUNT, PrototypeAction.BulkCreateUserList, string.Empty, "recordCount", "1",
                "userName-0", "rroe", "firstName-0", "Rick", "lastName-0", "Roe", "title-0", "", "comments-0", "", "phone-0", "", "department-0", "",
                "email-0", "", "name-0", "R1", "active-0", "True", "isEmployee-0", "True", "isDesigner-0", "False", "isPreview-0", "True", "password-0", "pass1"));
            Assert.Equal(1, bulk.RecordsAffected);
            Assert.Equal("1", bulk.GetAttributeValue("RecordCount"));
            Assert.Equal("success", bulk.GetAttributeValue("status-0"));

        }

        [Fact]
        public void UsersAndGroupMembersAreListedAndAUserDeleted()
        {
            IDatabase ds = SignIn();
            new DSUser(ds).InsertRecord("U2", "jdoe", "pw", "Jane", "Doe", "", "", "", "", "", true, "R1", true, true, true, "admin");
            new DSApplication(ds).InsertRecord("A1", "App", "123", "eu", "R1", "app", "", "", "", true, "admin", "");
            new DSAppUsers(ds).InsertRecord("U2", "A1", "admin");
            // DlgAddEditUserGroup: a new group with jdoe in it, then its members as the edit reads them.
            ResponseReader group = Send(Request(PrototypeModules.SECURITY, PrototypeAction.ADD, "ModifyGroup",
                "grpId", "", "flag", "0", "grpName", "Team", "grpDesc", "QA team", "resource0", "U2", "resourceCount", "1"));
            Assert.Equal(1, group.RecordsAffected);
            string groupID = group.GetAttributeValue("grpId");
            ResponseReader members = Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Create, "gusgi", "gusg_GroupID", groupID));
            Assert.Equal("|u2|", members.Response);

            // AdmUserManagement's list: each user read as UserRecord, with the groups it is in.
            ResponseReader users = Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Create, "gusr"));
            XmlNode user = Root(users.GetAttributeValue("gusg_DataCR1")).SelectSingleNode("*[@UserName='jdoe']");
            Assert.Equal("|" + groupID.ToLower() + "|", XMLQuery.GetAttribute(user, "RoleListText"));

            // AdmManageApp's security tab: the application's users, those it holds marked.
            ResponseReader security = Send(Request(PrototypeModules.ADM, PrototypeAction.SELECT, "GETSECFORADMIN", "AppID", "A1"));
            Assert.True(security.IsSuccess, security.ErrorMessage);
            Assert.True(TextOption.GetBoolFromString(XMLQuery.GetAttribute(Root(security.Response).SelectSingleNode("*[@AdminUserId='U2']"), "IsBlocked")));

            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "gus", "ID", "U2")).RecordsAffected);
        }

        // AdmUserManagement's delete of a user with the publisher module only: its audit names it.
        [Fact]
        public void DeletedUserAuditNamesItsPermissions()
        {
            new DSUser(SignIn()).InsertRecord("U3", "rroe", "pw", "Rick", "Roe", "", "", "", "", "", true, "R1", true, false, false, "admin");
            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "gus", "ID", "U3")).RecordsAffected);
            Assert.Equal("Publisher", BuilderJobTests.AuditValue(TextPhrasesIndex.ATRAIL_EVM_DELETED, TextPhrasesIndex.ADM0_LOG_EVM_FLD_PERMISSIONS,
                DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_FROM_VALUE));
        }

        // AdmUserSession: the signed-in users' sessions listed, then one terminated as
        // GF_RemoveSession sends it; its user's next request is refused.
        [Fact]
        public void SessionsAreListedAndOneTerminated()
        {
            IDatabase ds = SignIn();
            UserSessionInfo admin = ActiveSession.Instance.Session;
            new DSUser(ds).InsertRecord("U2", "jdoe", Checksum(Password), "Jane", "Doe", "j@x.org", "1", "QA", "Dr", "", true, "R1", true, true, true, "admin");
            Assert.True(TestInstallation.SignIn("jdoe", Password).IsSuccess);
            UserSessionInfo jdoe = ActiveSession.Instance.Session;
            ActiveSession.Instance.Session = admin;

            ResponseReader sessions = Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Create, "gussm"));
            Assert.True(sessions.IsSuccess, sessions.ErrorMessage);
            Assert.Equal(2, Root(sessions.Response).ChildNodes.Count);
            XmlNode session = Root(sessions.Response).SelectSingleNode("*[@gssm_UserName='jdoe']");
            ResponseReader terminated = Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Create, "glssp",
                "gssm_SessionID", XMLQuery.GetAttribute(session, "gssm_SessionID"), "gssm_UserName", "jdoe",
                "gssm_ComputerName", XMLQuery.GetAttribute(session, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION)));
            Assert.True(terminated.IsSuccess, terminated.ErrorMessage);
            Assert.Equal("admin", XMLQuery.GetAttribute(Root(terminated.Response).ChildNodes[0], "gssm_UserName"));
            Assert.Equal(1, Root(terminated.Response).ChildNodes.Count);

            ActiveSession.Instance.Session = jdoe;
            Assert.Equal("200", Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Create, "gussm")).ErrorCode);
        }

        [Fact]
        public void RolesAndGroupsAreAddedAndDeleted()
        {
            SignIn();
            // DlgAddEditBAGroups names its request after the session.
            ResponseReader group = Send(Request(PrototypeModules.Admin, PrototypeAction.SetSupplyChainPartnersGroup, ActiveSession.Instance.Session.SessionID,
                "Operation", "", "Key", "Add", "GroupName", "EU", "Text", "Europe", "SupplyChainGroupId", "|S1|"));
            Assert.True(group.IsSuccess, group.ErrorMessage);
            string groupID = group.GetAttributeValue("Operation");
            Assert.False(string.IsNullOrEmpty(groupID));

            ResponseReader role = Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Role", "role_uid", "", "action", "add",
                "role_name", "Reviewer", "role_admin", "False", "role_code", groupID, "mod_pub", "<NULL>", "mod_tool", "<NULL>", "mod_val", "<NULL>", "mod_view", "<NULL>"));
            Assert.Equal(1, role.RecordsAffected);
            Assert.False(bool.Parse(role.GetAttributeValue("role_admin")));

            // Their edits: the role renamed, the group's description.
            Assert.Equal(1, Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Role", "role_uid", role.GetAttributeValue("role_uid"), "action", "edit",
                "role_name", "Auditor", "role_admin", "False", "role_code", groupID, "mod_pub", "<NULL>", "mod_tool", "<NULL>", "mod_val", "<NULL>", "mod_view", "<NULL>")).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules.Admin, PrototypeAction.SetSupplyChainPartnersGroup, ActiveSession.Instance.Session.SessionID,
                "Operation", groupID, "Key", "Update", "GroupName", "EU", "Text", "EEA", "SupplyChainGroupId", "|S1|")).RecordsAffected);

            ResponseReader userGroup = Send(Request(PrototypeModules.SECURITY, PrototypeAction.ADD, "ModifyGroup",
                "grpId", "", "flag", "0", "grpName", "Team", "grpDesc", "QA team", "resourceCount", "0"));
            Assert.Equal(1, userGroup.RecordsAffected);

            // AdmUserManagement's deletes: the role first, then the group it no longer holds.
            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "grls", "ID", role.GetAttributeValue("role_uid"))).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "gbagd", "ID", groupID)).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "gusgd", "ID", userGroup.GetAttributeValue("grpId"))).RecordsAffected);
        }

        [Fact]
        public void FirewallSavesShowInTheAuditTrailAndItsDetail()
        {
            SignIn();
            ResponseReader saved = Send(Request(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_001",
                "P_Firewall_Setting_000", "False", "P_Firewall_Setting_001", "1", "P_Firewall_Setting_002", "0", "P_Firewall_Setting_IPIn0", "10.0.0.1"));
            ResponseReader read = Send(Request(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_000"));
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            XMLPropertyReader settings = new XMLPropertyReader(read.Response);
            Assert.False(bool.Parse(settings.GetProperty("P_Firewall_Setting_000")));
            Assert.Equal("10.0.0.1", settings.GetProperty("P_Firewall_Setting_IPIn0"));

            // AuditTrail: today's events (the sign-in's and the save's), then the save's detail.
            string day = DateTime.Now.ToString("dd-MM-yyyy");
            ResponseReader trail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_AUDIT_TRAIL",
                "fromDate", day + " 00:00:00", "toDate", day + " 23:59:59", "userName", ""));
            Assert.True(trail.IsSuccess, trail.ErrorMessage);
            XmlNode entry = Root(trail.Response).SelectSingleNode("*[@" + DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION + "='EVENT_WG_UPDATE']");
            Assert.Equal("admin", XMLQuery.GetAttribute(entry, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_USER_NAME));
            ResponseReader detail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_PUNCH",
                "PUNCH", XMLQuery.GetAttribute(entry, DatastoreSessionSettings.RESP_ATTR_EVENT_ID)));
            Assert.Contains("10.0.0.1", detail.Response);

            // AdmSecurityLogs over the same days.
            ResponseReader log = Send(Request(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "admseclogget",
                "fromDate", day + " 00:00:00", "toDate", day + " 23:59:59", "userName", ""));
            Assert.True(log.IsSuccess, log.ErrorMessage);
        }

        [Fact]
        public void GeneralSettingsAreSavedAndRead()
        {
            SignIn();
            ResponseReader read = Send(Request(PrototypeModules.AdmGenSettings, PrototypeAction.ReadGenSysSettingsInXML, "ReadGenSysSettingsInXML10"));
            Assert.True(read.IsSuccess, read.ErrorMessage);
            Assert.False(new XMLPropertyReader(read.GetAttributeValue("FilePath")).ContainsKey("TimeZone"));

            // AdmGenSettings' apply, then its load.
            ResponseReader saved = Send(Request(PrototypeModules.AdmGenSettings, PrototypeAction.SaveGenSysSettingsInXML, "SaveGenSysSettingsInXML",
                "HasPC", "Yes", "HasOS", "No", "HasDriver", "No", "HasMemory", "No", "HasDisk", "No", "HasRAID", "No",
                "PCPollingTimeInMinute", "5", "OSDiskVolumeFullAlert", "90", "OSTemperatureAlert", "70", "RAIDPollingTimeInHour", "1",
                "IOTAvailabilityPollingTimeInHour", "3", "IOTAvailabilityFailureCount", "1", "LoggingTimeInHour", "24",
                "TimeZone", "UTC", "TimeZoneLog", "UTC", "UseSDF_InMS", "No", "DataFormat", "dd-MM-yyyy"));
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            read = Send(Request(PrototypeModules.AdmGenSettings, PrototypeAction.ReadGenSysSettingsInXML, "ReadGenSysSettingsInXML10"));
            XMLPropertyReader settings = new XMLPropertyReader(read.GetAttributeValue("FilePath"));
            Assert.Equal("UTC", settings.GetProperty("TimeZone"));
            Assert.Equal("5", settings.GetProperty("PCPollingTimeInMinute"));
        }

        [Fact]
        public void UserPreferenceIsSavedAndRead()
        {
            SignIn();
            // ManageUserPreference's apply, answered with the preferences as its load reads them.
            ResponseReader saved = Send(Request(PrototypeModules.Authentication, PrototypeAction.Write, "Edit Default", StringTable.GetString(-20651164), "Viewer"));
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            Send(Request(PrototypeModules.Authentication, PrototypeAction.Write, "Edit Default", StringTable.GetString(-20651164), "Builder"));
            ResponseReader read = Send(Request(PrototypeModules.Authentication, PrototypeAction.Fetch, "Get user Default Config"));
            Assert.Equal("Builder", new XMLPropertyReader(read.GetAttributeValue(StringTable.GetString(-20651219))).GetProperty(StringTable.GetString(-20651164)));
        }

        [Fact]
        public void RepositoriesAndStagingAreasAreAddedAndListed()
        {
            SignIn();
            ResponseReader repo = Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Repository",
                "RepoID", "", "AddEdit", "Add", "RepoName", "Main", "Path", "/data/main", "IsActive", "True"));
            Assert.Equal(1, repo.RecordsAffected);
            ResponseReader stage = Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Staging",
                "staging_uid", "", "action", "add", "staging_name", "Drop", "path", "/data/drop", "type", "local", "active", "True"));
            Assert.Equal(1, stage.RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Repository",
                "RepoID", repo.GetAttributeValue("RepoID"), "AddEdit", "Edit", "RepoName", "Main", "Path", "/data/main", "IsActive", "True")).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules.ADMINISTRATOR, PrototypeAction.POST, "Staging", "staging_uid", stage.GetAttributeValue("staging_uid"),
                "action", "edit", "staging_name", "Drop", "path", "/data/drop", "type", "local", "active", "True")).RecordsAffected);

            // AdmRepoManagement's list: repositories in Response, staging areas in Data1.
            ResponseReader list = Send(Request(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "admrepos"));
            Assert.True(list.IsSuccess, list.ErrorMessage);
            Assert.Equal("/data/main", XMLQuery.GetAttribute(Root(list.Response).ChildNodes[0], "path"));
            Assert.Equal("Drop", XMLQuery.GetAttribute(Root(list.Data1).ChildNodes[0], "StagingName"));

            Assert.Equal(1, Send(Request(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_DELETE, "admrepodelete", "ID", repo.GetAttributeValue("RepoID"))).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules.Admin, PrototypeAction.REST_ADMIN_REPO_DATA_DELETE, "admdepotdelete", "ID", stage.GetAttributeValue("staging_uid"))).RecordsAffected);
        }

        [Fact]
        public void ProductsAndApplicationsAreListedAndDeleted()
        {
            IDatabase ds = SignIn();
            new DSApplication(ds).InsertRecord("A1", "App", "123", "eu", "R1", "app", "", "", "", true, "admin", "");
            ResponseReader catalog = Send(Request(PrototypeModules.Administrant, PrototypeAction.GetAdmIndProd, "Refresh All From Main "));
            Assert.True(catalog.IsSuccess, catalog.ErrorMessage);
            Assert.Equal(0, Root(catalog.Response).ChildNodes.Count);
            ResponseReader apps = Send(Request(PrototypeModules.BOT_HUB, PrototypeAction.SELECT, "GETAPPS"));
            Assert.True(apps.IsSuccess, apps.ErrorMessage);
            Assert.Equal(1, Root(apps.Response).ChildNodes.Count);

            Assert.Equal(1, Send(Request(PrototypeModules.BOT_HUB, PrototypeAction.DELETE, "DELETEBHAPP", "ID", "A1")).RecordsAffected);
            ResponseReader product = Send(Request(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct, "Delete Exs Package ", "ID", "P404"));
            Assert.Equal(ResponseEventIndex.RES_RECORD_NOT_FOUND, product.ErrorCode);

            // AdmProdManagement's other deletes: an indication, a product family (its "Product").
            new DSIndication(ds).InsertRecord("I1", "Pain", "admin");
            new DSProductFamily(ds).InsertRecord("F1", "Analgesics", "admin");
            Assert.Equal(1, Send(Request(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct, "Delete Exs Indication ", "ID", "I1")).RecordsAffected);
            Assert.Equal(1, Send(Request(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct, "Delete Existing Product ", "ID", "F1")).RecordsAffected);
        }

        [Fact]
        public void SequencesAreListedLoadedAndSaved()
        {
            IDatabase ds = SignIn();
            string repo = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Store, "repo", "app", "0000")).Parent.Parent.FullName;
            new DSRepository(ds).InsertRecord("R1", "Main", repo, true, "admin");
            new DSApplication(ds).InsertRecord("A1", "App", "123", "eu", "R1", "app", "", "", "", true, "admin", "");

            // AdmManageSEQ: its setup lists, the application tree, one application's sequences.
            Assert.True(Send(Request(PrototypeModules.Administration, PrototypeAction.GET, "GETAPPS"), PrototypeModules.Admin, PrototypeAction.Read).IsSuccess);
            ResponseReader tree = Send(Request(PrototypeModules.Repository, PrototypeAction.GET, "LOAD_FULL_NAV"), PrototypeModules.General, PrototypeAction.Read);
            Assert.True(tree.IsSuccess, tree.ErrorMessage);
            ResponseReader loaded = Send(Request(PrototypeModules.Repository, PrototypeAction.GET, "SEQ_BY_SEQUENCE", "AppID", "A1"));
            Assert.True(loaded.IsSuccess, loaded.ErrorMessage);
            Assert.Contains("SEQUENCE=\"0000\"", loaded.Response);

            // Its entry edit: the new-sequence data of the application, the region sent under the
            // version's key and answered with the application's own.
            ResponseReader version = Send(Request(PrototypeModules.Repository, PrototypeAction.GET, "LOAD_OPEN_MNG", "AppID", "A1", "Region", "EU"));
            Assert.True(version.IsSuccess, version.ErrorMessage);
            Assert.Equal("eu", version.GetAttributeValue("Region"));
            Assert.Contains("SEQUENCE=\"0000\"", version.Response);

            // Its save: a new entry, answered with the reloaded list.
            ResponseReader saved = Send(Request(PrototypeModules.Repository, PrototypeAction.Save, "DeleteAllSequences", "appNo", "A1",
                "SAR_GENERIC_RESPONSE", "<Root><Data Att_Sequence_Number=\"0000\" Att_Status=\"PRN_SEQ_NEW\"/></Root>"), PrototypeModules.General, PrototypeAction.Update);
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            Assert.Contains("0000", saved.Response);
        }

        [Fact]
        public void AStagingAreaShowsItsFolder()
        {
            SignIn();
            string path = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Store, "drop", "0000")).Parent.FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(path, "cover.pdf"), "%PDF-1.4");

            // ChooseStaging: the folder of the staging area picked, as the folder XML CVManager writes.
            ResponseReader folder = Send(Request(PrototypeModules.Publisher, PrototypeAction.REST_ADMIN_REPO_DATA_GET, "GetFileFolder.do",
                "RepoId", "S1", "RepoName", path, "ID", path), PrototypeModules.Publisher, PrototypeAction.Read);
            Assert.True(folder.IsSuccess, folder.ErrorMessage);
            XmlElement root = Root(folder.Response);
            Assert.Equal("0000", XMLQuery.GetAttribute(root.SelectSingleNode(_ECTDRequest.NodeCVFolder), _ECTDRequest.AttribName));
            Assert.Equal("cover.pdf", XMLQuery.GetAttribute(root.SelectSingleNode(_ECTDRequest.NodeCVFile), _ECTDRequest.AttribName));
        }

        [Fact]
        public void AnApplicationWithUsersIsNotDeleted()
        {
            IDatabase ds = SignIn();
            new DSApplication(ds).InsertRecord("A1", "App", "123", "eu", "R1", "app", "", "", "", true, "admin", "");
            new DSAppUsers(ds).InsertRecord("U1", "A1", "admin");

            ResponseReader deleted = Send(Request(PrototypeModules.BOT_HUB, PrototypeAction.DELETE, "DELETEBHAPP", "ID", "A1"));

            Assert.Equal(ResponseEventIndex.RES_RELATED_RECORDS, deleted.ErrorCode);
            Assert.NotNull(new DSApplication(ds).LoadRecord("A1"));
        }

        [Fact]
        public void TheFirewallRefusesAnAddressItDoesNotAllow()
        {
            IDatabase ds = SignIn();
            Send(Request(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_001",
                "P_Firewall_Setting_000", "True", "P_Firewall_Setting_001", "0", "P_Firewall_Setting_002", "1", "P_Firewall_Setting_IPOut0", "10.0.0.9"));

            DSFirewall firewall = new DSFirewall(ds);
            firewall.ReadRecord();
            Assert.False(firewall.IsIPAddressCanBeAllowed("10.0.0.9"));
            Assert.True(firewall.IsIPAddressCanBeAllowed("10.0.0.8"));
        }

        [Fact]
        public void DatastoreAndMailSettingsAreSavedAndRead()
        {
            SignIn();
            ResponseReader read = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, "Base"));
            Assert.True(read.IsSuccess, read.ErrorMessage);
            XmlNode store = Root(read.Response).ChildNodes[0];
            Assert.Equal("DS1", XMLQuery.GetAttribute(store, "Id"));
            string path = XMLQuery.GetAttribute(store, "CorporateName");

            // SysAdminWindow saves the data store it shows: validated first, then saved.
            string[] items = { "Id", "DS1", "Number", "Renamed", "CorporateName", path, StringTable.Get(1595422885), "Main store", "AliasUpperCase", "No" };
            ResponseReader validated = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveOneCredentialData", items));
            Assert.True(validated.IsSuccess, validated.ErrorMessage);
            ResponseReader saved = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveOne", items));
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            ResponseReader mail = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveForOption", "Credentials", "false"));
            Assert.True(mail.IsSuccess, mail.ErrorMessage);

            read = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, "Base"));
            store = Root(read.Response).ChildNodes[0];
            Assert.Equal("Renamed", XMLQuery.GetAttribute(store, "Number"));
            Assert.Equal("Main store", XMLQuery.GetAttribute(store, "TaxIdentifier"));
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(read.Data1);
            Assert.Equal("false", TextOption.GetDictionaryText(XMLQuery.GetDictionary(settings.DocumentElement, "Number", "Value"), "Credentials"));

            // With no data store shown it saves a new one, in an empty folder.
            string folder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            items = new string[] { "Number", "Second", "CorporateName", folder, StringTable.Get(1595422885), "Other store", "AliasUpperCase", "No" };
            validated = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveNewCredentialData", items));
            Assert.True(validated.IsSuccess, validated.ErrorMessage);
            Assert.True(Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveNew", items)).IsSuccess);
            read = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, "Base"));
            Assert.Equal(2, Root(read.Response).ChildNodes.Count);
        }

        // SysAdminWindow saves the mail settings with mail on, the test message going to a mail
        // server on this machine; the password is kept encrypted and read back as typed.
        [Fact]
        public void MailSettingsKeepTheirPasswordEncrypted()
        {
            SignIn();
            System.Net.Sockets.TcpListener server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                using (System.Net.Sockets.TcpClient client = server.AcceptTcpClient())
                using (System.IO.StreamReader input = new System.IO.StreamReader(client.GetStream()))
                using (System.IO.StreamWriter output = new System.IO.StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    output.WriteLine("220 ready");
                    for (string line = input.ReadLine(); line != null && !line.StartsWith("QUIT"); line = input.ReadLine())
                    {
                        if (line.StartsWith("DATA"))
                        {
                            output.WriteLine("354 go on");
                            while (input.ReadLine() != ".") { }
                        }
                        output.WriteLine("250 ok");
                    }
                    output.WriteLine("221 bye");
                }
            });
            string port = ((System.Net.IPEndPoint)server.LocalEndpoint).Port.ToString();
            ResponseReader mail = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES_RECORD, "SaveForOption", "Credentials", "true",
                "FirstName", "127.0.0.1", "LastName", port, "UserName", "mail@example.org", "UserPassword", Encrypt("smtp secret"), "Admin", "false"));
            server.Stop();
            Assert.True(mail.IsSuccess, mail.ErrorMessage);

            IDatabase common = Open(ConfigUtil.GetDBCommonDatabase());
            SysSettings stored = new SysSettings(common).LoadAllSettings().Find(setting => setting.PropName == StringTable.Get(1595415702));
            common.CloseConnection();
            Assert.NotEqual("smtp secret", stored.PropValue);
            ResponseReader read = Send(Request(PrototypeModules.MODULE_SYS_ADMIN, PrototypeAction.ACTION_INFO_COMPANIES, "Base"));
            XmlDocument settings = new XmlDocument();
            settings.LoadXml(read.Data1);
            Assert.Equal("smtp secret", TextOption.GetDictionaryText(XMLQuery.GetDictionary(settings.DocumentElement, "Number", "Value"), StringTable.Get(1595415702)));
        }

        // AdmUserManagement deletes an active user; AuditTrail's detail of the deletion.
        [Fact]
        public void ADeletedActiveUserIsAuditedAsActive()
        {
            IDatabase ds = SignIn();
            new DSUser(ds).InsertRecord("U2", "jdoe", "pw", "Jane", "Doe", "", "", "", "", "", true, "R1", true, true, true, "admin");
            Assert.Equal(1, Send(Request(PrototypeModules._CommonDataServices, PrototypeAction._Delete, "gus", "ID", "U2")).RecordsAffected);
            string day = DateTime.Now.ToString("dd-MM-yyyy");
            ResponseReader trail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_AUDIT_TRAIL",
                "fromDate", day + " 00:00:00", "toDate", day + " 23:59:59", "userName", ""));
            XmlNode entry = Root(trail.Response).SelectSingleNode("*[@" + DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ENTITY_NAME + "='jdoe']");
            ResponseReader detail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_PUNCH",
                "PUNCH", XMLQuery.GetAttribute(entry, DatastoreSessionSettings.RESP_ATTR_EVENT_ID)));
            XmlNode active = Root(detail.Response).SelectSingleNode("*[@" + DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_DOMAIN + "='" + TextPhrasesIndex.ADM0_LOG_EVM_FLD_ACTIVE + "']");
            Assert.Equal("txtYes", XMLQuery.GetAttribute(active, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_FROM_VALUE));
        }
    }
}
