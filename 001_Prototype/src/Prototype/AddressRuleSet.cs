using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// The data a window loads from the server and its dialogs read back: users and their roles,
/// groups and sections, the product catalogue with its name lookups, repositories, staging areas,
/// logs, sessions and the firewall address lists. Each window makes its own instance. Lookups map
/// a lower-cased, trimmed id to a name.
/// </summary>
public sealed class AddressRuleSet
{
    #region Users and groups
    private ObservableCollection<UserRecord> users = new ObservableCollection<UserRecord>();
    private ObservableCollection<SequenceGroup> userGroups = new ObservableCollection<SequenceGroup>();
    private ObservableCollection<RolePermission> userRoles = new ObservableCollection<RolePermission>();
    private ObservableCollection<SectionGroup> groups = new ObservableCollection<SectionGroup>();
    private ObservableCollection<OptionItem> userCred = new ObservableCollection<OptionItem>();
    private ObservableCollection<UserSession> userSessions = new ObservableCollection<UserSession>();

    public Dictionary<string, string> HashRoleName = new Dictionary<string, string>();
    public Dictionary<string, string> HashUserGroupName = new Dictionary<string, string>();
    public Dictionary<string, string> HashGroupName = new Dictionary<string, string>();
    public Dictionary<string, string> HashCRKey = new Dictionary<string, string>();

    public ObservableCollection<UserRecord> GF_GET_ListOf_Users() { return users; }
    public ObservableCollection<SequenceGroup> GF_GET_ListOf_UserGroups() { return userGroups; }
    public ObservableCollection<RolePermission> GF_GET_ListOf_UserRoles() { return userRoles; }
    public ObservableCollection<SectionGroup> GF_GET_ListOf_Groups() { return groups; }
    public ObservableCollection<OptionItem> GF_GET_ListOf_UserCred() { return userCred; }
    public ObservableCollection<UserSession> GF_GET_ListOf_UserSessions() { return userSessions; }
    #endregion

    #region Catalogue, repositories and staging areas
    private ObservableCollection<NamedItem> namedItems = new ObservableCollection<NamedItem>();
    private ObservableCollection<PFMember> members = new ObservableCollection<PFMember>();
    private ObservableCollection<MemberProduct> products = new ObservableCollection<MemberProduct>();
    private ObservableCollection<RepositoryInfo> repositories = new ObservableCollection<RepositoryInfo>();
    private ObservableCollection<StagingItem> stagingItems = new ObservableCollection<StagingItem>();
    private ObservableCollection<ApplicationItem> applicationItems = new ObservableCollection<ApplicationItem>();
    private ObservableCollection<LookupItem> lookupItems = new ObservableCollection<LookupItem>();
    private ObservableCollection<SequenceInfo> sequenceEntries = new ObservableCollection<SequenceInfo>();
    private ObservableCollection<AppCache> treeItems = new ObservableCollection<AppCache>();
    private ObservableCollection<AppCache> reportNodes = new ObservableCollection<AppCache>();
    private ObservableCollection<SecurityLogEntry> securityLogs = new ObservableCollection<SecurityLogEntry>();

    public Dictionary<string, string> NamedItemNames = new Dictionary<string, string>();
    public Dictionary<string, string> MemberNames = new Dictionary<string, string>();
    public Dictionary<string, string> ProductNames = new Dictionary<string, string>();
    public Dictionary<string, string> RepositoryNames = new Dictionary<string, string>();

    public ObservableCollection<NamedItem> GetNamedItems() { return namedItems; }
    public ObservableCollection<PFMember> GetMembers() { return members; }
    public ObservableCollection<MemberProduct> GetProducts() { return products; }
    public ObservableCollection<RepositoryInfo> GetRepositories() { return repositories; }
    public ObservableCollection<StagingItem> GetAdminDepotList() { return stagingItems; }
    public ObservableCollection<ApplicationItem> GetApplicationItems() { return applicationItems; }
    public ObservableCollection<LookupItem> GetLookupItems() { return lookupItems; }
    public ObservableCollection<SequenceInfo> GetSequenceEntries() { return sequenceEntries; }
    public ObservableCollection<AppCache> GetTreeItems() { return treeItems; }
    public ObservableCollection<AppCache> GetReportNodes() { return reportNodes; }
    public ObservableCollection<SecurityLogEntry> GetSecurityLogList() { return securityLogs; }
    public ObservableCollection<AttributeRow> GetModeTypes() { return new DocumentLauncher().BuildMenuItems(); }
    #endregion

    #region Names the item classes look up
    // Section group id to group name, and section key to section text, as filled by the user
    // management window.
    public Dictionary<string, string> RoleDictionary { get { return HashGroupName; } }
    public Dictionary<string, string> PanesById { get { return HashCRKey; } }
    public ObservableCollection<OptionItem> PaneKeyTextCollection() { return userCred; }
    // Product family, product, indication and repository id to name.
    public Dictionary<string, string> NavTextByNav1NameLower { get { return NamedItemNames; } }
    public Dictionary<string, string> NavTextByNav2NameLower { get { return MemberNames; } }
    public Dictionary<string, string> NavTextByNav3NameLower { get { return ProductNames; } }
    public Dictionary<string, string> NavTextByAppNameLower { get { return RepositoryNames; } }
    #endregion

    #region Firewall
    private ObservableCollection<string> inboundAddresses = new ObservableCollection<string>();
    private ObservableCollection<string> outboundAddresses = new ObservableCollection<string>();
    private bool enabled = false;
    private AddressRuleSet original = null;

    public ObservableCollection<string> InboundAddresses() { return inboundAddresses; }
    public ObservableCollection<string> OutboundAddresses() { return outboundAddresses; }
    public bool IsEnabled() { return enabled; }
    public void SetEnabled(bool value) { enabled = value; }

    /// <summary>
    /// The last copy read from the server, against which edits are compared; made by Load.
    /// </summary>
    public AddressRuleSet Original() { return original; }

    public void Load()
    {
        inboundAddresses.Clear();
        outboundAddresses.Clear();
        enabled = false;
        original = new AddressRuleSet();
    }
    #endregion

    /// <summary>
    /// Empties every list and lookup, so a window starts from an empty model.
    /// </summary>
    public void ClearAll()
    {
        users.Clear();
        userGroups.Clear();
        userRoles.Clear();
        groups.Clear();
        userCred.Clear();
        userSessions.Clear();
        HashRoleName.Clear();
        HashUserGroupName.Clear();
        HashGroupName.Clear();
        HashCRKey.Clear();
        namedItems.Clear();
        members.Clear();
        products.Clear();
        repositories.Clear();
        stagingItems.Clear();
        applicationItems.Clear();
        lookupItems.Clear();
        sequenceEntries.Clear();
        treeItems.Clear();
        reportNodes.Clear();
        securityLogs.Clear();
        NamedItemNames.Clear();
        MemberNames.Clear();
        ProductNames.Clear();
        RepositoryNames.Clear();
        inboundAddresses.Clear();
        outboundAddresses.Clear();
    }
}
