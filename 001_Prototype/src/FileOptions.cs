namespace Prototype.Business.Model.Code.PasswordGeneration
{
    /// <summary>
    /// The separator between the folders of a path as the application dialogs show it
    /// ("repo/apps/name").
    /// </summary>
    public static class FileOptions
    {
        public const char FileCommandDirectorySeparatorCharacter = '/';
    }
}
