using System;
using System.IO;
using System.Xml;
using Prototype.Business.Controller;
using Prototype.Business.Model;
using Prototype.Business.Model.Common;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysAdmin;
using Prototype.Data.SysUser;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

namespace Prototype.Business.Tests
{
    // The viewer, validator, favourites, messages, preferences and tools jobs, each sent as its
    // window builds the request and run as ServiceRequestHandler's desktop path runs it.
    public class ViewerJobTests
    {
        // A desktop installation with one data store, its user jdoe signed in, and a second user.
        private static IDatabase SignIn()
        {
            IDatabase ds = Install("jdoe");
            new DSUser(ds).InsertRecord("U2", "rroe", "pw", "Rick", "Roe", "r@x.org", "1", "QA", "Dr", "", true, "R1", true, true, true, "admin");
            return ds;
        }

        [Fact]
        public void AFavouriteIsAddedListedRenamedAndDeleted()
        {
            IDatabase ds = SignIn();
            new DSApplication(ds).InsertRecord("A1", "Aspirin", "EMEA/H/C/1", "eu", "R1", "aspirin", null, null, null, true, "jdoe", "");
            ds.CloseConnection();

            // DlgAddFavourites.AddFavouriteToServer
            RequestGenerator add = new RequestGenerator(PrototypeModules.PACKAGES, PrototypeAction.EDIT, "SaveFavToDatabase");
            add.AddItem("appNo", "A1");
            add.AddItem("subNo", "0000");
            add.AddItem("favName", "mine");
            ResponseReader added = Send(add, PrototypeModules.General, PrototypeAction.Update);
            Assert.True(added.IsSuccess, added.ErrorMessage);

            // ManageFavouritesWindow.ShowManageFavourites, read as FavouriteItem reads each child
            RequestGenerator view = new RequestGenerator(PrototypeModules.Setup, PrototypeAction.Fetch, "View Favourites");
            view.AddItem(StringTable.GetString(-20685365), "U1");
            view.AddItem(StringTable.GetString(-20685273), "jdoe");
            ResponseReader listed = Send(view, PrototypeModules.General, PrototypeAction.Read);
            Assert.True(listed.IsSuccess, listed.ErrorMessage);
            XmlNode fav = Root(listed.Response).FirstChild;
            Assert.Equal("A1", XMLQuery.GetAttribute(fav, "Key"));
            Assert.Equal("0000", XMLQuery.GetAttribute(fav, "SubNum"));
            Assert.Equal("EMEA/H/C/1", XMLQuery.GetAttribute(fav, "AppNum"));
            Assert.Equal("mine", XMLQuery.GetAttribute(fav, "FavouriteName"));
            string id = XMLQuery.GetAttribute(fav, "KeyName");

            // DlgAddFavourites.UpdateFavouriteOnServer
            RequestGenerator rename = new RequestGenerator(PrototypeModules.PACKAGES, PrototypeAction.MODIFY, "ModifyFavourite");
            rename.AddItem("favId", id);
            rename.AddItem("favName", "ours");
            ResponseReader renamed = Send(rename, PrototypeModules.General, PrototypeAction.Read);
            Assert.True(renamed.IsSuccess, renamed.ErrorMessage);
            Assert.Equal("ours", XMLQuery.GetAttribute(Root(renamed.Response).FirstChild, "FavouriteName"));

            // ManageFavouritesWindow.DeleteFavourites
            RequestGenerator delete = new RequestGenerator(PrototypeModules.Setup, PrototypeAction.Fetch, "Delete Favourites");
            delete.AddItem(StringTable.GetString(-20685365), "U1");
            delete.AddItem(StringTable.GetString(-20670833), id);
            ResponseReader deleted = Send(delete, PrototypeModules.General, PrototypeAction.Read);
            Assert.True(deleted.IsSuccess, deleted.ErrorMessage);
            Assert.Equal(0, Root(deleted.Response).ChildNodes.Count);
        }

