using System;

namespace Prototype.Business.Model.Entity
{
    /// <summary>
    /// Request items, attribute names and failure texts of the sequence, favourite and config edit requests.
    /// </summary>
    public static class PRNSeqCaption
    {
        public const string Att_App_ID = "appNo";
        public const string Att_App_Name = "AppName";
        public const string Att_App_Number = "AppNum";
        public const string Att_App_Region = "RegCode";
        public const string Att_Application_Unique = "Att_Application_Unique";
        public const string Att_Associated_File = "Att_Associated_File";
        public const string Att_Content_Num_Excipient = "Att_Content_Num_Excipient";
        public const string Att_Content_Num_Indication = "Att_Content_Num_Indication";
        public const string Att_Content_Num_Source_Document = "Att_Content_Num_Source_Document";
        public const string Att_Content_Num_Substance = "Att_Content_Num_Substance";
        public const string Att_Excipient = "Att_Excipient";
        public const string Att_Excipient_Name = "Att_Excipient_Name";
        public const string Att_FAV_FAVNAME = "FavouriteName";
        public const string Att_FAV_Record_ID = "KeyName";
        public const string Att_FAV_App_ID = "Key";
        public const string Att_FAV_SubNumber = "SubNum";
        public const string Att_FavName = "favName";
        public const string Att_ID = "Att_ID";
        public const string Att_Indication = "Att_Indication";
        public const string Att_Indication_Assoc_File = "Att_Indication_Assoc_File";
        public const string Att_Is_HouseKeeping = "Att_Is_HouseKeeping";
        public const string Att_Is_ReportOnly = "Att_Is_ReportOnly";
        public const string Att_Is_Unique = "Att_Is_Unique";
        public const string Att_Sequence_Data_XML = "SAR_GENERIC_RESPONSE";
        public const string Att_Sequence_Number = "Att_Sequence_Number";
        public const string Att_Source_Doc_Assoc_File = "Att_Source_Doc_Assoc_File";
        public const string Att_Source_Doc_Is_Fork = "Att_Source_Doc_Is_Fork";
        public const string Att_Source_Doc_Sub_Area = "Att_Source_Doc_Sub_Area";
        public const string Att_Source_Doc_Sub_Unit = "Att_Source_Doc_Sub_Unit";
        public const string Att_Source_Doc_Version = "Att_Source_Doc_Version";
        public const string Att_Status = "Att_Status";
        public const string Att_SubNumber = "subNo";
        public const string Att_Sub_Folder = "Att_Sub_Folder";
        public const string Att_Submission_Area = "Att_Submission_Area";
        public const string Att_Submission_Receive_Date = "Att_Submission_Receive_Date";
        public const string Att_Submission_Type = "Att_Submission_Type";
        public const string Att_Submission_Unit = "Att_Submission_Unit";
        public const string Att_Substance_Assoc_File = "Att_Substance_Assoc_File";
        public const string Att_Substance_Sub_Area = "Att_Substance_Sub_Area";
        public const string Att_Substance_Sub_Unit = "Att_Substance_Sub_Unit";
        public const string Att_Template_File = "Att_Template_File";
        public const string Err_EditConfigCtr_Error = "Err_EditConfigCtr_Error";
        public const string Err_EditConfigCtr_Error_Details = "Err_EditConfigCtr_Error_Details";
        public const string Err_EditConfigCtr_error = "Err_EditConfigCtr_error";
        public const string Err_Invalid_Event = "Err_Invalid_Event";
        public const string Err_Sequence_Records_Found = "Err_Sequence_Records_Found";
        public const string Err_Sequence_Records_Found_Detail = "Err_Sequence_Records_Found_Detail";
        public const string Tag_FAV_ITEM = "Tag_FAV_ITEM";
    }
}
