using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Request items, response keys and status texts shared by the controllers.
    /// </summary>
    public static class Constants
    {
        public const string FAIL_VALUE = "False";
        public const string NEW_LINE = "\r\n";
        public const string SUCCESS_VALUE = "True";
        public static class Attributes
        {
            public static readonly string ApplicationFolder = StringTable.GetString(-20686821);
            public static readonly string ApplicationId = StringTable.aip(-20645538);
            public static readonly string SequenceNumber = StringTable.aip(-20662676);
        }
        public static class QueryResult
        {
            public const string ApplicationDirectory = "ApplicationDirectory";
            public const string ApplicationProduct = "ApplicationProduct";
            public const string ApplicationSubType = "ApplicationSubType";
            public const string ApplicationType = "ApplicationType";
            public const string DirectoryPath = "DirectoryPath";
            public const string IndicationID = "IndicationID";
            public const string IsActive = "IsActive";
            public const string ProductID = "ProductID";
            public const string ProvidingFile = "ProvidingFile";
            public const string Region = "Region";
            public const string RepositoryDirectory = "RepositoryDirectory";
            public const string RepositoryID = "RepositoryID";
            public const string RepositoryName = "RepositoryName";
            public const string SequenceDirectory = "SequenceDirectory";
            public const string SequenceNumber = "SequenceNumber";
        }
        public static class General
        {
            public const string IndicatorTrue = "True";
        }
        public static class Events
        {
            public static class Event
            {
                public const string CatalogApplication = "CatalogApplication";
            }
        }
        public static class ServiceMessages
        {
            public const string RequestMissingEventAttribute = "RequestMissingEventAttribute";
        }
        public static class Status
        {
            public static class Code
            {
                public const string General = "General";
            }
            public static class Text
            {
                public const string ApplicationDirectoryNotFound = "ApplicationDirectoryNotFound";
                public const string BadApplication = "BadApplication";
                public const string BadRepository = "BadRepository";
                public const string InactiveApplication = "InactiveApplication";
                public const string RepositoryDirectoryMissing = "RepositoryDirectoryMissing";
                public const string SequenceDirectoryNotFound = "SequenceDirectoryNotFound";
            }
        }
    }
}
