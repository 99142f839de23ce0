using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Data.SysUser;

/// <summary>
/// One changed value of an audit event: the setting, its old value and its new value.
/// </summary>
public sealed class AuditDetail
{
    public AuditDetail(XmlNode node)
    {
        Setting = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_DOMAIN);
        OldValue = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_FROM_VALUE);
        NewValue = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVTDET_CONFIG_TO_VALUE);
    }

    public string Setting { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
}
