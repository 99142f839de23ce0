using System;
using System.IO;
using System.Xml;
using Prototype.Business.Config;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Transport;
using Prototype.Data;
using Prototype.Data.SysAdmin;
using Xunit;

namespace Prototype.Business.Tests
{
    // The setup the tests share: a temp installation holding the databases the build makes, and
    // requests run as ServiceRequestHandler's desktop path runs them.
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

        // The installation as the client's start sets it up, a data store made as ProcessConfigCtr
        // makes one and registered in db.mdb as DS1, and the session SpecialConfigCtr.UserSignIn
        // leaves for its user U1: an open activity, its id as the session id. Returns the data
        // store's database, open.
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
            ActiveSession.Instance.Session = new UserSessionInfo("DS1", "U1", userName, "M1", "ACT1", string.Empty, false, string.Empty);
            return OpenStore();
        }

        public static IDatabase OpenStore()
        {
            return Open(ConfigUtil.GetDatastoreData(Store));
        }

        private static readonly string[] Modules = { "Admin", "Config", "General", "Publisher", "Validator", "Viewer" };
        private static readonly string[] Actions = { "Add", "Edit", "Read", "Process", "Delete", "Special" };

        // RequestProcessor.ProcessRequest past its Authenticate: the reader over the request XML,
        // the databases opened as OpenDBConnections opens them, the controller its
        // Execute*ModuleCommands picks for module and action, a failure answered as in the desktop
        // edition. (Authenticate is left out: the session record it reads, DSUserActivity.Load,
        // is SQL that Access rejects, kept as given.)
        public static ResponseReader Send(RequestGenerator request)
        {
            RequestReader reader = new RequestReader(request.GetRequestXML());
            reader.CommonDB = Open(ConfigUtil.GetDBCommonDatabase());
            reader.DatastoreDB = BasicConfig.GetDatastoreDB(reader);
            if (reader.DatastoreDB != null)
                reader.LockDocsDB = BasicConfig.GetLockDocsDB(reader, reader.DatastoreLocation);
            string name = "Prototype.Business.Controller." + Actions[(int)reader.action] + Modules[(int)reader.module] + "Ctr";
            try
            {
                IRequestProcessor controller = (IRequestProcessor)Activator.CreateInstance(typeof(RequestProcessor).Assembly.GetType(name));
                controller.ProcessRequest(reader);
            }
            catch (Exception ex)
            {
                reader.Response.SetStatusAsFailure("999", ex.Message, ex.ToString());
            }
            finally
            {
                reader.CloseDBConnections();
            }
            return new ResponseReader(reader.Response.GetResponseXML());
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
