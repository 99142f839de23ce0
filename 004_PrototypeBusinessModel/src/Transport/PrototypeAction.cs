namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// The actions RequestProcessor dispatches. The other names are the ones callers use for the
    /// same action; RequestMapping writes each under its action's name.
    /// </summary>
    public enum PrototypeAction
    {
        New,
        Update,
        Read,
        Process,
        Delete,
        Special,

        ADD = New,
        EDIT = Update,
        READ = Read,
        PROCESS = Process,
        DELETE = Delete,
        SPECIAL = Special
    }
}
