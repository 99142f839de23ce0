namespace Prototype
{
    /// <summary>
    /// Names and values of the data store and mail requests of the system administration window.
    /// TAG_* name request items and reply attributes, KEY_* name the stored mail settings, and
    /// VALUE_* are the flag values sent and read.
    /// </summary>
    public static class Tags
    {
        // Events; the save events are followed by TAG_CREDENTIAL_DATA or by nothing.
        public const string TAG_BASE = "Base";
        public const string TAG_SAVE_NEW = "SaveNew";
        public const string TAG_SAVE_ONE = "SaveOne";
        public const string TAG_SAVE_FOR_OPTION = "SaveForOption";
        public const string TAG_CREDENTIAL_DATA = "CredentialData";

        // Data store
        public const string TAG_ID = "Id";
        public const string TAG_NUMBER = "Number";
        public const string TAG_VALUE = "Value";
        public const string TAG_CORPORATE_NAME = "CorporateName";
        public const string TAG_ALIAS = "Alias";
        public const string TAG_ALIAS_UPPER_CASE = "AliasUpperCase";
        public const string TAG_TAX_IDENTIFIER = "TaxIdentifier";
        public const string TAG_LAST_COMPANY_NUMBER = "LastCompanyNumber";
        public const string TAG_LAST_USED_NUMBER = "LastUsedNumber";
        public const string TAG_LAST_COMPANY_NUMBER_SIZES = "LastCompanyNumberSizes";
        public const string TAG_LAST_USED_NUMBER_SIZES = "LastUsedNumberSizes";
        public const string TAG_USER = "User";
        public const string TAG_PASSWORD = "Password";

        // Mail settings
        public const string TAG_CREDENTIALS = "Credentials";
        public const string TAG_FIRST_NAME = "FirstName";
        public const string TAG_LAST_NAME = "LastName";
        public const string TAG_USER_NAME = "UserName";
        public const string TAG_USER_PASSWORD = "UserPassword";
        public const string TAG_ADMIN = "Admin";

        public const string KEY_CREDENTIALS = "Credentials";
        public const string KEY_FIRST_NAME = "FirstName";
        public const string KEY_LAST_NAME = "LastName";
        public const string KEY_USER_NAME = "UserName";
        public const string KEY_PASSWORD = "Password";
        public const string KEY_ADMIN = "Admin";

        public const string VALUE_YES = "Yes";
        public const string VALUE_NO = "No";
        public const string VALUE_TRUE = "true";
        public const string VALUE_FALSE = "false";
    }
}
