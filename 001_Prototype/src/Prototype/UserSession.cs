using System;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Data.SysUser;

/// <summary>
/// One signed-in session row of the user session window, read from one activity node of the
/// session list.
/// </summary>
public sealed class UserSession : INotifyPropertyChanged
{
    private string _UserId;
    private string _UserName;
    private string _ComputerName;
    private DateTime? _SessionDate;

    public UserSession(XmlNode node)
    {
        _UserId = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_USER_ID);
        _UserName = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_USER_NAME);
        _ComputerName = XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_LOCATION);
        _SessionDate = TextOption.ParseTimeStampFromStringToLocalDS(XMLQuery.GetAttribute(node, DatastoreSessionSettings.RESP_ATTR_EVT_LOGIN_DT));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string GetUserId()
    {
        return _UserId;
    }

    public string GetComputerName()
    {
        return _ComputerName;
    }

    public string UserName
    {
        get { return _UserName; }
        set { _UserName = value; NotifyPropertyChanged("UserName"); }
    }

    public DateTime? SessionDate
    {
        get { return _SessionDate; }
        set { _SessionDate = value; NotifyPropertyChanged("SessionDate"); }
    }

    private void NotifyPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
