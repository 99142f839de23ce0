using System;

namespace Prototype.Business
{
    /// <summary>
    /// Request items, file names and module folder names of the submission clean-up.
    /// </summary>
    public static class AppParams
    {
        public const string ChangeListFileName = "index.xml";
        public const string ChecksumFileName = "index-md5.txt";
        public const string DeleteOrphanFiles = "workitemInstance";
        public const string DrPath = "/";
        public const string ItemToDelete = "-regional.xml";
        public const string ModuleFive = "m5";
        public const string ModuleFour = "m4";
        public const string ModuleOne = "m1";
        public const string ModuleSeventeen = "ModuleSeventeen";
        public const string ModuleThree = "m3";
        public const string ModuleTwo = "m2";
        public const string RemoveBackupFiles = "cartInstance";
        public const string RemoveUnWantedAttributes = "RemoveUnWantedAttributes";
        public const string RemoveUnWantedNodes = "historyLog";
        public const string UpdateAllChecksums = "processInfo";
        public const string UpdateDocHRefAndChkSum = "userProfile";
    }
}
