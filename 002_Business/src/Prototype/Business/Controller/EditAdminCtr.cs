using System;
using System.Collections.Generic;
using Prototype.Business.Model.Transport;
using Prototype.Data.SysUser;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Events;

namespace Prototype.Business.Controller
{
    /// <summary>
    /// Handles the administrative update events (Admin/Update): setting a user account inactive,
    /// saving the general system settings, saving a product family or an indication.
    /// </summary>
    public class EditAdminCtr : IRequestProcessor
    {
        /// <summary>The general system settings AdmGenSettings reads and saves, kept in one category of Sys_PROP.</summary>
        private const string GEN_SYS_SETTINGS = "GenSysSettings";
        private static readonly string[] GenSysSettingNames = { "HasPC", "HasOS", "HasDriver", "HasMemory", "HasDisk", "HasRAID",
            "UseSDF_InMS", "PCPollingTimeInMinute", "OSDiskVolumeFullAlert", "OSTemperatureAlert", "RAIDPollingTimeInHour",
            "IOTAvailabilityPollingTimeInHour", "IOTAvailabilityFailureCount", "LoggingTimeInHour", "TimeZone", "TimeZoneLog", "DataFormat" };

        /// <summary>
        /// The saved general settings as the property XML AdmGenSettings reads under "FilePath".
        /// </summary>
        public static void SetGenSysSettings(RequestReader request)
        {
            XMLPropertyWriter properties = new XMLPropertyWriter();
            List<DSSettings> settings = new DSSettings(request.DatastoreDB).LoadAllSettings();
            for (int i = 0; i < settings.Count; i++)
            {
                if (TextOption.TextEquals(settings[i].Category, GEN_SYS_SETTINGS))
                {
                    properties.AddProperty(settings[i].PropName, settings[i].PropValue);
                }
            }
            request.Response.SetProperty("FilePath", properties.GetXMLString());
        }

        /// <summary>
        /// Replaces the general settings with those sent and answers them as read back.
        /// </summary>
        private void SaveGenSysSettings(RequestReader request)
        {
            DSSettings dss = new DSSettings(request.DatastoreDB);
            try
            {
                request.DatastoreDB.StartTransaction();
                dss.DeleteCatogoryEntries(GEN_SYS_SETTINGS);
                for (int i = 0; i < GenSysSettingNames.Length; i++)
                {
                    dss.InsertRecord(GenSysSettingNames[i], request.GetAttributeValue(GenSysSettingNames[i]), GEN_SYS_SETTINGS, request.session.UserName);
                }
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                request.DatastoreDB.RollbackTransaction();
                throw;
            }
            SetGenSysSettings(request);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        public void ProcessRequest(RequestReader request)
        {
            string eName = request.eventName;

            if (TextOption.TextEquals(eName, TextPhrasesIndex.ADMIN_EVENT_INACTIVATE_USER))
            {
                InactivateUser(request);
                return;
            }
            if (TextOption.TextEquals(eName, "SaveGenSysSettingsInXML"))
            {
                SaveGenSysSettings(request);
                return;
            }
            if (TextOption.TextEquals(eName, StringTable.GetString(-20668941)))
            {
                SaveProductFamily(request);
                return;
            }
            if (TextOption.TextEquals(eName, StringTable.GetString(-20669238)))
            {
                SaveIndication(request);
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

        /// <summary>
        /// Adds a product family under a new id, or renames the one sent, as the navigation
        /// product family dialog asks; the id goes back under the dialog's id key.
        /// </summary>
        private void SaveProductFamily(RequestReader request)
        {
            string pfID = request.GetAttributeValue(StringTable.GetString(-20668970));
            string pfName = request.GetAttributeValue(StringTable.GetString(-20668966));
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue(StringTable.GetString(-20675432)), StringTable.GetString(-20649621));
            DSProductFamily dsp = new DSProductFamily(request.DatastoreDB);

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                if (isAdd)
                {
                    pfID = TextOption.Get34BitGUID();
                    rdx = dsp.InsertRecord(pfID, pfName, request.session.UserName);
                }
                else
                {
                    rdx = dsp.EditRecord(pfID, pfName, request.session.UserName);
                }
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                request.DatastoreDB.RollbackTransaction();
                throw;
            }

            request.Response.SetProperty(StringTable.GetString(-20675367), pfID);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }

        /// <summary>
        /// Adds an indication under a new id, or renames the one sent, and maps it to the products
        /// sent in place of those it had; the id goes back under the dialog's id key.
        /// </summary>
        private void SaveIndication(RequestReader request)
        {
            string indID = request.GetAttributeValue(StringTable.GetString(-20669140));
            string indName = request.GetAttributeValue(StringTable.GetString(-20669167));
            bool isAdd = TextOption.TextEquals(request.GetAttributeValue(StringTable.GetString(-20675432)), StringTable.GetString(-20649621));
            int count = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.GetString(-20669065)));
            DSIndication dsi = new DSIndication(request.DatastoreDB);
            DSProductMembers members = new DSProductMembers(request.DatastoreDB);

            int rdx = 0;
            try
            {
                request.DatastoreDB.StartTransaction();
                if (isAdd)
                {
                    indID = TextOption.Get34BitGUID();
                    rdx = dsi.InsertRecord(indID, indName, request.session.UserName);
                }
                else
                {
                    rdx = dsi.EditRecord(indID, indName, request.session.UserName);
                    members.DeleteByIndicationID(indID);
                }
                for (int i = 0; i < count; i++)
                {
                    members.InsertRecord(request.GetAttributeValue(StringTable.GetString(-20669184) + i.ToString()), indID, request.session.UserName);
                }
                request.DatastoreDB.CommitTransaction();
            }
            catch (Exception)
            {
                request.DatastoreDB.RollbackTransaction();
                throw;
            }

            request.Response.SetProperty(StringTable.GetString(-20675367), indID);
            request.Response.SetRecordsAffected(rdx);
            request.Response.SetStatusAsSuccess(string.Empty);
        }
    }
}
