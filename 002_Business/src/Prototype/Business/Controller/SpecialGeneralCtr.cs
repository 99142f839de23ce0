/*
 * Handles the session user's discussion-message events and saving a product, choosing the branch
 * by comparing the event name with TextOption.TextEquals. Each message branch builds a fresh data
 * object over request.DatastoreDB and keys its reads or writes by request.session.UserID.
 * SaveProduct writes the product row and its family-member rows inside one transaction, so the two
 * change together or not at all.
 */
using System;

using Prototype.Business;
using Prototype.Business.Model;
using Prototype.Data;
using Prototype.Data.SysUser;
using Prototype.Business.Util;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Routes discussion-message events for the current session user, which read or write
    /// messages keyed by session UserID, and saves a product.
    /// </summary>
    public class SpecialGeneralCtr : IRequestProcessor
    {
        public SpecialGeneralCtr()
        {
        }

        #region IRequestProcessor Members

        public void ProcessRequest(RequestReader request)
        {
            string eventName = request.eventName;

            // CountUnreadMessages returns the article count and fills the issue count through its
            // out parameter, and both go back as string properties.
            if (TextOption.TextEquals(eventName, "get_today_discussion"))
            {
                MessageRepository sysgendocDL = new MessageRepository(request.DatastoreDB);
                int GenDocIssueNum;
                int GenDocArticleNum;
                GenDocArticleNum = sysgendocDL.CountUnreadMessages(request.session.UserID, out GenDocIssueNum);
                request.Response.SetProperty("GenDocArticleNum", GenDocArticleNum.ToString());
                request.Response.SetProperty("GenDocIssueNum", GenDocIssueNum.ToString());
                request.Response.SetStatusAsSuccess(String.Empty);
            }

            else if (TextOption.TextEquals(eventName, "用戶手動刷新"))
            {
                MessageRepository sysgendocDL = new MessageRepository(request.DatastoreDB);
                string messagesXml = sysgendocDL.ExportMessagesAsXml(request.session.UserID);
                // The exported XML travels as the success status text, not as a property.
                request.Response.SetStatusAsSuccess(messagesXml);
            }
            else if (TextOption.TextEquals(eventName, "Update read status"))
            {
                // The ID attribute picks the one message that is marked read for this user.
                new DSMessageUser(request.DatastoreDB).UpdateReadStatus(request.GetAttributeValue("ID"), request.session.UserID);
                request.Response.SetStatusAsSuccess(String.Empty);
            }
            else if (TextOption.TextEquals(eventName, "add_general_user"))
            {
                string lastMessage = request.GetAttributeValue("lastMessage");
                MessageRepository sysgendocDL = new MessageRepository(request.DatastoreDB);
                sysgendocDL.InsertMessage(lastMessage, request.session.UserID, request.session.UserName);
                request.Response.SetStatusAsSuccess(String.Empty);
            }
            else if (TextOption.TextEquals(eventName, "RegProduct"))
            {
                SaveProduct(request);
            }
            else
            {
                // Any other event name throws, and this method sets no response status for it.
                throw (new Exception("Unrecognized event for special general document event."));
            }
        }

        #endregion

        /// <summary>
        /// Adds a product under a new id, or renames the one sent, and puts it in the product
        /// families sent in place of those it had; the id goes back as the family and indication
        /// dialogs read theirs.
        /// </summary>
        private void SaveProduct(RequestReader request)
        {
            string prodID = request.GetAttributeValue("ProdID");
            string prodName = request.GetAttributeValue("Name");
            // Any AddEdit value that TextEquals does not match with "Add" takes the edit path and
            // keeps the ProdID that was sent.
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue("AddEdit"), "Add");
            // VendorCount sets how many numbered attributes the loop reads; 3 reads Vendor0,
            // Vendor1 and Vendor2, and 0 reads none.
            int count = TextOption.GetIntFromText(request.GetAttributeValue("VendorCount"));
            DSProduct dsp = new DSProduct(request.DatastoreDB);
            DSProductFamilyMembers members = new DSProductFamilyMembers(request.DatastoreDB);

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                if (isAdd)
                {
                    // On add, a newly generated id replaces any ProdID that was sent.
                    prodID = TextOption.Get34BitGUID();
                    rdx = dsp.InsertRecord(prodID, prodName, request.session.UserName);
                }
                else
                {
                    rdx = dsp.EditRecord(prodID, prodName, request.session.UserName);
                    // Old memberships are deleted before the loop inserts the ones sent, so on
                    // edit with a count of 0 the product ends with no families.
                    members.DeleteByProductID(prodID);
                }
                for (int i = 0; i < count; i++)
                {
                    members.InsertRecord(request.GetAttributeValue("Vendor" + i.ToString()), prodID, request.session.UserName);
                }
                // Commit runs only after every insert; any exception rolls back and is rethrown,
                // so no success status is set.
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                request.DatastoreDB.RollbackTransaction();
                throw;
            }

            request.Response.SetProperty(StringTable.GetString(-20675367), prodID);
            // rdx is only the count returned by the product insert or edit, not by the member
            // inserts.
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(String.Empty);
        }
    }
}
