using System;
using Prototype.Business.Model.Operation;

namespace Prototype.Business.Model
{
    /// <summary>
    /// Attribute and request-item names of the general read requests (navigation, favourites, applications).
    /// </summary>
    public static class XmlAttributes
    {
        public const string APPNUMBER = "APPNUMBER";
        public const string AppID = "AppID";
        public static readonly string AppName = AppConstants.Application.COL_APPNAME;
        public const string AppNumber = "AppNumber";
        public const string AppPath = "AppPath";
        public static readonly string ApplicationID = AppConstants.Application.COL_APPID;
        public const string Assigned = "IsBlocked";
        public const string CID = "favId";
        public const string Checked = "Checked";
        public const string Client = "Client";
        public const string DistPath = "DistPath";
        public const string DosageXML = "DosageXML";
        public const string ECTD_APP_FOLDER = "ECTD_APP_FOLDER";
        public const string ExcipientXML = "ExcipientXML";
        public const string ICHVersions = "ICHVersions";
        public const string ID = "ID";
        public static readonly string INDICATION = AppConstants.Application.COL_INDID;
        public const string IndicationXML = "IndicationXML";
        public const string IsUserApp = "IsUserApp";
        public const string ManufacturerXML = "ManufacturerXML";
        public const string NAME = "favName";
        public const string NavSWID = "NavSWID";
        public const string NavUserApp = "NavUserApp";
        public const string PATH = "PATH";
        public const string PREFIX = "PREFIX";
        public static readonly string PRODUCT = AppConstants.Application.COL_PRODID;
        public static readonly string PRODUCT_FAMILY = AppConstants.Application.COL_PFID;
        public const string ProductXML = "ProductXML";
        public const string RECORDCOUNT = "RECORDCOUNT";
        public static readonly string REGION = AppConstants.Application.COL_REGION;
        public const string REGIONALVersions = "REGIONALVersions";
        public const string Region = "Region";
        public const string RepoID = "RepoID";
        public const string STFVersions = "STFVersions";
        public const string SWID = "SWID";
        public const string SearchText = "GroupSId";
        public const string SeqNumber = "submissionType";
        public const string SubstanceXML = "SubstanceXML";
        public const string TrackBy = "TrackBy";
        public static readonly string UID = StringTable.GetString(-20685365);
        public const string UserApp = "UserApp";
        public const string UserGrpID = "groupID";
        public const string UserID = "AdminUserId";
    }
}
