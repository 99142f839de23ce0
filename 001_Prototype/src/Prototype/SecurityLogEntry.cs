using System;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Data.SysUser;

/// <summary>
/// One row of the security log window, read from one event node of the security log list. The
/// grid builds its columns from the public properties.
/// </summary>
public sealed class SecurityLogEntry
{
    public SecurityLogEntry(XmlNode node)
    {
        UserName = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_USER_NAME);
        Action = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_ACTION);
        Comments = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_COMMENTS);
        MachineId = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_USER_SYSTEMID);
        IpAddress = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION);
        Time = TextOption.ParseTimeStampFromStringToLocalDS(XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_STATUS_END_DT));
    }

    public DateTime? Time { get; set; }
    public string UserName { get; set; }
    public string Action { get; set; }
    public string Comments { get; set; }
    public string MachineId { get; set; }
    public string IpAddress { get; set; }
}
