using System;

namespace Prototype.Business.Config
{
    /// <summary>
    /// Message codes of the configuration read requests and their texts.
    /// </summary>
    public static class QMsgConstants
    {
        public const string MSG_00103 = "MSG_00103";
        public const string MSG_00106 = "MSG_00106";

        /// <summary>
        /// The text of a message code; an unknown code is returned as it is.
        /// </summary>
        public static string GetMsg(string msgCode)
        {
            if (msgCode == MSG_00103)
                return "The configuration files could not be updated from the server.";
            if (msgCode == MSG_00106)
                return "Unknown configuration request.";
            return msgCode;
        }
    }
}
