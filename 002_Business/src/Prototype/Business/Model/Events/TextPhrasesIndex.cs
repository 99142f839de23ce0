using System;

namespace Prototype.Business.Model.Events
{
    /// <summary>
    /// Events, audit texts and failure codes of the administration delete and update requests.
    /// </summary>
    public static class TextPhrasesIndex
    {
        public const string ADM0_FAIL_RELATED_RECORDS_EXIST = "ADM0_FAIL_RELATED_RECORDS_EXIST";
        public const string ADM0_LOG_APPD_ERR_EVENT_NOT_FOUND = "ADM0_LOG_APPD_ERR_EVENT_NOT_FOUND";
        public const string ADM0_LOG_EVM_APP = "ADM0_LOG_EVM_APP";
        public const string ADM0_LOG_EVM_A_HAS_BEEN_D = "ADM0_LOG_EVM_A_HAS_BEEN_D";
        public const string ADM0_LOG_EVM_BAG = "ADM0_LOG_EVM_BAG";
        public const string ADM0_LOG_EVM_FLD_ACTIVE = "ADM0_LOG_EVM_FLD_ACTIVE";
        public const string ADM0_LOG_EVM_FLD_APP = "ADM0_LOG_EVM_FLD_APP";
        public const string ADM0_LOG_EVM_FLD_BA_NAME = "ADM0_LOG_EVM_FLD_BA_NAME";
        public const string ADM0_LOG_EVM_FLD_COMMENTS = "ADM0_LOG_EVM_FLD_COMMENTS";
        public const string ADM0_LOG_EVM_FLD_DEPT = "ADM0_LOG_EVM_FLD_DEPT";
        public const string ADM0_LOG_EVM_FLD_DESC = "ADM0_LOG_EVM_FLD_DESC";
        public const string ADM0_LOG_EVM_FLD_EMAIL = "ADM0_LOG_EVM_FLD_EMAIL";
        public const string ADM0_LOG_EVM_FLD_FIRST_NAME = "ADM0_LOG_EVM_FLD_FIRST_NAME";
        public const string ADM0_LOG_EVM_FLD_GROUPS = "ADM0_LOG_EVM_FLD_GROUPS";
        public const string ADM0_LOG_EVM_FLD_LAST_NAME = "ADM0_LOG_EVM_FLD_LAST_NAME";
        public const string ADM0_LOG_EVM_FLD_MODULE_PUB = "ADM0_LOG_EVM_FLD_MODULE_PUB";
        public const string ADM0_LOG_EVM_FLD_MODULE_TOOLS = "ADM0_LOG_EVM_FLD_MODULE_TOOLS";
        public const string ADM0_LOG_EVM_FLD_MODULE_VAL = "ADM0_LOG_EVM_FLD_MODULE_VAL";
        public const string ADM0_LOG_EVM_FLD_MODULE_VIEW = "ADM0_LOG_EVM_FLD_MODULE_VIEW";
        public const string ADM0_LOG_EVM_FLD_NAME = "ADM0_LOG_EVM_FLD_NAME";
        public const string ADM0_LOG_EVM_FLD_NUMBER = "ADM0_LOG_EVM_FLD_NUMBER";
        public const string ADM0_LOG_EVM_FLD_PATH = "ADM0_LOG_EVM_FLD_PATH";
        public const string ADM0_LOG_EVM_FLD_PERMISSIONS = "ADM0_LOG_EVM_FLD_PERMISSIONS";
        public const string ADM0_LOG_EVM_FLD_PHONE = "ADM0_LOG_EVM_FLD_PHONE";
        public const string ADM0_LOG_EVM_FLD_PRODUCTS = "ADM0_LOG_EVM_FLD_PRODUCTS";
        public const string ADM0_LOG_EVM_FLD_P_FAMILIES = "ADM0_LOG_EVM_FLD_P_FAMILIES";
        public const string ADM0_LOG_EVM_FLD_ROLE_NAME = "ADM0_LOG_EVM_FLD_ROLE_NAME";
        public const string ADM0_LOG_EVM_FLD_SECTIONS = "ADM0_LOG_EVM_FLD_SECTIONS";
        public const string ADM0_LOG_EVM_FLD_STAGE_TYPE = "ADM0_LOG_EVM_FLD_STAGE_TYPE";
        public const string ADM0_LOG_EVM_FLD_TITLE = "ADM0_LOG_EVM_FLD_TITLE";
        public const string ADM0_LOG_EVM_IND = "ADM0_LOG_EVM_IND";
        public const string ADM0_LOG_EVM_PF = "ADM0_LOG_EVM_PF";
        public const string ADM0_LOG_EVM_PRD = "ADM0_LOG_EVM_PRD";
        public const string ADM0_LOG_EVM_REPO = "ADM0_LOG_EVM_REPO";
        public const string ADM0_LOG_EVM_RLE = "ADM0_LOG_EVM_RLE";
        public const string ADM0_LOG_EVM_STG = "ADM0_LOG_EVM_STG";
        public const string ADM0_LOG_EVM_USG = "ADM0_LOG_EVM_USG";
        public const string ADM0_LOG_EVM_USR = "ADM0_LOG_EVM_USR";
        public const string ADM1_FAIL_RECORD_DOES_NOT_EXIST = "ADM1_FAIL_RECORD_DOES_NOT_EXIST";
        public const string ADMIN_EVENT_DEL_APP = "DELETEBHAPP";
        public const string ADMIN_EVENT_DEL_INDICATION = "Delete Exs Indication ";
        public const string ADMIN_EVENT_DEL_PRODUCT = "Delete Exs Package ";
        public const string ADMIN_EVENT_DEL_P_FAMILY = "Delete Existing Product ";
        public const string ADMIN_EVENT_DEL_USER = "gus";
        public const string ADMIN_EVENT_DEL_USER_GROUP = "gusgd";
        public const string ADMIN_EVENT_DLT_BA_GROUP = "gbagd";
        public const string ADMIN_EVENT_DLT_REPO = "admrepodelete";
        public const string ADMIN_EVENT_DLT_ROLE = "grls";
        public const string ADMIN_EVENT_INACTIVATE_USER = "gusi";
        public const string ADMIN_EVENT_DLT_STAGING = "admdepotdelete";
        public const string ATRAIL_EVM_DELETED = "ATRAIL_EVM_DELETED";
    }
}
