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
        public const string fScustomattributes = "UserName";
        public const string fSpleresult = "UserName";
        public const string fSpluoperator = "Admin";
        public const string fSprefixpl = "Credentials";
        public const string fSpreprefix = "FirstName";
        public const string fSpreupdown = "LastName";
        public const string fSsearchperitems = "LastName";
        public const string fSsearchresults = "Credentials";
        public const string fSsearchresultscount = "FirstName";
        public const string fSsearchresultspp = "Admin";
        public const string fSsufsuffix = "UserPassword";
    }
}
