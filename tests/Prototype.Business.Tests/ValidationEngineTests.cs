using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Prototype.Business.Controller;
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Val;
using Prototype.Data.SysUser;
using Xunit;

namespace Prototype.Business.Tests
{
    public class ValidationEngineTests
    {
        // The messages the engine sends a user are what the sign-in counts and the message list shows.
        [Fact]
        public void MessagesOfAUserAreCountedAndExportedUnderTheNamesTheClientReads()
        {
            IDatabase db = TestInstallation.Install();
            DSMessage messages = new DSMessage(db);
            messages.InsertRecord("Info", "Run 1", "Validation done", new List<string> { "U1" }, "admin", "", "", "");
            messages.InsertRecord("Info", "Run 2", "Validation failed", new List<string> { "U1", "U2" }, "admin", "", "", "");

            MessageRepository repository = new MessageRepository(db);
            int last;
            int unread = repository.CountUnreadMessages("U1", out last);
            string exported = repository.ExportMessagesAsXml("U2");

            Assert.Equal(2, unread);
            Assert.Equal(2, last);
            Assert.Contains(StringTable.aip(-20677803) + "=\"Run 2\"", exported);
            Assert.Contains(StringTable.aip(-20677817) + "=\"Validation failed\"", exported);
            Assert.Contains(StringTable.aip(-20681999) + "=\"False\"", exported);
            Assert.DoesNotContain("Run 1", exported);
            db.CloseConnection();
        }

        // A user with more than 5000 messages gets the first 5000 exported.
        [Fact]
        public void AnExportOfMoreThan5000MessagesHoldsTheFirst5000()
        {
            IDatabase db = TestInstallation.Install();
            DSMessage messages = new DSMessage(db);
            db.StartTransaction();
            for (int i = 0; i < 5001; i++)
                messages.InsertRecord("Info", "Run", "Validation done", new List<string> { "U1" }, "admin", "", "", "");
            db.CommitTransaction();

            XmlDocument exported = new XmlDocument();
            exported.LoadXml(new MessageRepository(db).ExportMessagesAsXml("U1"));
            Assert.Equal(5000, exported.DocumentElement.ChildNodes.Count);
            db.CloseConnection();
        }

        // A local sequence's runner for the region (gb unless named), built on a criteria file that
        // names the regional backbone, with the settings frame its run sets.
        private static IXmlNodeHandler HandlerForSequence(string seqFolder, string ichContent = "", string region = "gb", string backbone = "<gb-backbone version=\"1.0\"/>")
        {
            string regional = "m1/" + region + "/" + region + "-regional.xml";
            string appFolder = Path.GetDirectoryName(seqFolder);
            Directory.CreateDirectory(Path.Combine(seqFolder, "m1", region));
            File.WriteAllText(Path.Combine(seqFolder, "index.xml"),
                "<ectd xmlns:xlink=\"http://www.w3.org/1999/xlink\" ich-ectd-version=\"3.2\">" + ichContent + "<m1-administrative-information>" +
                "<leaf operation=\"new\" xlink:href=\"" + regional + "\"/></m1-administrative-information></ectd>");
            File.WriteAllText(Path.Combine(seqFolder, regional), backbone);

            RequestGenerator generator = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, "ValidateStart");
            generator.AddItem(Constants.Attributes.ApplicationFolder, appFolder);
            generator.AddItem(Constants.Attributes.SequenceNumber, Path.GetFileName(seqFolder));
            RequestReader reader = new RequestReader(generator.GetRequestXML());
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(reader);
            sequenceInfo.appRecord.Region = region.ToUpper();
            string criteria = Path.Combine(appFolder, "criteria.xml");
            File.WriteAllText(criteria, "<criteria xmlns:xlink=\"http://www.w3.org/1999/xlink\" xlink:href=\"" + regional + "\"/>");

            SequenceRunner runner = new SequenceRunner(reader, null, null, null, "V1", sequenceInfo, criteria);
            runner.SetSettingsFrame(new ValSettingsFrame(runner.GetSubmissionFrame().Submission));
            return RegionHandlerFactory.CreateRegionalHandler(runner, sequenceInfo);
        }

        private static List<string> RunRule(IXmlNodeHandler handler, int ruleKey)
        {
            XmlElement rule = new XmlDocument().CreateElement("rule");
            rule.SetAttribute(StringTable.zd(1595425052), StringTable.zd(ruleKey));
            int count = handler.GetNodeIndex(rule);
            Assert.Equal(rule.ChildNodes.Count, count);
            return rule.ChildNodes.Cast<XmlElement>().Select(m => m.GetAttribute(StringTable.zd(1595464287))).ToList();
        }

        // A gb sequence goes to the gb handler, whose run of the unreferenced-files rule names a
        // file no leaf points to.
        [Fact]
        public void GbSequenceGoesToItsHandlerWhichReportsFilesNoLeafReferences()
        {
            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            Directory.CreateDirectory(Path.Combine(seqFolder, "m2"));
            File.WriteAllText(Path.Combine(seqFolder, "m2", "orphan.pdf"), "%PDF-1.4");
            IXmlNodeHandler handler = HandlerForSequence(seqFolder);

            Assert.IsType<SubmissionValidator3>(handler);
            Assert.Contains(RunRule(handler, 1595447137), m => m.Contains("orphan.pdf"));
        }

