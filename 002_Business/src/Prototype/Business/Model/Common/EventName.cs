using System;

namespace Prototype.Business.Model.Common
{
    /// <summary>
    /// Event names the general, config and publisher controllers switch on.
    /// </summary>
    public static class EventName
    {
        public const string APP_SEARCH_GET = "APP_SEARCH_GET";
        public const string LOAD_ADD_TO_FAVOURITES = "可發訊息清單";
        public const string LOAD_ADMIN = "GETSECFORADMIN";
        public const string LOAD_DELETE_TO_FAVOURITES = "Delete Favourites";
        public const string LOAD_EDIT_TO_FAV = "ModifyFavourite";
        public const string LOAD_FAVOURITES = "View Favourites";
        public static readonly string LOAD_FIND_APPLICATION = StringTable.Write(-20664697);
        public const string LOAD_FIND_APPLICATION_REQUEST = "LOAD_FIND_APPLICATION_REQUEST";
        public const string LOAD_FIND_DATASTORE = "browseapp";
        public const string LOAD_FULL_NAV = "LOAD_FULL_NAV";
        public static readonly string LOAD_HOME = StringTable.GetString(-20645378);
        public const string LOAD_METADATA = "Create sequence control settings";
        public const string LOAD_MNG_DATASTORE_FORM = "LOAD_MNG_DATASTORE_FORM";
        public const string LOAD_OPEN_MNG = "LOAD_OPEN_MNG";
        public const string LOAD_OPEN_MNG_REQ = "SEQ_BY_SEQUENCE";
        public const string LOAD_RAPID_NAV = "UPDGRPBLOCK";
        public static readonly string LOAD_RECENT = StringTable.aip(-20705639);
        public const string LOAD_SEQUENCE_DUPLICATE_INFO = "LOAD_SEQUENCE_DUPLICATE_INFO";
        public const string LOAD_STATISTICAL_DATA = "LOAD_STATISTICAL_DATA";
        public const string eName001 = "eName001";
        public const string eName002 = "eName002";
        public const string eName003 = "SaveForOption";
        public const string eName005 = "SaveNew";
        public const string eName006 = "SaveOne";
        public const string eName007 = "SaveNewCredentialData";
        public const string eName008 = "SaveOneCredentialData";
        public const string eName017 = "eName017";
        public static readonly string eName018 = StringTable.aip(-20704537);
        public const string eName019 = "eName019";
    }
}
