using System;

namespace Prototype.Business
{
    /// <summary>
    /// Element and attribute names of the local message file, module names of leaves, and the PDF versions a validation allows.
    /// </summary>
    public static class GlobalTags
    {
        public const string AllowedPdfVersions = "1.4,1.5,1.6,1.7";
        public const string AttributeActive = "Active";
        public const string AttributeDateCreated = "DateCreated";
        public const string AttributeEntityID = "EntityID";
        public const string AttributeEntityInfo = "EntityInfo";
        public const string AttributeEntityType = "EntityType";
        public const string AttributeIdNo = "IdNo";
        public const string AttributeMessageBody = "Body";
        public const string AttributeMessageId = "MessageID";
        public const string AttributeMessageSubject = "Subject";
        public const string AttributeMessageType = "Type";
        public const string AttributeStatus = "Status";
        public const string AttributeUser = "User";
        public const string DataSetFlagTrue = "True";
        public const string MessageNew = "New";
        public const string MessageRead = "Read";
        public const string TagMessage = "Message";
        public const string TagModule2 = "m2";
        public const string TagModule3 = "m3";
    }
}
