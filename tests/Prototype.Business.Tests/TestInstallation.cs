using System;
using System.IO;
using System.Xml;
using Prototype.Business.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Module.Mgmt.Common;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    // The setup the tests share: a temp installation holding the databases the build makes, and
    // requests run as ServiceRequestHandler's desktop path runs them, under a signed-in session.
    internal static class TestInstallation
    {
        // The data store folder of the last installation.
        public static string Store;

        public static IDatabase Open(string file)
        {
            IDatabase db = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, DatabaseFactory.GetMSAccessConnectionURL(file));
            db.OpenConnection();
            return db;
        }

        // The password of each data store user Install makes.
        public const string Password = "pass1";

        // The installation as the client's start sets it up, a data store made as ProcessConfigCtr
        // makes one and registered in db.mdb as DS1, in it the role R1 and its user U1, and that
        // user signed in as LoginWindow signs in. Returns the data store's database, open.
        public static IDatabase Install(string userName = "admin")
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Store = Path.Combine(root, "Store");
            Directory.CreateDirectory(Path.Combine(root, "Data"));
            foreach (string file in new string[] { "db.mdb", "CommonData", "CommonDoc" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", file), Path.Combine(root, "Data", file));
            ConfigUtil.SetInstallationExecutablePath(Path.Combine(root, "Prototype.exe"), false);
            BasicConfig.CopyNecessaryFilesToDatatstore(Store);

            IDatabase common = Open(ConfigUtil.GetDBCommonDatabase());
            new SysDatastore(common).InsertRecord("DS1", "Store", Store, string.Empty, string.Empty, "admin", null, null, null, null);
            common.CloseConnection();
            IDatabase db = OpenStore();
            new DSRole(db).InsertRecord("R1", "Reviewer", "", true, "Y", "Y", "Y", "Y", "SysAdmins");
            new DSUser(db).InsertRecord("U1", userName, Checksum(Password), "Ada", "Min", "a@x.org", "1", "IT", "Ms", "", true, "R1", true, true, true, "admin");
            ResponseReader signedIn = SignIn(userName, Password);
            Assert.True(signedIn.IsSuccess, signedIn.ErrorMessage);
            return db;
        }

        public static IDatabase OpenStore()
        {
            return Open(ConfigUtil.GetDatastoreData(Store));
        }

        // The client's password encryption (DateFormatter.Encrypt): the AES and key words the server
        // decrypts with.
        public static string Encrypt(string plain)
        {
            DataOptions options = new DataOptions();
            options.SetRythamWords("AU&*!f42#&;WD2:)_f3dz?SC~^#D7");
            return options.GetAESEncryptedText(plain);
        }

        // The form in which the server compares a stored password.
        public static string Checksum(string plain)
        {
            return new ChecksumOptions().GetMD5OfStringTextUTF("wdxa:Df-d>Fd:" + Encrypt(plain));
        }

        // LoginWindow.ConfirmLogin's request, sent with no session, and on success the session
        // its AssignSessionInfo keeps.
        public static ResponseReader SignIn(string userName, string password)
        {
            ActiveSession.Instance.Session = new UserSessionInfo("", "", "", "", "", "", false, "");
            RequestGenerator request = new RequestGenerator(PrototypeModules.AUTHENTICATE, PrototypeAction.DO, "SessionDetails");
            request.AddItem(RequestVars.U_USER_AUTH_USERNAME, userName);
            request.AddItem(RequestVars.U_USER_AUTH_PASSWORD, Encrypt(password));
            request.AddItem(RequestVars.U_USER_AUTH_MACHINE_ID, "1.0");
            request.AddItem("USERLEVEL", "JUST_REMOVE_THIS");
            ResponseReader response = Send(request);
            if (response.IsSuccess)
            {
                string name = response.GetAttributeValue(RequestVars.U_USER_AUTH_USERNAME);
                ActiveSession.Instance.Session = new UserSessionInfo(response.GetAttributeValue(ResponseVars.P_DATASTORE_ID),
                    response.GetAttributeValue(ResponseVars.P_USER_ID), name, response.GetAttributeValue(RequestVars.U_USER_AUTH_MACHINE_ID),
                    response.GetAttributeValue(ResponseVars.P_ACTIVITY_ID), PrototypeConstants.APPID_OPENSOURCE,
                    TextOption.TextEquals(name, "SysAdmins"), response.GetAttributeValue(ResponseVars.P_SERVER_INSTANCE_ID));
                ActiveSession.Instance.Session.IPAddress = response.GetAttributeValue(ResponseVars.P_USER_IP_ADDRESS);
            }
            return response;
        }

        // As ServiceRequestHandler runs a request in the desktop edition: RequestProcessor whole,
        // its session check included, under the session ActiveSession holds.
        public static ResponseReader Send(RequestGenerator request)
        {
            return new ResponseReader(new RequestProcessor().ProcessRequest(new RequestReader(request.GetRequestXML())));
        }

        // The same, for a request the client builds under its own names: they arrive as the
        // server's module and action.
        public static ResponseReader Send(RequestGenerator request, PrototypeModules module, PrototypeAction action)
        {
            RequestReader reader = new RequestReader(request.GetRequestXML());
            Assert.Equal(module, reader.module);
            Assert.Equal(action, reader.action);
            return Send(request);
        }

        public static RequestGenerator Request(PrototypeModules module, PrototypeAction action, string eventName, params string[] items)
        {
            RequestGenerator request = new RequestGenerator(module, action, eventName);
            for (int i = 0; i < items.Length; i += 2)
            {
                request.AddItem(items[i], items[i + 1]);
            }
            return request;
        }

        public static XmlElement Root(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        // A local application folder with one sequence, 0000, as the viewer and validator open it,
        // and the user's application data, where XmlFileStore keeps its files, in a temp folder.
        public static string Application()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            string app = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "aspirin");
            string seq = Path.Combine(app, "0000");
            Directory.CreateDirectory(Path.Combine(seq, "m1", "eu"));
            Directory.CreateDirectory(Path.Combine(seq, "m2"));
            File.WriteAllText(Path.Combine(seq, "index.xml"),
                "<ectd xmlns:xlink=\"http://www.w3.org/1999/xlink\" ich-ectd-version=\"3.2\"><m1-administrative-information>" +
                "<leaf operation=\"new\" xlink:href=\"m1/eu/eu-regional.xml\"/></m1-administrative-information>" +
                "<m2-common-technical-document-summaries><leaf operation=\"new\" xlink:href=\"m2/summary.pdf\"><title>Summary</title></leaf>" +
                "</m2-common-technical-document-summaries></ectd>");
            File.WriteAllText(Path.Combine(seq, "m1", "eu", "eu-regional.xml"), "<eu-backbone/>");
            File.WriteAllText(Path.Combine(seq, "m2", "summary.pdf"), "%PDF-1.4");
            return app;
        }
    }
}
