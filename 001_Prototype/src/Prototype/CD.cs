namespace Prototype
{
    /// <summary>
    /// Names and texts of the user management and user session windows: the resource key of their
    /// date converter, the events and items of their requests, and their messages.
    /// </summary>
    public static class CD
    {
        public const string stf = "stf";

        // Events
        public const string gusr = "gusr";
        public const string gusgi = "gusgi";
        public const string grls = "grls";
        public const string gbagd = "gbagd";
        public const string gusgd = "gusgd";
        public const string gus = "gus";
        public const string gusi = "gusi";
        public const string gussm = "gussm";
        public const string glssp = "glssp";

        // Items
        public const string gusg_KeyList = "gusg_KeyList";
        public const string gusg_DataCR1 = "gusg_DataCR1";
        public const string gusg_GroupID = "gusg_GroupID";
        public const string gusg_Key = "ID";
        public const string gssm_SessionID = "gssm_SessionID";
        public const string gssm_UserName = "gssm_UserName";
        public const string gssm_ComputerName = "gssm_ComputerName";

        // Messages; a confirmation is the warning, the item's name and OnetimeResume.
        public const string NoItemToView = "Please select an item first.";
        public const string OnetimeResume = "'?";
        public const string UserRoleDel_W01 = "Do you want to delete the role '";
        public const string BAGroupDel_W01 = "Do you want to delete the business access group '";
        public const string UserGroupsDel_W01 = "Do you want to delete the user group '";
        public const string UserAccessDel_W1 = "Do you want to delete the user '";
        public const string UserAccessDel_W02 = "You cannot delete your own user account.";
        public const string UserAccessInActive_W1 = "Do you want to deactivate the user '";
        public const string UserAccessInActive_W2 = "The user has been deactivated.";
        public const string UseTerminate_W1 = "Do you want to end the session of '";
        public const string UserTerminate_W2 = "You cannot end your own session.";
        public const string UseTerminate_W3 = "Please select one session.";
    }
}
