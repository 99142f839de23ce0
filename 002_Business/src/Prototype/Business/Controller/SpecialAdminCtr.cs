/*
 * Handles special administrative requests by checking the request's event name; CatalogApplication
 * is the only event it accepts, and any other event raises an exception.
 */
using System;

using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;

namespace Prototype.Business.Controller
{
    public class SpecialAdminCtr : IRequestProcessor
    {
        public SpecialAdminCtr()
        {
        }

        public void ProcessRequest( RequestReader request )
        {
            string activity = null;
            string eventName = request.eventName;
            if( TextOption.TextEquals( eventName, Constants.Events.Event.CatalogApplication ) )
            {
                activity = Constants.Events.Event.CatalogApplication;
            }
            else
            {
                // Any event other than CatalogApplication ends processing here with an exception
                // carrying the missing-event message.
                throw new Exception( Constants.ServiceMessages.RequestMissingEventAttribute );
            }
        }
    } // class
} // ns
