using System;

namespace Prototype.Business.Model.Common
{
    /// <summary>
    /// Request items of the datastore and mail settings requests of the config process controller.
    /// </summary>
    public static class AttName
    {
        public const string fDid = "fDid";
        public const string fDname = "fDname";
        public const string fDpath = "fDpath";
        public const string fDpubid = "location";
        public const string fDpwdhash = "file";
        public const string fDpwdsalt = "archive";
        public const string fDtype = "fDtype";
        public const string fDuname = "fDuname";
        public const string fScustomattributes = "fScustomattributes";
        public const string fSpleresult = "fSpleresult";
        public const string fSpluoperator = "fSpluoperator";
        public const string fSprefixpl = "fSprefixpl";
        public const string fSpreprefix = "fSpreprefix";
        public const string fSpreupdown = "fSpreupdown";
        public const string fSsearchperitems = "fSsearchperitems";
        public const string fSsearchresults = "fSsearchresults";
        public const string fSsearchresultscount = "fSsearchresultscount";
        public const string fSsearchresultspp = "fSsearchresultspp";
        public const string fSsufsuffix = "fSsufsuffix";
    }
}