        [Fact]
        public void AMessageIsSentListedAndMarkedRead()
        {
            SignIn().CloseConnection();

            // UCtrMessage.btnSendClick: the users a message can go to
            RequestGenerator users = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.InitializeMessage, "可發訊息清單");
            ResponseReader listedUsers = Send(users, PrototypeModules.General, PrototypeAction.Read);
            Assert.True(listedUsers.IsSuccess, listedUsers.ErrorMessage);
            Assert.Equal("rroe", Root(listedUsers.Response).SelectSingleNode("result[@userID='U2']/@userName").Value);

            // DlgNewMessage.btnCreate_Click, to both users
            RequestGenerator create = new RequestGenerator(PrototypeModules.UserManagement, PrototypeAction.Create, "UDMessage");
            create.AddItem("UDMessageTitle", "Run 2");
            create.AddItem("UDMessage", "Validation failed");
            create.AddItem("UDTargetCount", "2");
            create.AddItem("UDTarget_0", "U1");
            create.AddItem("UDTarget_1", "U2");
            ResponseReader created = Send(create, PrototypeModules.General, PrototypeAction.New);
            Assert.True(created.IsSuccess, created.ErrorMessage);

            // UCtrMessage.btnRefreshClick
            RequestGenerator refresh = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.RefreshMessage, "用戶手動刷新");
            ResponseReader listed = Send(refresh, PrototypeModules.General, PrototypeAction.Special);
            Assert.True(listed.IsSuccess, listed.ErrorMessage);
            Assert.Contains(StringTable.aip(-20677803) + "=\"Run 2\"", listed.Response);
            Assert.Contains(StringTable.aip(-20681999) + "=\"False\"", listed.Response);
            string id = new DSMessage(OpenStore()).LoadRecords("U1")[0].MessageID;

