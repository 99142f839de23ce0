using System.IO;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

namespace Prototype.Business.Tests
{
    // Each builder job: the request built as its dialog builds it, run as ServiceRequestHandler's
    // desktop path runs it, and read as the dialog reads the answer.
    public class BuilderJobTests
    {
        private string repo;

        // A data store with one repository folder, and a session of one of its users.
        public BuilderJobTests()
        {
            IDatabase data = Install();
            repo = Path.Combine(Path.GetDirectoryName(Store), "Repo");
            Directory.CreateDirectory(repo);
            new DSRepository(data).InsertRecord("R1", "Repo", repo, true, "admin");
            data.CloseConnection();
        }

        // DlgCreateApplication.GenerateRequest with the repository, path, name and number picked.
        private ResponseReader CreateApplication(string region, string folder)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Administrator, PrototypeAction.Create, "btnADD");
            request.AddItem("txtAppName", region);
            request.AddItem("txtAppNumber", "Aspirin");
            request.AddItem("txtPGPath", "EMEA/H/C/0001");
            request.AddItem("slctIndication", "PF1");
            request.AddItem("slctRepo", "P1");
            request.AddItem("slctProdFamily", "I1");
            request.AddItem("slctProd", "R1");
            request.AddItem("cboxCreateFolder", folder);
            request.AddItem("slctActive", true.ToString());
            request.AddItem("publishkey", string.Empty);
            return Send(request, PrototypeModules.Admin, PrototypeAction.New);
        }

        [Fact]
        public void CreateApplicationStoresTheRecordAndMakesTheFolder()
        {
            ResponseReader response = CreateApplication("eu", "app1");

            Assert.True(response.IsSuccess, response.Response);
            Assert.Equal(1, response.RecordsAffected);
            Assert.True(Directory.Exists(Path.Combine(repo, "app1")));
            string id = response.GetAttributeValue("pk");
            IDatabase data = OpenStore();
            DSApplication app = new DSApplication(data).LoadRecord(id);
            data.CloseConnection();
            Assert.Equal("eu", app.Region);
            Assert.Equal("app1", app.RelPath);
            Assert.Equal("R1", app.RepoID);
        }

        // AuditTrail's detail of the create and of an edit (DlgEditApplication): the number is
        // recorded under "Application Number".
        [Fact]
        public void ApplicationAuditRecordsTheNumberUnderItsLabel()
        {
            IDatabase data = OpenStore();
            new DSProductFamily(data).InsertRecord("PF1", "Analgesics", "admin");
            new DSProduct(data).InsertRecord("P1", "Aspirin 100 mg", "admin");
            new DSIndication(data).InsertRecord("I1", "Pain", "admin");
            data.CloseConnection();
            string appID = CreateApplication("eu", "app8").GetAttributeValue("pk");
            RequestGenerator edit = new RequestGenerator(PrototypeModules.Administrator, PrototypeAction.Create, "btnUPDATE");
            foreach (string[] item in new string[][] { new[] { "pk", appID }, new[] { "txtAppNumber", "Aspirin" }, new[] { "txtPGPath", "EMEA/H/C/0008" },
                new[] { "slctIndication", "PF1" }, new[] { "slctRepo", "P1" }, new[] { "slctProdFamily", "I1" }, new[] { "cboxCreateFolder", "app8" },
                new[] { "slctActive", "True" }, new[] { "publishkey", "" } })
                edit.AddItem(item[0], item[1]);
            Assert.True(Send(edit, PrototypeModules.Admin, PrototypeAction.New).IsSuccess);

            Assert.Equal("EMEA/H/C/0001", AuditValue("Add Application", "Application Number"));
            Assert.Equal("EMEA/H/C/0008", AuditValue("Edit Application", "Application Number"));
        }

        // The new (or given) value of one detail row of today's event with the given action.
        internal static string AuditValue(string action, string label, string value = DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_TO_VALUE)
        {
            string day = System.DateTime.Now.ToString("dd-MM-yyyy");
            ResponseReader trail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_AUDIT_TRAIL",
                "fromDate", day + " 00:00:00", "toDate", day + " 23:59:59", "userName", ""));
            System.Xml.XmlNode entry = Root(trail.Response).SelectSingleNode("*[@" + DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION + "='" + action + "']");
            ResponseReader detail = Send(Request(PrototypeModules.SECURITY_SETTINGS, PrototypeAction.GET, "GET_PUNCH",
                "PUNCH", XMLQuery.GetAttribute(entry, DatastoreSessionSettings.RESP_ATTR_EVENT_ID)));
            System.Xml.XmlNode row = Root(detail.Response).SelectSingleNode("*[@" + DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_DOMAIN + "='" + label + "']");
            return row == null ? null : XMLQuery.GetAttribute(row, value);
        }
    
        // DlgNewSequenceStep3AU30.prepareRequest for sequence 0000 of an AU application whose
        // sequence folder already exists.
        [Fact]
        public void NewSequenceReachesAddNewSequenceAndRefusesAnExistingSequence()
        {
            string appID = CreateApplication("au", "app2").GetAttributeValue("pk");
            Directory.CreateDirectory(Path.Combine(repo, "app2", "0000"));
            RequestGenerator request = new RequestGenerator(PrototypeModules.TDV_APPSTOCK, PrototypeAction.TDV_EMAIL, "AddNewSequence");
            request.AddItem("appNo", appID);
            request.AddItem("AppSubType", "3.1");
            request.AddItem("Att_Sequence_Number", "0000");
            request.AddItem("sequence-number", "0000");

            ResponseReader response = Send(request, PrototypeModules.General, PrototypeAction.Update);

            Assert.False(response.IsSuccess);
            Assert.Equal(PRNSeqCaption.Err_Sequence_Records_Found, response.ErrorCode);
        }
    
        // DlgNewSequenceStep2.BtnExportSubmissionClick for a sequence that exists, and for one
        // that does not.
        [Fact]
        public void MetadataExtractionReadsTheChosenSequence()
        {
            string appID = CreateApplication("eu", "app3").GetAttributeValue("pk");
            Directory.CreateDirectory(Path.Combine(repo, "app3", "0000"));
            ResponseReader found = Send(Step2Request(appID, "0000"), PrototypeModules.General, PrototypeAction.Read);
            ResponseReader missing = Send(Step2Request(appID, "0001"), PrototypeModules.General, PrototypeAction.Read);

            Assert.True(found.IsSuccess, found.ErrorMessage);
            Assert.False(missing.IsSuccess);
        }

        private static RequestGenerator Step2Request(string appID, string sequence)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Sequences, PrototypeAction.ExportSeqReqData, "Create sequence control settings");
            request.AddItem("AppID", appID);
            request.AddItem("pass", "3.1");
            request.AddItem("submissionType", sequence);
            return request;
        }
    
        // DlgEditApplication.GenerateRequest: name, number, family, product and indication
        // changed; the edit keeps the region and repository.
        [Fact]
        public void EditApplicationChangesTheStoredValues()
        {
            string appID = CreateApplication("eu", "app4").GetAttributeValue("pk");
            RequestGenerator request = new RequestGenerator(PrototypeModules.Administrator, PrototypeAction.Create, "btnUPDATE");
            request.AddItem("pk", appID);
            request.AddItem("txtAppNumber", "Aspirin Forte");
            request.AddItem("txtPGPath", "EMEA/H/C/0002");
            request.AddItem("slctIndication", "PF2");
            request.AddItem("slctRepo", "P2");
            request.AddItem("slctProdFamily", "I2");
            request.AddItem("cboxCreateFolder", "app4");
            request.AddItem("slctActive", true.ToString());
            request.AddItem("publishkey", string.Empty);

            ResponseReader response = Send(request, PrototypeModules.Admin, PrototypeAction.New);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal(1, response.RecordsAffected);
            IDatabase data = OpenStore();
            DSApplication app = new DSApplication(data).LoadRecord(appID);
            data.CloseConnection();
            Assert.Equal("Aspirin Forte", app.AppName);
            Assert.Equal("EMEA/H/C/0002", app.AppNumber);
            Assert.Equal("eu", app.Region);
        }

        // DlgRegisterApplication.validationRequestGenerator for an existing folder of the repository.
        [Fact]
        public void RegisterApplicationStoresTheRecord()
        {
            Directory.CreateDirectory(Path.Combine(repo, "app9"));
            RequestGenerator request = new RequestGenerator(PrototypeModules.ManageApp, PrototypeAction.Validate, StringTable.GetString(-20686442));
            request.AddItem(StringTable.GetString(-20665316), "EU");
            request.AddItem(StringTable.GetString(-20665343), "Aspirin");
            request.AddItem(StringTable.GetString(-20665232), "EMEA/H/C/0009");
            request.AddItem(StringTable.GetString(-20668970), "PF1");
            request.AddItem(StringTable.GetString(-20668757), "P1");
            request.AddItem(StringTable.GetString(-20669140), "I1");
            request.AddItem(StringTable.GetString(-20672472), "R1");
            request.AddItem(StringTable.GetString(-20665242), "app9");
            request.AddItem(StringTable.GetString(-20672386), StringTable.GetString(-20651086));
            request.AddItem(StringTable.GetString(-20667074), string.Empty);

            ResponseReader response = Send(request, PrototypeModules.Admin, PrototypeAction.New);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal(1, response.RecordsAffected);
            IDatabase data = OpenStore();
            DSApplication app = new DSApplication(data).LoadRecord(response.GetAttributeValue(StringTable.GetString(-20675367)));
            data.CloseConnection();
            Assert.Equal("EU", app.Region);
            Assert.Equal("app9", app.RelPath);
            Assert.Equal("R1", app.RepoID);
            Assert.True(app.IsActive);
        }

        // DlgBulkRegister.BuildRegisterRequest for two found folders, read as ApplyRegisterResult
        // reads each row's status.
        [Fact]
        public void BulkRegisterStoresEveryRow()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.RepoKCA, PrototypeAction.BulkKCACreate, StringTable.Write(-20665284));
            for (int i = 0; i < 2; i++)
            {
                string tag = StringTable.Write(-20654539) + i;
                request.AddItem(StringTable.Write(-20665316) + tag, "EU");
                request.AddItem(StringTable.Write(-20665343) + tag, "Aspirin " + i);
                request.AddItem(StringTable.Write(-20665232) + tag, "EMEA/H/C/001" + i);
                request.AddItem(StringTable.Write(-20668970) + tag, "PF1");
                request.AddItem(StringTable.Write(-20668757) + tag, "P1");
                request.AddItem(StringTable.Write(-20669140) + tag, "I1");
                request.AddItem(StringTable.Write(-20672472) + tag, "R1");
                request.AddItem(StringTable.Write(-20665242) + tag, "bulk" + i);
                request.AddItem(StringTable.Write(-20672386) + tag, StringTable.Write(-20651086));
            }
            request.AddItem(StringTable.Write(-20665259), "2");

            ResponseReader response = Send(request, PrototypeModules.Admin, PrototypeAction.New);

            Assert.Equal(2, response.RecordsAffected);
            Assert.True(bool.Parse(response.GetAttributeValue("status" + StringTable.Write(-20654539) + "1")), response.GetAttributeValue("error" + StringTable.Write(-20654539) + "1"));
        }

        // DlgBulkRegister.BuildSearchRequest over the whole repository: the sequence folders found,
        // less the application already registered (its path sent, as the dialogs send it, from the
        // separator after the repository on).
        [Fact]
        public void FindApplicationsListsTheUnregisteredFolders()
        {
            CreateApplication("us", Path.DirectorySeparatorChar + "reg1");
            foreach (string folder in new string[] { "reg1", "found1" })
            {
                string sequence = Directory.CreateDirectory(Path.Combine(repo, folder, "0000")).FullName;
                File.WriteAllText(Path.Combine(sequence, "index.xml"), "<ectd/>");
                File.WriteAllText(Path.Combine(sequence, "product003"), string.Empty);
            }
            RequestGenerator request = new RequestGenerator(PrototypeModules.RepoPath, PrototypeAction.Search, StringTable.Write(-20664697));
            request.AddItem(StringTable.Write(-20672482), "Repo");
            request.AddItem(StringTable.Write(-20672472), "R1");
            request.AddItem(StringTable.Write(-20666111), string.Empty);

            ResponseReader response = Send(request, PrototypeModules.General, PrototypeAction.Read);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("R1", response.GetAttributeValue(StringTable.Write(-20672472)));
            System.Xml.XmlElement root = Root(response.Response);
            Assert.Equal(1, root.ChildNodes.Count);
            Assert.Equal("found1", ((System.Xml.XmlElement)root.FirstChild).GetAttribute("favName"));
        }

        // DlgSecurityPreview.privLoad_Click for a user of a data store without applications: the
        // navigation tree and the user's recent list. (An application in the tree stops LoadHome at
        // its Client flag, which no writer of the application list sets.)
        [Fact]
        public void SecurityPreviewAnswersTheUsersTree()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.Security, PrototypeAction.Report, StringTable.GetString(-20645378));
            request.AddItem(StringTable.GetString(-20685365), "U2");
            request.AddItem(StringTable.GetString(-20685273), "user2");

            ResponseReader response = Send(request, PrototypeModules.General, PrototypeAction.Read);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Empty(Root(response.Response).ChildNodes);
        }

        // DlgBrowseAppPath.GenerateRequest at the repository's top level: one entry per folder,
        // with its name and its number of sub-folders, as ParseBrowseConfig reads them.
        [Fact]
        public void BrowseListsTheRepositoryFolders()
        {
            Directory.CreateDirectory(Path.Combine(repo, "app5", "0000"));
            RequestGenerator request = new RequestGenerator(PrototypeModules.FileSystem, PrototypeAction.Browse, "browseapp");
            request.AddItem("repo", "Repo");
            request.AddItem("PATH", "R1");
            request.AddItem("PREFIX", string.Empty);

            ResponseReader response = Send(request, PrototypeModules.General, PrototypeAction.Read);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("Repo", response.GetAttributeValue("repo"));
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(response.Response);
            System.Xml.XmlElement entry = (System.Xml.XmlElement)doc.DocumentElement.FirstChild;
            Assert.Equal("app5", entry.GetAttribute("favName"));
            Assert.Equal("1", entry.GetAttribute("RECORDCOUNT"));
        }
    
        // UCtrBuilderWorkspace.SequenceDelete_Click on a leaf: CreateNodeRequest's keys (the
        // application, the sequence, the path from the leaf up to the root) and the leaf's ID.
        [Fact]
        public void DeleteLeafRemovesItFromTheBackbone()
        {
            string appID = CreateApplication("eu", "app6").GetAttributeValue("pk");
            string sequence = Sequence("app6");
            RequestGenerator request = new RequestGenerator(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20704896));
            NodeKeys(request, appID);
            request.AddItem(StringTable.aip(-20704775), "L1");

            // The answer's backbone view (InlcudeSequenceView) needs the installation's Config/EU files,
            // which the temp installation lacks; the backbone is read instead.
            Send(request, PrototypeModules.Publisher, PrototypeAction.New);

            string backbone = File.ReadAllText(Path.Combine(sequence, "index.xml"));
            Assert.DoesNotContain("L1", backbone);
            Assert.Contains("L2", backbone);
        }
    
        // UCtrBuilderWorkspace.SubmitNodeMove from DlgUpdateIndex: the first leaf placed after the
        // second.
        [Fact]
        public void UpdateIndexMovesTheLeafAfterTheTarget()
        {
            string appID = CreateApplication("eu", "app7").GetAttributeValue("pk");
            string sequence = Sequence("app7");
            RequestGenerator request = new RequestGenerator(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705164));
            NodeKeys(request, appID);
            request.AddItem(StringTable.aip(-20705177), true.ToString());
            request.AddItem(StringTable.aip(-20705200), "leaf");
            request.AddItem(StringTable.aip(-20705216), "<leaf ID=\"L2\" />");

            Send(request, PrototypeModules.Publisher, PrototypeAction.New);

            string backbone = File.ReadAllText(Path.Combine(sequence, "index.xml"));
            Assert.True(backbone.IndexOf("L2") < backbone.IndexOf("L1"));
        }

        // UCtrBuilderWorkspace.SubmitNodeCheckin on a leaf: a leaf copied elsewhere (AccessPolicy's
        // items) pasted as a link onto the first leaf.
        [Fact]
        public void PasteOnALeafTakesTheCopiedLeafsHref()
        {
            string appID = CreateApplication("eu", "app8").GetAttributeValue("pk");
            string sequence = Sequence("app8");
            RequestGenerator request = new RequestGenerator(PrototypeModules.Builder, PrototypeAction.New, "btnPASTELINK");
            NodeKeys(request, appID);
            CopiedItems(request, appID, "<leaf ID=\"X1\" xlink:href=\"../0001/m1/eu/cover.pdf\" xmlns:xlink=\"http://www.w3c.org/1999/xlink\" />");

            Send(request, PrototypeModules.Publisher, PrototypeAction.New);

            Assert.Contains("<leaf ID=\"L1\" x_href=\"../0001/m1/eu/cover.pdf\">", File.ReadAllText(Path.Combine(sequence, "index.xml")));
        }

        // UCtrBuilderWorkspace.SubmitNodeChange on a leaf ("Paste as change"): the copied leaf's
        // title and attributes put on the first leaf, which keeps its ID.
        [Fact]
        public void PasteAsChangeOnALeafTakesTheCopiedLeafsTitleAndAttributes()
        {
            string appID = CreateApplication("eu", "app10").GetAttributeValue("pk");
            string sequence = Sequence("app10");
            RequestGenerator request = new RequestGenerator(PrototypeModules.Builder, PrototypeAction.New, StringTable.aip(-20705150));
            NodeKeys(request, appID);
            CopiedItems(request, appID, "<leaf ID=\"X1\" x_title=\"Cover letter\" x_href=\"../0001/m1/eu/cover.pdf\" />");

            Send(request, PrototypeModules.Publisher, PrototypeAction.New);

            System.Xml.XmlElement leaf = (System.Xml.XmlElement)Root(File.ReadAllText(Path.Combine(sequence, "index.xml"))).SelectSingleNode("//leaf[@ID='L1']");
            Assert.Equal("Cover letter", leaf.InnerText);
            Assert.Equal("../0001/m1/eu/cover.pdf", leaf.GetAttribute("x_href"));
        }

        // AccessPolicy.AddSubmissionItems: the copied node's submission and the node itself.
        private void CopiedItems(RequestGenerator request, string appID, string node)
        {
            request.AddItem("AppID", appID);
            request.AddItem("SubmissionNum", "0001");
            request.AddItem("AppFolderName", "app");
            request.AddItem("FolderPath", Path.Combine(repo, "app"));
            request.AddItem("Property", node);
        }

        // DlgAddEditNavPF.GetRequest: a product family added, then renamed under the id returned.
        [Fact]
        public void ProductFamilyIsAddedAndRenamed()
        {
            ResponseReader added = Send(ProductFamilyRequest(string.Empty, StringTable.GetString(-20649621), "Analgesics"), PrototypeModules.Admin, PrototypeAction.Update);
            string id = added.GetAttributeValue(StringTable.GetString(-20675367));
            ResponseReader renamed = Send(ProductFamilyRequest(id, StringTable.GetString(-20675443), "Pain relief"), PrototypeModules.Admin, PrototypeAction.Update);

            Assert.Equal(1, added.RecordsAffected);
            Assert.Equal(1, renamed.RecordsAffected);
            Assert.Equal("Pain relief", renamed.GetAttributeValue(StringTable.GetString(-20668966)));
            IDatabase data = OpenStore();
            DSProductFamily family = new DSProductFamily(data).LoadRecord(id);
            data.CloseConnection();
            Assert.Equal("Pain relief", family.ProdFamilyName);
        }

        private static RequestGenerator ProductFamilyRequest(string id, string mode, string name)
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.SOM_Module, PrototypeAction.Edit, StringTable.GetString(-20668941));
            request.AddItem(StringTable.GetString(-20668970), id);
            request.AddItem(StringTable.GetString(-20675432), mode);
            request.AddItem(StringTable.GetString(-20668966), name);
            return request;
        }

        // DlgAddEditIndication.GetRequest: an indication added for one product.
        [Fact]
        public void IndicationIsAddedForItsProducts()
        {
            RequestGenerator request = new RequestGenerator(PrototypeModules.SOM_Module, PrototypeAction.Edit, StringTable.GetString(-20669238));
            request.AddItem(StringTable.GetString(-20669140), string.Empty);
            request.AddItem(StringTable.GetString(-20675432), StringTable.GetString(-20649621));
            request.AddItem(StringTable.GetString(-20669167), "Headache");
            request.AddItem(StringTable.GetString(-20669184) + "0", "P1");
            request.AddItem(StringTable.GetString(-20669065), "1");

            ResponseReader response = Send(request, PrototypeModules.Admin, PrototypeAction.Update);

            Assert.Equal(1, response.RecordsAffected);
            string id = response.GetAttributeValue(StringTable.GetString(-20675367));
            IDatabase data = OpenStore();
            DSIndication indication = new DSIndication(data).LoadRecord(id);
            int members = new DSProductMembers(data).LoadRecordByIndicationID(id).Count;
            data.CloseConnection();
            Assert.Equal("Headache", indication.IndicationName);
            Assert.Equal(1, members);
        }

        // DlgAddEditProduct.BuildRequest: a product added to one product family.
        [Fact]
        public void ProductIsAddedToItsFamilies()
        {
            string family = Send(ProductFamilyRequest(string.Empty, StringTable.GetString(-20649621), "Analgesics"), PrototypeModules.Admin, PrototypeAction.Update).GetAttributeValue(StringTable.GetString(-20675367));
            RequestGenerator request = new RequestGenerator(PrototypeModules.ADM, PrototypeAction.SAVE, "RegProduct");
            request.AddItem("ProdID", string.Empty);
            request.AddItem("AddEdit", "Add");
            request.AddItem("Name", "Aspirin 100 mg");
            request.AddItem("Vendor0", family);
            request.AddItem("VendorCount", "1");

            ResponseReader response = Send(request, PrototypeModules.General, PrototypeAction.Special);

            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal(1, response.RecordsAffected);
            string id = response.GetAttributeValue(StringTable.GetString(-20675367));
            IDatabase data = OpenStore();
            DSProduct product = new DSProduct(data).LoadRecord(id);
            int members = new DSProductFamilyMembers(data).LoadRecordByProductID(id).Count;
            data.CloseConnection();
            Assert.Equal("Aspirin 100 mg", product.ProdName);
            Assert.Equal(1, members);
        }

        // Sequence 0000 of an application folder, its backbone declaring its own DTD.
        private string Sequence(string folder)
        {
            string sequence = Path.Combine(repo, folder, "0000");
            Directory.CreateDirectory(sequence);
            File.WriteAllText(Path.Combine(sequence, "index.xml"), "<?xml version=\"1.0\"?><!DOCTYPE ectd [<!ELEMENT ectd (m1-section)>"
                + "<!ELEMENT m1-section (leaf*)><!ELEMENT leaf (title)><!ELEMENT title (#PCDATA)><!ATTLIST ectd ID CDATA #IMPLIED>"
                + "<!ATTLIST m1-section ID CDATA #IMPLIED><!ATTLIST leaf ID CDATA #IMPLIED x_href CDATA #IMPLIED>]>"
                + "<ectd ID=\"E1\"><m1-section ID=\"S1\"><leaf ID=\"L1\"><title>Cover</title></leaf><leaf ID=\"L2\"><title>Form</title></leaf></m1-section></ectd>");
            return sequence;
        }

        // CreateNodeRequest's keys for the first leaf: the application, the sequence, and the path
        // from the leaf up to the root as AddNodePath writes it.
        private static void NodeKeys(RequestGenerator request, string appID)
        {
            request.AddItem(StringTable.aip(-20645538), appID);
            request.AddItem(StringTable.aip(-20662676), "0000");
            request.AddItem(StringTable.aip(-20702010), "<dt:xml xmlns:dt=\"ABIXXML\"><leaf ID=\"L1\" /><m1-section ID=\"S1\" /><ectd ID=\"E1\" /></dt:xml>");
        }
    }
}
