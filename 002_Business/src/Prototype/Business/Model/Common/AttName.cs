using System;

namespace Prototype.Business.Model.Common
{
    /// <summary>
    /// Request items of the datastore and mail settings requests of the config process controller.
    /// </summary>
    public static class AttName
    {
        public const string fDid = "Id";
        public const string fDname = "Number";
        public const string fDpath = "CorporateName";
        public const string fDpubid = "LastCompanyNumber";
        public const string fDpwdhash = "LastUsedNumber";
        public const string fDpwdsalt = "LastCompanyNumberSizes";
        public const string fDtype = "AliasUpperCase";
        public const string fDuname = "LastUsedNumberSizes";
        public const string fSsmtpusersetting = "UserName";
        public const string fSsmtpuser = "UserName";
        public const string fSsmtpssl = "Admin";
        public const string fSmailenabled = "Credentials";
        public const string fSsmtphost = "FirstName";
        public const string fSsmtpport = "LastName";
        public const string fSsmtpportsetting = "LastName";
        public const string fSmailenabledsetting = "Credentials";
        public const string fSsmtphostsetting = "FirstName";
        public const string fSsmtpsslsetting = "Admin";
        public const string fSsmtppassword = "UserPassword";
    }
}
