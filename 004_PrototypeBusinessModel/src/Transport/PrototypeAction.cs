namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// The actions RequestProcessor dispatches. The other names are the ones callers use for the
    /// same action; RequestMapping writes each under its action's name.
    /// </summary>
    public enum PrototypeAction
    {
        New,
        Update,
        Read,
        Process,
        Delete,
        Special,

        ADD = New,
        BulkCreateUserList = New,
        BulkKCACreate = New,
        Create = New,
        ManageUser = New,
        POST = New,
        SetSupplyChainPartnersGroup = New,
        Validate = New,

        EDIT = Update,
        Edit = Update,
        _Update = Update,
        Action2 = Update,
        ADD_SEQUENCE = Update,
        Save = Update,
        save = Update,
        SaveGenSysSettingsInXML = Update,
        SUBMIT = Update,
        TDV_EMAIL = Update,
        UpdateData = Update,
        Write = Update,

        READ = Read,
        _Create = Read,
        ACTION_INFO_COMPANIES = Read,
        Adm_Client_Firewall_Setting = Read,
        Browse = Read,
        ExistingSubmissionTemplate = Read,
        ExportSeqReqData = Read,
        Fetch = Read,
        GET = Read,
        GetAdmIndProd = Read,
        GetBulkUserTemplateProperties = Read,
        GetLocalCopyList = Read,
        InitializeMessage = Read,
        List = Read,
        LOAD_DETAILS = Read,
        MODIFY = Read,
        ReadGenSysSettingsInXML = Read,
        Report = Read,
        REST_ADMIN_REPO_DATA_GET = Read,
        Search = Read,
        SECURITY = Read,
        SELECT = Read,
        TestConnect = Read,

        PROCESS = Process,
        ACTION_INFO_COMPANIES_RECORD = Process,

        DELETE = Delete,
        _Delete = Delete,
        DeleteMessage = Delete,
        DelExistingProduct = Delete,
        REST_ADMIN_REPO_DATA_DELETE = Delete,

        SPECIAL = Special,
        DO = Special,
        Execute = Special,
        FETCH = Special,
        Get = Special,
        GetTOCForTargetSeq = Special,
        Load = Special,
        RefreshMessage = Special,
        SAVE = Special,
        WORK = Special
    }
}