        // An Office document whose text holds the word "Terminate" is not taken as password protected.
        [Fact]
        public void AnOfficeDocumentSayingTerminateIsNotPasswordProtected()
        {
            byte[] document = new byte[4096];
            new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }.CopyTo(document, 0);
            document[30] = 9;
            System.Text.Encoding.ASCII.GetBytes("Terminate the study.").CopyTo(document, 1024);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".doc");
            File.WriteAllBytes(file, document);

            Assert.False(new MsOfficeHelper().IsPasswordProtected(file));
        }

        // The checksum file must hold the backbone's MD5 alone: a trailing newline is reported as
        // a wrong length, a missing file as missing.
        [Fact]
        public void GbChecksumFileOfWrongLengthOrMissingIsReported()
        {
            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            IXmlNodeHandler missing = HandlerForSequence(seqFolder);
            Assert.Equal(new List<string> { StringTable.zd(1595460668) }, RunRule(missing, 1595447285));

            File.WriteAllText(Path.Combine(seqFolder, StringTable.zd(1595418686)), new string('a', 32) + "\n");
            Assert.Equal(new List<string> { StringTable.zd(1595460559) + "33" + StringTable.zd(1595460581) }, RunRule(missing, 1595445790));
        }

        // An eu sequence whose m1 app info file names STF version 2.1, run under the installation's
        // config (ConfigFileTests' start), whose checksum list has no list for that version: the
        // unlisted-files rule still runs and names the file no list holds.
        [Fact]
        public void EuSequenceWithAnStfVersionTheChecksumListLacksGetsItsUnlistedFilesReported()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            ConfigUtil.SetInstallationExecutablePath(Path.Combine(AppContext.BaseDirectory, "Prototype.exe"), false);
            ConfigUtil.removeMethod = (config, doc) => new FastZip().ExtractZip(config, ConfigUtil.BaseConfigFolder, null);
            ConfigUtil.ValidateClientSideFilesAndPermissions(false);
            ConfigUtil.removeMethod = null;

            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            Directory.CreateDirectory(Path.Combine(seqFolder, "m1", "eu"));
            Directory.CreateDirectory(Path.Combine(seqFolder, StringTable.zd(1595418954)));
            File.WriteAllText(Path.Combine(seqFolder, StringTable.zd(1595418954), "extra.pdf"), "%PDF-1.4");
            File.WriteAllText(Path.Combine(seqFolder, "m1", "eu", "appinfo.xml"), "<appinfo STFVersion=\"2.1\"/>");
            File.WriteAllText(Path.Combine(seqFolder, "m1", "eu", "eu-regional.xml"), "<eu-backbone version=\"1.0\"/>");
            File.WriteAllText(Path.Combine(seqFolder, "index.xml"),
                "<ectd xmlns:xlink=\"http://www.w3.org/1999/xlink\" ich-ectd-version=\"3.2\"><m1-administrative-information>" +
                "<leaf operation=\"new\" xlink:href=\"m1/eu/eu-regional.xml\"/><leaf operation=\"new\" xlink:href=\"m1/eu/appinfo.xml\"/>" +
                "</m1-administrative-information></ectd>");
            string criteria = Path.Combine(Path.GetDirectoryName(seqFolder), "criteria.xml");
            File.WriteAllText(criteria, "<criteria/>");

            RequestGenerator generator = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Special, "ValidateStart");
            generator.AddItem(Constants.Attributes.ApplicationFolder, Path.GetDirectoryName(seqFolder));
            generator.AddItem(Constants.Attributes.SequenceNumber, "0000");
            RequestReader reader = new RequestReader(generator.GetRequestXML());
            SequenceBasicDbInfo sequenceInfo = new SequenceBasicDbInfo(reader);
            sequenceInfo.appRecord.Region = "EU";
            SequenceRunner runner = new SequenceRunner(reader, null, null, null, "V1", sequenceInfo, criteria);
            runner.SetSettingsFrame(new ValSettingsFrame(runner.GetSubmissionFrame().Submission));
            IXmlNodeHandler handler = RegionHandlerFactory.CreateRegionalHandler(runner, sequenceInfo);

            XmlElement rule = new XmlDocument().CreateElement("rule");
            rule.SetAttribute(StringTable.zd(1595425052), StringTable.zd(1595445649));
            Assert.Equal(1, handler.GetNodeIndex(rule));
            Assert.Contains("extra.pdf", rule.InnerXml);
        }

        // The custodian's organizationIdentifier is read as its bare value, not with the '="' before it.
        [Fact]
        public void GbIchFolderCheckReadsTheBareOrganizationIdentifier()
        {
            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            IXmlNodeHandler handler = HandlerForSequence(seqFolder, "<custodian organizationIdentifier=\"X1\">C</custodian>");
            Assert.Equal(new List<string> { StringTable.zd(1595482874) + "X1" + StringTable.zd(1595443591) }, RunRule(handler, 1595486088));
        }

        // The leaf rules name a leaf's section: its logical parent, not the leaf itself.
        [Fact]
        public void ALeafsLogicalParentIsItsSection()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<m2-3-introduction><leaf/></m2-3-introduction>");
            Assert.Equal("m2-3-introduction", XMLQuery.GetEctdLogicalParentName(doc.DocumentElement.FirstChild));
        }

        // A ch cover letter's listed authority whose href starts with the required folder passes.
        [Fact]
        public void ChListedAuthorityHrefInTheRequiredFolderPasses()
        {
            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            IXmlNodeHandler handler = HandlerForSequence(seqFolder, "", "ch", "<ch-backbone xmlns:xlink=\"http://www.w3.org/1999/xlink\">" +
                "<cover-letter-listed-authority xlink:href=\"us/list-eug/a.pdf\" attributes=\"\"/><envelope/></ch-backbone>");
            Assert.Empty(RunRule(handler, 1595445261));
        }

        // A sequence without the regional backbone folder gets the backbone path finding, not an exception.
        [Fact]
        public void GbSequenceWithoutBackboneFolderIsReportedNotAborted()
        {
            string seqFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "0000");
            IXmlNodeHandler handler = HandlerForSequence(seqFolder);
            Assert.Single(RunRule(handler, 1595445946));
        }
    }
}
