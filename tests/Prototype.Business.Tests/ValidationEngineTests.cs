using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Prototype.Business.Controller;
using Prototype.Business.Model;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Transport;
using Prototype.Business.Val;
using Prototype.Data;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    public class ValidationEngineTests
    {
        private static IDatabase OpenDatastore()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "CommonData"), file);
            IDatabase db = DatabaseFactory.GetDatabaseInstance(null, DatabaseProvider.MicrosoftAccess, DatabaseFactory.GetMSAccessConnectionURL(file));
            db.OpenConnection();
            return db;
        }

        // The messages the engine sends a user are what the sign-in counts and the message list shows.
        [Fact]
        public void MessagesOfAUserAreCountedAndExportedUnderTheNamesTheClientReads()
        {
            IDatabase db = OpenDatastore();
            DSMessage messages = new DSMessage(db);
            messages.InsertRecord("Info", "Run 1", "Validation done", new List<string> { "U1" }, "admin", "", "", "");
            messages.InsertRecord("Info", "Run 2", "Validation failed", new List<string> { "U1", "U2" }, "admin", "", "", "");

            MessageRepository repository = new MessageRepository(db);
            int last;
            int unread = repository.CountUnreadMessages("U1", out last);
            // Under the string stand-in the names are key texts, which XML cannot parse back, so
            // the export is read as text.
            string exported = repository.ExportMessagesAsXml("U2");

            Assert.Equal(2, unread);
            Assert.Equal(2, last);
            Assert.Contains(StringTable.aip(-20677803) + "=\"Run 2\"", exported);
            Assert.Contains(StringTable.aip(-20677817) + "=\"Validation failed\"", exported);
            Assert.Contains(StringTable.aip(-20681999) + "=\"False\"", exported);
            Assert.DoesNotContain("Run 1", exported);
            db.CloseConnection();
        }

        // A gb sequence goes to the gb handler, and the handler's run of a rule over it writes that
        // rule's findings. The runner's constructor reads its criteria through a hidden XPath that
        // the string stand-in turns into a number (SequenceRunner: SelectNodes(GetTag(1595413191))),
        // so the runner is given its frames as its constructor gives them, through its setters.
        [Fact]
        public void GbSequenceGoesToItsHandlerWhichReportsFilesNoLeafReferences()
        {
            string appFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string seqFolder = Path.Combine(appFolder, "0000");
            Directory.CreateDirectory(Path.Combine(seqFolder, "m1", "gb"));
            Directory.CreateDirectory(Path.Combine(seqFolder, "m2"));
            File.WriteAllText(Path.Combine(seqFolder, "index.xml"),
                "<ectd xmlns:xlink=\"http://www.w3.org/1999/xlink\" ich-ectd-version=\"3.2\"><m1-administrative-information>" +
                "<leaf operation=\"new\" xlink:href=\"m1/gb/gb-regional.xml\"/></m1-administrative-information></ectd>");
            File.WriteAllText(Path.Combine(seqFolder, "m1", "gb", "gb-regional.xml"), "<gb-backbone version=\"1.0\"/>");
            File.WriteAllText(Path.Combine(seqFolder, "m2", "orphan.pdf"), "%PDF-1.4");

            RequestGenerator generator = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, "ValidateStart");
            generator.AddItem(Constants.Attributes.ApplicationFolder, appFolder);
            generator.AddItem(Constants.Attributes.SequenceNumber, "0000");
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(new RequestReader(generator.GetRequestXML()));
            sequenceInfo.appRecord.Region = "GB";

            SequenceRunner runner = (SequenceRunner)RuntimeHelpers.GetUninitializedObject(typeof(SequenceRunner));
            runner.sequenceInfo = sequenceInfo;
            ValSubmissionFrame frame = new ValSubmissionFrame(sequenceInfo.sequenceFolder);
            XmlDocument criteria = new XmlDocument();
            criteria.LoadXml("<criteria xmlns:xlink=\"http://www.w3.org/1999/xlink\" xlink:href=\"m1/gb/gb-regional.xml\"/>");
            frame.NaviageSectionsLeaves();
            frame.ReadFileList(criteria);
            runner.SetSubmissionFrame(frame);
            runner.SetSettingsFrame(new ValSettingsFrame(frame.Submission));

            IXmlNodeHandler handler = RegionHandlerFactory.CreateRegionalHandler(runner, sequenceInfo);
            XmlElement rule = criteria.CreateElement("rule");
            rule.SetAttribute(StringTable.zd(1595425052), StringTable.zd(1595447137));
            int count = handler.GetNodeIndex(rule);

            Assert.IsType<SubmissionValidator3>(handler);
            Assert.Equal(rule.ChildNodes.Count, count);
            Assert.Contains(rule.ChildNodes.Cast<XmlElement>(), m => m.GetAttribute(StringTable.zd(1595464287)).Contains("orphan.pdf"));
        }
    }
}
