/*
 * Accepts only the "success" event, which does no work and leaves the response unchanged; every
 * other event throws "Event not supported".
 */
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using System;

namespace Prototype.Business.Controller
{
    public class AddValidatorCtr : IRequestProcessor
    {
        public AddValidatorCtr()
        {

        }

        /// <summary>
        /// Nothing is written to the response in either branch, so a caller gets either no change
        /// or the exception.
        /// </summary>
        public void ProcessRequest(RequestReader request)
        {
            // Initialize Variables
            string procStatus = null;
            string eventName = request.eventName;

            if (TextOption.TextEquals(eventName, "success"))
            {
                procStatus = "success";
            }
            else
            {
                // To prompt to user that the requested operation cannot be completed
                throw new Exception("Event not supported");
            }
        }
    }
}
