namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// The modules RequestProcessor dispatches. The other names are the ones callers use for the
    /// same module; RequestMapping writes each under its module's name.
    /// </summary>
    public enum PrototypeModules
    {
        Admin,
        Configuration,
        General,
        Publisher,
        Validator,
        Viewer,

        ADMIN = Admin,
        Adm_Client = Admin,
        AdmGenSettings = Admin,
        Administrant = Admin,
        Administration = Admin,
        Administrator = Admin,
        ADMINISTRATOR = Admin,
        ACCOUNT = Admin,
        BOT_HUB = Admin,
        _CommonDataServices = Admin,
        ManageApp = Admin,
        RepoKCA = Admin,
        SECURITY = Admin,
        SECURITY_SETTINGS = Admin,
        SOM_Module = Admin,

        CONFIG = Configuration,
        AUTHENTICATE = Configuration,
        Authentication = Configuration,
        MODULE_SYS_ADMIN = Configuration,
        SECURITY_AUTHENTICATION = Configuration,
        System = Configuration,
        USER = Configuration,
        WINDOW = Configuration,

        GENERAL = General,
        ADM = General,
        ADMIN_MANAGE_SEQUENCE = General,
        BusinessStructure = General,
        Esb = General,
        FileSystem = General,
        generator = General,
        Module6 = General,
        PACKAGES = General,
        RepoPath = General,
        Repository = General,
        Security = General,
        SEQUENCE_MANAGER = General,
        Sequences = General,
        Sequencing = General,
        Setup = General,
        SUBMISSION = General,
        TDV_APPSTOCK = General,
        UserManagement = General,

        PUBLISHER = Publisher,
        Builder = Publisher,
        BUILDER = Publisher,
        TemplateEditor = Publisher,

        VALIDATOR = Validator,

        VIEWER = Viewer,
        ClientViewer = Viewer,
        FOLDER_MIGRATION = Viewer,
        Operation = Viewer,
        ViewerDataStore = Viewer
    }
}
