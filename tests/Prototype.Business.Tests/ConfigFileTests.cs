using System;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Prototype.Business.Controller;
using Prototype.Business.CV;
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Validate;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

namespace Prototype.Business.Tests
{
    // The installation's config files as the build makes them, read as the viewer reads them.
    public class ConfigFileTests
    {
        // The client's start: the installation folder (the build's output) checked by
        // SplashWindow, its config archive unpacked into the user's Config folder as
        // SplashWindow.SetClientFilesFromServer unpacks it.
        private static void Start()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
            ConfigUtil.SetInstallationExecutablePath(Path.Combine(AppContext.BaseDirectory, "Prototype.exe"), false);
            ConfigUtil.removeMethod = (config, doc) => new FastZip().ExtractZip(config, ConfigUtil.BaseConfigFolder, null);
            ConfigUtil.ValidateClientSideFilesAndPermissions(false);
            ConfigUtil.removeMethod = null;
        }

        [Fact]
        public void TheViewerOpensALocalSequenceFolder()
        {
            string app = Application();
            Start();

            // MainWindow.StartRequestWithFolder, then LoadLocalSubmission
            RequestGenerator request = new RequestGenerator(PrototypeModules.Operation, PrototypeAction.Get, _eCTDDOCActionType.DoeCTDCVTOC);
            request.AddItem(Constants.Attributes.ApplicationId, string.Empty);
            request.AddItem(Constants.Attributes.ApplicationFolder, app);
            request.AddItem(Constants.Attributes.SequenceNumber, "0000");
            RequestReader reader = new RequestReader(request.GetRequestXML());
            SequenceBasicDbInfo info = new SequenceBasicDbInfo(reader);
            Assert.False(info.IsError);
            info.IncludeSubmissionInfoInResponse(reader);
            new CVManager(reader, info).GetCVTOC(false, null);
            ResponseReader response = new ResponseReader(reader.Response.GetResponseXML());

            // Past the config read (DatastoreManager.InitRegister): the backbone is looked for
            // under its hidden name (BackboneProcessor, StringTable.Get(1595419090)), which the
            // sequence's index.xml is not.
            Assert.False(response.IsSuccess);
            Assert.Contains(_Prototype.eCTD_ErrorNoValidBackboneM1 + "0000", response.ErrorMessage);
        }

        [Fact]
        public void TheNewValidationDialogGetsItsCriteriaTemplate()
        {
            Start();
            // DlgNewValidation.ShowForSubmission, for an application of region EU
            RequestGenerator request = new RequestGenerator(PrototypeModules.Validator, PrototypeAction.Execute, StringTable.GetString(-20691138));
            request.AddItem(StringTable.GetString(-20665316), "EU");
            RequestReader reader = new RequestReader(request.GetRequestXML());
            new SpecialValidatorCtr().GetValidationCriteriaListTemplate(reader);
            ResponseReader response = new ResponseReader(reader.Response.GetResponseXML());
            Assert.True(response.IsSuccess, response.ErrorMessage);
            Assert.Equal("rules", new XmlDocument { InnerXml = response.Response }.DocumentElement.Name);
        }

        // A start that stopped between writing and deleting its removal list left it in temp.
        [Fact]
        public void TheClientStartsOverARemovalListLeftInTemp()
        {
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "Remove.xml"), "<ProgramFiles/>");
            Start();
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Remove.xml")));
        }
    }
}
