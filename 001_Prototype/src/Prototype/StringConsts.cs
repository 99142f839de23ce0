namespace Prototype
{
    /// <summary>
    /// Titles, messages and path marks of the repository path and folder name dialogs. A
    /// repository path starts with the repository's name between KeyOpenPart and KeyClosePart.
    /// </summary>
    public static class StringConsts
    {
        public const string WindowTitleBrowseNewAppRepository = "Select Repository Path";
        public const string WindowTitleEnterNewFolderName = "Enter New Folder Name";
        public const string ErrorNoRepositorySelected = "Please select a repository.";
        public const string ErrorNoFolderNameEntry = "Please enter a folder name.";
        public const string CombineRepoNameVersion = "RepoName";
        public const string KeyOpenPart = "[";
        public const string KeyClosePart = "]";
        public const string KeyClosePartSeparator = "/";
        public const string AppPathRepoAnchorToken = "/";
        public const string WindowTitleSelectTargetPath = "Select Application Path";
        public const string ErrorNoPathSelected = "Please select a path.";
    }

    /// <summary>
    /// Messages of the repository management window.
    /// </summary>
    public static class helpMessages
    {
        public const string mach1274 = "Please select an item first.";
    }

    /// <summary>
    /// Delimiter of value lists typed by the user.
    /// </summary>
    public static class StringResource
    {
        public const string ValueDelimiter = ",";
    }
}
