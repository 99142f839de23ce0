using System;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Data.SysUser;

/// <summary>
/// One row of the audit trail, read from one event node of the audit event list. The grid builds
/// its columns from the public properties; the event id is kept apart to fetch the row's details.
/// </summary>
public sealed class AuditEntry
{
    private string _EventId;

    public AuditEntry(XmlNode node)
    {
        _EventId = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVENT_ID);
        UserName = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_USER_NAME);
        Action = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION);
        EntityType = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_NODE_EVENT);
        EntityName = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ENTITY_NAME);
        Comments = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_COMMENTS);
        Status = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_STATUS);
        Module = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_MODULE);
        IpAddress = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION);
        Time = TextOption.ParseTimeStampFromStringToLocalDS(XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_END_DT));
    }

    public string GetPunchId()
    {
        return _EventId;
    }

    public DateTime? Time { get; set; }
    public string UserName { get; set; }
    public string Action { get; set; }
    public string EntityType { get; set; }
    public string EntityName { get; set; }
    public string Comments { get; set; }
    public string Status { get; set; }
    public string Module { get; set; }
    public string IpAddress { get; set; }
}
