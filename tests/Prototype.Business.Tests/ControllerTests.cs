using System;
using System.IO;
using Prototype.Business.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Events;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    // Requests are built as the client builds them and read as RequestProcessor reads them, with
    // the databases opened as its OpenDBConnections opens them: db.mdb in the installation's Data
    // folder, and the data store that db.mdb registers for the session.
    public class ControllerTests
    {
        private static IDatabase Open(string file)
        {
            IDatabase db = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, DatabaseFactory.GetMSAccessConnectionURL(file));
            db.OpenConnection();
            return db;
        }

        // An installation Data folder with one data store registered; the client's session is a
        // user of that data store.
        private static void SignIn()
        {
            string built = Path.Combine(AppContext.BaseDirectory, "Data");
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string store = Path.Combine(root, "Store");
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            Directory.CreateDirectory(Path.Combine(store, "Data"));
            File.Copy(Path.Combine(built, "db.mdb"), Path.Combine(root, "Data", "db.mdb"));
            File.Copy(Path.Combine(built, "CommonData"), Path.Combine(store, "Data", "CommonData"));
            File.Copy(Path.Combine(built, "CommonDoc"), Path.Combine(store, "Data", "CommonDoc"));
            ConfigUtil.DataFolder = Path.Combine(root, "Data");

            IDatabase common = Open(ConfigUtil.GetDBCommonDatabase());
            new SysDatastore(common).InsertRecord("DS1", "Store", store, string.Empty, string.Empty, "admin", null, null, null, null);
            common.CloseConnection();
            ActiveSession.Instance.Session = new UserSessionInfo("DS1", "U1", "admin", "M1", "ACT1", string.Empty, false, string.Empty);
        }

        private static RequestReader Read(RequestGenerator request)
        {
            RequestReader reader = new RequestReader(request.GetRequestXML());
            reader.CommonDB = Open(ConfigUtil.GetDBCommonDatabase());
            reader.DatastoreDB = BasicConfig.GetDatastoreDB(reader);
            return reader;
        }

        private static ResponseReader Run(IRequestProcessor controller, RequestReader reader)
        {
            controller.ProcessRequest(reader);
            ResponseReader response = new ResponseReader(reader.Response.GetResponseXML());
            reader.CloseDBConnections();
            return response;
        }

        [Fact]
        public void FirewallSettingsAreSavedAndReadBack()
        {
            SignIn();
            RequestGenerator save = new RequestGenerator(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_001");
            save.AddItem("P_Firewall_Setting_000", "False");
            save.AddItem("P_Firewall_Setting_001", "1");
            save.AddItem("P_Firewall_Setting_002", "1");
            save.AddItem("P_Firewall_Setting_IPIn0", "10.0.0.1");
            save.AddItem("P_Firewall_Setting_IPOut0", "10.0.0.9");
            RequestReader saveReader = Read(save);
            Assert.Equal(PrototypeModules.Admin, saveReader.module);
            Assert.Equal(PrototypeAction.Read, saveReader.action);

            ResponseReader saved = Run(new ReadAdminCtr(), saveReader);
            ResponseReader read = Run(new ReadAdminCtr(), Read(new RequestGenerator(PrototypeModules.Adm_Client, PrototypeAction.Adm_Client_Firewall_Setting, "CMD_Firewall_Setting_000")));

            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            XMLPropertyReader settings = new XMLPropertyReader(read.Response);
            Assert.Equal("False", settings.GetProperty("P_Firewall_Setting_000"));
            Assert.Equal("1", settings.GetProperty("P_Firewall_Setting_001"));
            Assert.Equal("10.0.0.1", settings.GetProperty("P_Firewall_Setting_IPIn0"));
            Assert.Equal("10.0.0.9", settings.GetProperty("P_Firewall_Setting_IPOut0"));
        }

        [Fact]
        public void InactivatingAUserKeepsTheRestOfTheRecord()
        {
            SignIn();
            RequestGenerator request = new RequestGenerator(PrototypeModules.Admin, PrototypeAction._Update, TextPhrasesIndex.ADMIN_EVENT_INACTIVATE_USER);
            request.AddItem(ReqAttrIndex.GENERIC_GID, "U2");
            RequestReader reader = Read(request);
            new DSUser(reader.DatastoreDB).InsertRecord("U2", "jdoe", "pw", "Jane", "Doe", "j@x.org", "1", "QA", "Dr", "", true, "R1", true, false, true, "admin");

            ResponseReader response = Run(new EditAdminCtr(), reader);

            RequestReader check = Read(request);
            DSUser user = new DSUser(check.DatastoreDB).Load("U2");
            check.CloseDBConnections();
            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal(1, response.RecordsAffected);
            Assert.False(user.IsActive);
            Assert.Equal("Doe", user.LastName);
            Assert.True(user.IsModulePub && user.IsModuleView && !user.IsModuleVal);
        }

        [Fact]
        public void DeletingAProductThatDoesNotExistFails()
        {
            SignIn();
            RequestGenerator request = new RequestGenerator(PrototypeModules.Administrant, PrototypeAction.DelExistingProduct, "Delete Exs Package ");
            request.AddItem("ID", "P404");

            ResponseReader response = Run(new DeleteAdminCtr(), Read(request));

            Assert.False(response.IsSuccess);
            Assert.Equal(ResponseEventIndex.RES_RECORD_NOT_FOUND, response.ErrorCode);
        }
    }
}
