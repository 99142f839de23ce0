#pragma warning disable 1591

namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// Constants of the client's start and upgrade: the executable relative to the application's
    /// base folder, the files that keep the checksums of the unpacked config and document
    /// archives, and the upgrade's files.
    /// </summary>
    public partial class GlobalConstants
    {
        public const string REL_PATH_EXECUTABLE = "Prototype.exe";
        public const string MD5_CLIENT_FILE = "ConfigArchive.md5";
        public const string MD5_FILE_DOCS = "DocArchive.md5";
        public const string FILENAME_SUPPORTEDVERSIONSXML = "SupportedVersions.xml";
        public const string FILENAME_UPDATEEXE = "Updater.exe";
    }
}
