namespace Prototype.Business.Model.Data
{
    /// <summary>The database engines DatabaseFactory can open.</summary>
    public enum DatabaseProvider
    {
        MicrosoftAccess
    }
}
