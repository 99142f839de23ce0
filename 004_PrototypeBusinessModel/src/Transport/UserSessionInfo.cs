namespace Prototype.Business.Model.Transport
{
    /// <summary>
    /// The session a request is made in: sent by RequestGenerator with every request and read
    /// back by RequestReader and ResponseReader.
    /// </summary>
    public class UserSessionInfo
    {
        public UserSessionInfo(string datastoreID, string userID, string userName, string machineID,
            string sessionID, string clientTypeID, bool overrideSession, string instanceID)
        {
            DatastoreID     = datastoreID;
            UserID          = userID;
            UserName        = userName;
            MachineID       = machineID;
            SessionID       = sessionID;
            ClientTypeID    = clientTypeID;
            OverrideSession = overrideSession;
            InstanceID      = instanceID;
        }

        public string DatastoreID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string MachineID { get; set; }
        public string SessionID { get; set; }
        public string ClientTypeID { get; set; }
        public bool OverrideSession { get; set; }
        public string InstanceID { get; set; }
        public string IPAddress { get; set; }
    }
}
