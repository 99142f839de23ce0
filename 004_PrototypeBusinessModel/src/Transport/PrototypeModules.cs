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
        CONFIG = Configuration,
        GENERAL = General,
        PUBLISHER = Publisher,
        VALIDATOR = Validator,
        VIEWER = Viewer
    }
}