            // UCtrMessage.UpdateMessageReadStatus
            RequestGenerator read = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.RefreshMessage, "Update read status");
            read.AddItem("ID", id);
            ResponseReader marked = Send(read, PrototypeModules.General, PrototypeAction.Special);
            Assert.True(marked.IsSuccess, marked.ErrorMessage);
            Assert.Contains(StringTable.aip(-20681999) + "=\"True\"", Send(refresh, PrototypeModules.General, PrototypeAction.Special).Response);
        }

        // UCtrMessage.btnDeleteClick on one of two messages, then btnMarkReadClick, then
        // btnDeleteAllClick.
        [Fact]
        public void ASelectedMessageIsDeletedTheRestMarkedReadThenAllDeleted()
        {
            SignIn().CloseConnection();
            foreach (string title in new string[] { "Run 1", "Run 2" })
            {
                RequestGenerator create = new RequestGenerator(PrototypeModules.UserManagement, PrototypeAction.Create, "UDMessage");
                create.AddItem("UDMessageTitle", title);
                create.AddItem("UDMessage", "done");
                create.AddItem("UDTargetCount", "1");
                create.AddItem("UDTarget_0", "U1");
                Assert.True(Send(create, PrototypeModules.General, PrototypeAction.New).IsSuccess);
            }
            DSMessage first = new DSMessage(OpenStore()).LoadRecords("U1").Find(m => m.Subject == "Run 1");

            RequestGenerator delete = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊刪除鈕");
            delete.AddItem("ID0", first.MessageID);
            delete.AddItem("TotalCount", "1");
            ResponseReader deleted = Send(delete, PrototypeModules.General, PrototypeAction.Delete);
            Assert.True(deleted.IsSuccess, deleted.ErrorMessage);
            Assert.DoesNotContain("\"Run 1\"", deleted.Response);
            Assert.Contains("\"Run 2\"", deleted.Response);

            RequestGenerator markRead = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊全部標註為已讀");
            ResponseReader marked = Send(markRead, PrototypeModules.General, PrototypeAction.Delete);
            Assert.True(marked.IsSuccess, marked.ErrorMessage);
            Assert.Contains(StringTable.aip(-20677803) + "=\"Run 2\"", marked.Response);
            Assert.Contains(StringTable.aip(-20681999) + "=\"True\"", marked.Response);
            Assert.DoesNotContain(StringTable.aip(-20681999) + "=\"False\"", marked.Response);

            RequestGenerator deleteAll = new RequestGenerator(PrototypeModules.Esb, PrototypeAction.DeleteMessage, "用戶點擊刪除全部");
            ResponseReader emptied = Send(deleteAll, PrototypeModules.General, PrototypeAction.Delete);
            Assert.True(emptied.IsSuccess, emptied.ErrorMessage);
            Assert.DoesNotContain("<Message", emptied.Response);
            Assert.Empty(new DSMessage(OpenStore()).LoadRecords("U1"));
        }

        // The viewer's sequence list, folder drill-down and statistics for an application in a
        // repository. (Opening its TOC, MainWindow.LoadLocalSubmission, is ConfigFileTests' test.)
        [Fact]
        public void TheViewerListsSequencesDrillsFoldersAndCountsFiles()
        {
            IDatabase ds = SignIn();
            string app = Application();
            new DSRepository(ds).InsertRecord("R1", "Main", Path.GetDirectoryName(app), true, "jdoe");
            new DSApplication(ds).InsertRecord("A1", "Aspirin", "EMEA/H/C/1", "eu", "R1", "aspirin", null, null, null, true, "jdoe", "");
            ds.CloseConnection();

            // UCtrViewerWorkspace.SetRegionalSpecificInfo
            RequestGenerator list = new RequestGenerator(PrototypeModules.ClientViewer, PrototypeAction.GetLocalCopyList, GlobalConstants.Blank);
            list.AddItem(Constants.Attributes.ApplicationId, "A1");
            list.AddItem(Constants.Attributes.ApplicationFolder, string.Empty);
            ResponseReader listed = Send(list, PrototypeModules.Viewer, PrototypeAction.Read);
            Assert.True(listed.IsSuccess, listed.ErrorMessage);
            Assert.Equal("0000", listed.Response);

            // TreeNode.LoadChildren
            RequestGenerator drill = new RequestGenerator(PrototypeModules.FOLDER_MIGRATION, PrototypeAction.FETCH, "drill_file");
            drill.AddItem("is_file", false.ToString());
            drill.AddItem("local_path", Path.Combine(app, "0000"));
            ResponseReader drilled = Send(drill, PrototypeModules.Viewer, PrototypeAction.Special);
            Assert.True(drilled.IsSuccess, drilled.ErrorMessage);
            // read as TreeNode reads it: a folder as "File" with a "Blank" child, a file as "Folder"
            XmlElement folders = Root(drilled.Response);
            Assert.Equal("Blank", folders.SelectSingleNode("File[@Name='m2']").FirstChild.Name);
            Assert.Equal(Path.Combine(app, "0000", "m2"), ((XmlElement)folders.SelectSingleNode("File[@Name='m2']")).GetAttribute("Key"));
            Assert.NotEmpty(((XmlElement)folders.SelectSingleNode("Folder[@Name='index.xml']")).GetAttribute("Size"));

            // SEQStatistics.button1_Click, read as LoadStatistics reads it
            RequestGenerator stats = new RequestGenerator(PrototypeModules.SUBMISSION, PrototypeAction.LOAD_DETAILS, EventName.LOAD_STATISTICAL_DATA);
            stats.AddItem(XmlAttributes.AppID, Path.Combine(app, "0000"));
            ResponseReader counted = Send(stats, PrototypeModules.General, PrototypeAction.Read);
            Assert.True(counted.IsSuccess, counted.ErrorMessage);
            XmlElement root = Root(counted.Response);
            Assert.Equal("3", root.GetAttribute("fileCnt"));
            Assert.Equal("1", ((XmlElement)root.SelectSingleNode("fileEx[@value='.pdf']")).GetAttribute("fileOccurances"));
            double.Parse(root.GetAttribute("fileSize"));
        }

        // A local sequence opened in the validator, in-process as MainWindow.OpenSpecialValidatorTab
        // opens it.
        [Fact]
        public void ALocalSequenceOpensInTheValidator()
        {
            string app = Application();

            ResponseReader opened = OpenInValidator(app);
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            Assert.Equal("aspirin", opened.GetAttributeValue(Constants.QueryResult.ApplicationType));
            Assert.Equal("3.2", opened.GetAttributeValue(StringTable.Get(-20703828)));
            Assert.Equal("3", Root(opened.Response).GetAttribute("fileCnt"));
        }

        // The same, for a sequence whose study tagging file is stf-v4.xml: its STF version reads as v4.
        [Fact]
        public void ALocalSequenceWithAVersion4StfOpensInTheValidatorAsV4()
        {
            string app = Application();
            File.WriteAllText(Path.Combine(app, "0000", "stf-v4.xml"), "<ectd/>");
            Assert.Equal("STF-v4", OpenInValidator(app).GetAttributeValue(StringTable.Get(-20703862)));
        }

        // MainWindow.OpenSpecialValidatorTab's request for sequence 0000 of a local folder.
        private static ResponseReader OpenInValidator(string app)
        {
            RequestGenerator open = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Get, "GetValToc");
            open.AddItem(Constants.Attributes.ApplicationId, string.Empty);
            open.AddItem(Constants.Attributes.ApplicationFolder, app);
            open.AddItem(Constants.Attributes.SequenceNumber, "0000");
            RequestReader openReader = new RequestReader(open.GetRequestXML());
            new SpecialValidatorCtr().GetValToc(openReader);
            return new ResponseReader(openReader.Response.GetResponseXML());
        }

        // DlgNewValidation.ValidateButton_Click's request for a sequence of the application
        // (appId empty for a local folder), its criteria list built as BuildCriteriaListXml builds
        // it, with one rule.
        private static RequestGenerator NewValidation(string guid, string appId, string app, string sequence)
        {
            XmlDocument criteria = XMLQuery.GetInitXmlDoc();
            criteria.DocumentElement.SetAttribute(StringTable.GetString(-20686556), guid);
            criteria.DocumentElement.SetAttribute(StringTable.GetString(-20686737), string.Empty);
            criteria.DocumentElement.SetAttribute(StringTable.GetString(-20686571), false.ToString());
            criteria.DocumentElement.AppendChild(criteria.CreateElement("rule"));
            criteria.DocumentElement.SetAttribute(StringTable.GetString(-20686585), string.Empty);
            return Request(PrototypeModules.Validator, PrototypeAction.Execute, StringTable.GetString(-20691062),
                StringTable.GetString(-20690965), guid, StringTable.GetString(-20691008), "EU 3.1",
                StringTable.GetString(-20645538), appId, StringTable.GetString(-20662676), sequence,
                StringTable.GetString(-20665316), "eu", StringTable.GetString(-20686797), Path.GetDirectoryName(app),
                StringTable.GetString(-20686806), app, StringTable.GetString(-20686821), app,
                StringTable.GetString(-20686735), Path.Combine(app, sequence), StringTable.GetString(-20667074), "a run",
                StringTable.GetString(-20686737), string.Empty, StringTable.GetString(-20686779), criteria.OuterXml,
                StringTable.GetString(-20686672), "1", StringTable.GetString(-20686675), "all criteria");
        }

        // DlgNewValidation.ValidateButton_Click for a local folder, then
        // UCtrValidatorWorkspace.RefreshButton_Click and a second start, in-process as the windows
        // run them: the run is recorded in the folder's record list, which XmlFileStore finds
        // again through its own file, and while it is not finished a second run is refused.
        [Fact]
        public void ANewValidationOfALocalFolderIsRecordedAndListed()
        {
            string app = Application();
            ActiveSession.Instance.Session = new UserSessionInfo("DS1", "U1", "jdoe", "M1", "ACT1", string.Empty, false, string.Empty);

            string guid = Guid.NewGuid().ToString();
            RequestReader dd = new RequestReader(NewValidation(guid, string.Empty, app, "0000").GetRequestXML());
            new SpecialValidatorCtr().DoValidateSubmission(dd);
            ResponseReader started = new ResponseReader(dd.Response.GetResponseXML());

            Assert.True(started.IsSuccess, started.ErrorMessage);
            Assert.Equal(guid, started.GetAttributeValue(StringTable.GetString(-20699102)));
            Assert.True(File.Exists(started.GetAttributeValue(StringTable.GetString(-20686695))));
            Assert.True(File.Exists(started.GetAttributeValue(StringTable.GetString(-20686608))));
            Assert.Equal(guid, Root(started.Data1).GetAttribute(StringTable.GetString(-20686556)));

            RequestReader refresh = new RequestReader(Request(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703266),
                StringTable.Get(-20645538), string.Empty, StringTable.Get(-20662676), "0000", StringTable.Get(-20686806), app,
                StringTable.Get(-20677649), true.ToString(), StringTable.Get(-20703392), string.Empty).GetRequestXML());
            new SpecialValidatorCtr().RefreshDataLocal(refresh);
            ResponseReader refreshed = new ResponseReader(refresh.Response.GetResponseXML());
            Assert.True(refreshed.IsSuccess, refreshed.ErrorMessage);
            Assert.Equal(guid, ((XmlElement)Root(refreshed.Response).FirstChild).GetAttribute("EntryID"));

            RequestReader again = new RequestReader(NewValidation(Guid.NewGuid().ToString(), string.Empty, app, "0000").GetRequestXML());
            new SpecialValidatorCtr().DoValidateSubmission(again);
            ResponseReader refused = new ResponseReader(again.Response.GetResponseXML());
            Assert.False(refused.IsSuccess);
            Assert.Equal(StringTable.zd(1595438422), refused.ErrorCode);
        }

        // DlgMd5CompareTool.ComputeButton_Click: the file's MD5 as the dialog shows it.
        [Fact]
        public void TheMd5ToolShowsAFilesChecksum()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(file, "%PDF-1.4");

            Assert.Equal(Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant(),
                new ChecksumOptions().GetMD5OfFile(file).ToLowerInvariant());
        }

        // ConfigServiceWindow.TestConnect, before any sign-in, through RequestProcessor, read as the
        // window reads it.
        [Fact]
        public void TheConnectionTestAnswersOk()
        {
            Install().CloseConnection();
            ActiveSession.Instance.Session = new UserSessionInfo("", "", "", "", "", "", false, "");

            RequestGenerator request = new RequestGenerator(PrototypeModules.System, PrototypeAction.TestConnect, "Verification.do");
            ResponseReader response = new ResponseReader(new RequestProcessor().ProcessRequest(new RequestReader(request.GetRequestXML())));
            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.True(TextOption.TextEquals(response.Response, "ok"));
        }

        // DlgXmlValidatorTool.Button_Validate_Click: a file with no default namespace is checked
        // against its DTD, one with a default namespace against its schema.
        [Fact]
        public void TheXmlToolValidatesAgainstTheDtdOrSchema()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "note.dtd"), "<!ELEMENT note (to)><!ELEMENT to (#PCDATA)>");
            string valid = Path.Combine(folder, "valid.xml");
            string invalid = Path.Combine(folder, "invalid.xml");
            File.WriteAllText(valid, "<!DOCTYPE note SYSTEM \"note.dtd\"><note><to>EMA</to></note>");
            File.WriteAllText(invalid, "<!DOCTYPE note SYSTEM \"note.dtd\"><note><from>EMA</from></note>");
            File.WriteAllText(Path.Combine(folder, "note.xsd"), "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:note\" elementFormDefault=\"qualified\">" +
                "<xs:element name=\"note\"><xs:complexType><xs:sequence><xs:element name=\"to\" type=\"xs:string\"/></xs:sequence></xs:complexType></xs:element></xs:schema>");
            string schemaInvalid = Path.Combine(folder, "schema.xml");
            File.WriteAllText(schemaInvalid, "<note xmlns=\"urn:note\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:note note.xsd\"><from>EMA</from></note>");

            string schemaValid = Path.Combine(folder, "schemavalid.xml");
            File.WriteAllText(schemaValid, "<note xmlns=\"urn:note\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:note note.xsd\"><to>EMA</to></note>");

            XMLValidator validator = new XMLValidator();
            Assert.True(validator.ValidateXMLConfirmsToSchema(schemaValid), validator.validationError);
            Assert.False(XMLQuery.IsSchemaUsed(valid));
            Assert.True(validator.ValidateXMLConfirmsToDTD(valid), validator.validationError);
            Assert.False(validator.ValidateXMLConfirmsToDTD(invalid));
            Assert.Contains("from", validator.validationError);
            Assert.True(XMLQuery.IsSchemaUsed(schemaInvalid));
            Assert.False(validator.ValidateXMLConfirmsToSchema(schemaInvalid));
            Assert.Contains("from", validator.validationError);
        }

        // DlgNewValidation.ValidateButton_Click for a repository application: the run is recorded
        // and its criteria stored for StartValidation.
        [Fact]
        public void ANewValidationIsRecordedForItsSequence()
        {
            IDatabase ds = SignIn();
            string app = Application();
            new DSRepository(ds).InsertRecord("R1", "Main", Path.GetDirectoryName(app), true, "jdoe");
            new DSApplication(ds).InsertRecord("A1", "Aspirin", "EMEA/H/C/1", "eu", "R1", "aspirin", null, null, null, true, "jdoe", "");
            ds.CloseConnection();

            string guid = Guid.NewGuid().ToString();
            RequestGenerator rg = NewValidation(guid, "A1", app, "0000");
            ResponseReader started = Send(rg, PrototypeModules.Validator, PrototypeAction.Special);

            Assert.True(started.IsSuccess, started.ErrorMessage);
            Assert.Equal(guid, started.GetAttributeValue(StringTable.GetString(-20699102)));
            Assert.True(File.Exists(started.GetAttributeValue(StringTable.GetString(-20686695))));
            Assert.Equal(guid, Root(started.Data1).GetAttribute(StringTable.GetString(-20686556)));
            Assert.Contains(guid, started.Response);

            // UCtrValidatorWorkspace.LoadRecordResult: the run's record and its criteria
            RequestGenerator result = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703477));
            result.AddItem(StringTable.Get(-20645538), "A1");
            result.AddItem(StringTable.Get(-20662676), "0000");
            result.AddItem(StringTable.Get(-20686806), app);
            result.AddItem(StringTable.Get(-20703392), guid);
            ResponseReader loaded = Send(result, PrototypeModules.Validator, PrototypeAction.Special);
            Assert.True(loaded.IsSuccess, loaded.ErrorMessage);
            Assert.Contains(guid, loaded.Response);
            Assert.Equal(guid, Root(loaded.Data1).GetAttribute(StringTable.GetString(-20686556)));

            // UCtrValidatorWorkspace.DeleteRecord (each record request carries the same items): a run not
            // yet finished stays, with a warning
            Func<int, RequestGenerator> onRecord = eventKey => Request(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(eventKey),
                StringTable.Get(-20645538), "A1", StringTable.Get(-20662676), "0000", StringTable.Get(-20686806), app,
                StringTable.Get(-20677649), false.ToString(), StringTable.Get(-20703392), guid);
            RequestGenerator delete = onRecord(-20699049);
            ResponseReader deleted = Send(delete, PrototypeModules.Validator, PrototypeAction.Special);
            Assert.True(deleted.IsSuccess, deleted.ErrorMessage);
            Assert.True(deleted.ContainsGeneralWarning);
            Assert.Contains(guid, deleted.Response);

            // UCtrValidatorWorkspace.StopVerification, then the delete again: a stopped run goes
            ResponseReader stopped = Send(onRecord(-20699014), PrototypeModules.Validator, PrototypeAction.Special);
            Assert.True(stopped.IsSuccess, stopped.ErrorMessage);
            Assert.False(stopped.ContainsGeneralWarning);
            deleted = Send(delete, PrototypeModules.Validator, PrototypeAction.Special);
            Assert.True(deleted.IsSuccess, deleted.ErrorMessage);
            Assert.False(deleted.ContainsGeneralWarning);
            Assert.DoesNotContain(guid, deleted.Response);
        }

        // DlgNewValidation.StartValidation's request after the dialog's start, for a sequence with
        // files and for an empty one, then UCtrValidatorWorkspace.LoadRecordResult: the record and
        // report as SequenceRunner left them. (The runner selects its rules by a hidden XPath,
        // which under the string stand-in names the list's root only: no rule runs, so the run
        // completes with none finished.)
        [Fact]
        public void AValidationRunCompletesItsRecordOrReportsTheMissingBackbone()
        {
            IDatabase ds = SignIn();
            string app = Application();
            File.WriteAllText(Path.Combine(app, "0000", "m2", "orphan.pdf"), "%PDF-1.4");
            Directory.CreateDirectory(Path.Combine(app, "0001"));
            new DSRepository(ds).InsertRecord("R1", "Main", Path.GetDirectoryName(app), true, "jdoe");
            new DSApplication(ds).InsertRecord("A1", "Aspirin", "EMEA/H/C/1", "eu", "R1", "aspirin", null, null, null, true, "jdoe", "");
            ds.CloseConnection();

            foreach (string sequence in new string[] { "0000", "0001" })
            {
                string guid = Guid.NewGuid().ToString();
                ResponseReader started = Send(NewValidation(guid, "A1", app, sequence), PrototypeModules.Validator, PrototypeAction.Special);
                Assert.True(started.IsSuccess, started.ErrorMessage);
                string report = started.GetAttributeValue(StringTable.GetString(-20686695));
                RequestGenerator run = Request(PrototypeModules.Validator, PrototypeAction.Execute, StringTable.GetString(-20686636),
                    StringTable.GetString(-20690965), guid, StringTable.GetString(-20645538), "A1", StringTable.GetString(-20662676), sequence,
                    StringTable.GetString(-20665316), "eu", StringTable.GetString(-20686797), Path.GetDirectoryName(app),
                    StringTable.GetString(-20686806), app, StringTable.GetString(-20686821), app,
                    StringTable.GetString(-20686735), Path.Combine(app, sequence), StringTable.GetString(-20686695), report,
                    StringTable.GetString(-20686608), started.GetAttributeValue(StringTable.GetString(-20686608)));
                ResponseReader ran = Send(run, PrototypeModules.Validator, PrototypeAction.Special);

                ResponseReader loaded = Send(Request(PrototypeModules.Validator, PrototypeAction.Special, StringTable.Get(-20703477),
                    StringTable.Get(-20645538), "A1", StringTable.Get(-20662676), sequence, StringTable.Get(-20686806), app,
                    StringTable.Get(-20703392), guid), PrototypeModules.Validator, PrototypeAction.Special);
                Assert.True(loaded.IsSuccess, loaded.ErrorMessage);
                XmlElement record = (XmlElement)Root(loaded.Response).FirstChild;
                Assert.Equal(guid, Root(loaded.Data1).GetAttribute(StringTable.GetString(-20686556)));
                if (sequence == "0000")
                {
                    Assert.True(ran.IsSuccess, ran.ErrorMessage);
                    Assert.Equal(StringTable.GetTag(1595499150), record.GetAttribute("StatusText"));
                    Assert.Equal(true.ToString(), record.GetAttribute("IsCompleted"));
                    Assert.Equal("0", record.GetAttribute("CountFinishedCriteria"));
                    Assert.True(File.Exists(report + StringTable.GetTag(1595437498)));
                }
                else
                {
                    Assert.False(ran.IsSuccess);
                    Assert.StartsWith(StringTable.GetTag(1595498853), ran.ErrorMessage);
                    Assert.Equal(StringTable.zd(1595438788), record.GetAttribute("StatusText"));
                    Assert.Equal(false.ToString(), record.GetAttribute("IsCompleted"));
                }
            }
        }
    }
}
