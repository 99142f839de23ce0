using System.Xml;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using Xunit;
using static Prototype.Business.Tests.TestInstallation;

namespace Prototype.Business.Tests
{
    // AdmManageApp's application security tree and DlgApplySecurity's save, built as the windows
    // build them and read as AdmManageApp.BuildTree reads the tree.
    public class SecurityJobTests
    {
        // Two applications of one repository: A1 held by groups G1 and G2 and by the user, A2 by G1.
        private static IDatabase Data()
        {
            IDatabase ds = Install();
            new DSUser(ds).InsertRecord("U2", "jdoe", "pw", "Jane", "Doe", "j@x.org", "1", "QA", "Dr", "", true, "R1", true, true, true, "admin");
            new DSRepository(ds).InsertRecord("R1", "Main", "/data/main", true, "admin");
            new DSApplication(ds).InsertRecord("A1", "App", "123", "eu", "R1", "app", "", "", "", true, "admin", "");
            new DSApplication(ds).InsertRecord("A2", "Other", "456", "eu", "R1", "other", "", "", "", true, "admin", "");
            new DSUserGroup(ds).InsertRecord("G1", "Team A", "", "admin");
            new DSUserGroup(ds).InsertRecord("G2", "Team B", "", "admin");
            new DSAppGroups(ds).InsertRecord("G1", "A1", "admin");
            new DSAppGroups(ds).InsertRecord("G2", "A1", "admin");
            new DSAppGroups(ds).InsertRecord("G1", "A2", "admin");
            new DSAppUsers(ds).InsertRecord("U2", "A1", "admin");
            return ds;
        }

        // The names under an application node of the tree, as the tree shows them (GroupSid).
        private static string Children(string tree, string appID)
        {
            XmlNode app = Root(tree).SelectSingleNode("RepoGroup/RepoGroup[@GroupSid='" + appID + "']");
            Assert.Equal("Application", XMLQuery.GetAttribute(app, "isEditable"));
            string names = string.Empty;
            foreach (XmlNode child in app.SelectNodes("RepoGroup"))
            {
                Assert.Equal(appID, XMLQuery.GetAttribute(child, "SAAPPID"));
                names += "|" + XMLQuery.GetAttribute(child, "GroupSid");
            }
            return names;
        }

        // AdmManageApp.LoadGroupSecurity: the repository, its applications, and the groups and
        // users each holds.
        [Fact]
        public void TheSecurityTreeShowsEachApplicationsGroupsAndUsers()
        {
            Data();
            ResponseReader tree = Send(Request(PrototypeModules.ADM, PrototypeAction.SELECT, "DELAPPPUB"), PrototypeModules.General, PrototypeAction.Read);
            Assert.True(tree.IsSuccess, tree.ErrorMessage);
            Assert.Equal("Main", XMLQuery.GetAttribute(Root(tree.Response).ChildNodes[0], "GroupSid"));
            Assert.Equal("|Team A|Team B|jdoe", Children(tree.Response, "A1"));
            Assert.Equal("|Team A", Children(tree.Response, "A2"));
        }

        // DlgApplySecurity.GetJSONForSecurity: A1 given group G2 and the user; the reply is the
        // tree the window redraws. A1's other group goes, A2 keeps it.
        [Fact]
        public void ApplyingSecurityReplacesTheApplicationsGroupsAndUsers()
        {
            IDatabase ds = Data();
            ResponseReader saved = Send(Request(PrototypeModules.ADMIN, PrototypeAction.SECURITY, "LoadSecurity", "isSecurityChecked", "True",
                "UnSelectedGroupCount", "1", "UnSelectedPageCount", "1", "CreatedPagesCount", "1", "PageCode0", "G2", "CreatedPageCode0", "U2", "GroupCode0", "A1"),
                PrototypeModules.Admin, PrototypeAction.Read);
            Assert.True(saved.IsSuccess, saved.ErrorMessage);
            Assert.Equal("|Team B|jdoe", Children(saved.Response, "A1"));
            Assert.Equal("|Team A", Children(saved.Response, "A2"));
            Assert.True(new DSApplication(ds).LoadRecord("A1").IsAllowRule);
        }
    }
}
