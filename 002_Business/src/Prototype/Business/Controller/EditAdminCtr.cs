using System;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Events;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Handles the administrative update events (Admin/Update): setting a user account inactive.
    /// </summary>
    public class EditAdminCtr : IRequestProcessor
    {
        public void ProcessRequest(RequestReader request)
        {
            string eName = request.eventName;

            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_INACTIVATE_USER))
            {
                InactivateUser(request);
                return;
            }

            throw new Exception(TextPhrasesIndex.ADM0_LOG_APPD_ERR_EVENT_NOT_FOUND);
        }

        /// <summary>
        /// Stores the user again with every field as loaded except the active flag.
        /// </summary>
        private void InactivateUser(RequestReader request)
        {
            string UID = request.GetAttributeValue(ReqAttrIndex.GENERIC_GID);
            DSUser dsu = new DSUser(request.DatastoreDB);
            DSUser detail = dsu.Load(UID);
            if (detail == null)
            {
                request.Response.SetStatusAsFailure(ResponseEventIndex.RES_RECORD_NOT_FOUND,
                    TextPhrasesIndex.ADM1_FAIL_RECORD_DOES_NOT_EXIST, string.Empty);
                return;
            }

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                rdx = dsu.EditRecord(detail.UserID, detail.UserName, detail.FirstName, detail.LastName, detail.Email, detail.Phone,
                    detail.Department, detail.Title, detail.Comments, false, detail.RoleID, detail.IsModulePub, detail.IsModuleVal,
                    detail.IsModuleView, request.session.UserName);
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                request.DatastoreDB.RollbackTransaction();
                throw;
            }

            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }
    }
}
