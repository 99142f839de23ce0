namespace Prototype
{
    /// <summary>
    /// Event and keys of the CA 2.2 sequence step.
    /// </summary>
    public static class AddSequenceProgress
    {
        public const string APP_MODULE_ID = "AddNewSequence";

        // host and first step
        public const string FIELD_USER_AUTH_ID = "appNo";
        public const string FIELD_ADDSEQ_APPTYPE = "FIELD_ADDSEQ_APPTYPE";
        public const string FIELD_ADDSEQ_PERGRP = "Att_Sequence_Number";
        public const string FIELD_ADDSEQ_SEQLBL = "FIELD_ADDSEQ_SEQLBL";
        public const string FIELD_ADDSEQ_CORRSTATUS = "FIELD_ADDSEQ_CORRSTATUS";
        public const string FIELD_ADDSEQ_ADDTLINDSTATUS = "FIELD_ADDSEQ_ADDTLINDSTATUS";
        public const string FIELD_ADDSEQ_WORKLIST_TYPE = "FIELD_ADDSEQ_WORKLIST_TYPE";
        // start of the work list flags
        public const string TAG_WORKLIST_IND = "|";

        // metadata lists
        public const string FIELD_ADDITEM_DEBLIST_INV_CNT = "FIELD_ADDITEM_DEBLIST_INV_CNT";
        public const string FIELD_ADDITEM_DEBLIST_INV_INTVAL = "FIELD_ADDITEM_DEBLIST_INV_INTVAL";
        public const string FIELD_ADDITEM_DEBLIST_INV_ITEM_ID = "FIELD_ADDITEM_DEBLIST_INV_ITEM_ID";
        public const string FIELD_ADDITEM_DEFAULT_CNT = "FIELD_ADDITEM_DEFAULT_CNT";
        public const string FIELD_ADDITEM_DEFAULT_FLAGS = "FIELD_ADDITEM_DEFAULT_FLAGS";
        public const string FIELD_ADDITEM_DEFAULT_LEVEL = "FIELD_ADDITEM_DEFAULT_LEVEL";
        public const string FIELD_ADDITEM_FILTERED_CNT = "FIELD_ADDITEM_FILTERED_CNT";
        public const string FIELD_ADDITEM_FILTERED_PATH = "FIELD_ADDITEM_FILTERED_PATH";
        public const string FIELD_ADDITEM_FILTERED_TITLE = "FIELD_ADDITEM_FILTERED_TITLE";
        public const string FIELD_ADDITEM_MAN_INV_CNT = "FIELD_ADDITEM_MAN_INV_CNT";
        public const string FIELD_ADDITEM_MAN_INV_INTVAL = "FIELD_ADDITEM_MAN_INV_INTVAL";
        public const string FIELD_ADDITEM_MAN_INV_ITEM_ID = "FIELD_ADDITEM_MAN_INV_ITEM_ID";
        public const string FIELD_ADDITEM_MAN_INV_LBLBY = "FIELD_ADDITEM_MAN_INV_LBLBY";
        public const string FIELD_ADDITEM_MAN_INV_LBLDT = "FIELD_ADDITEM_MAN_INV_LBLDT";
        public const string FIELD_ADDITEM_MAN_INV_LOCATION = "FIELD_ADDITEM_MAN_INV_LOCATION";
        public const string FIELD_ADDITEM_QC_INV_CNT = "FIELD_ADDITEM_QC_INV_CNT";
        public const string FIELD_ADDITEM_QC_INV_INTVAL = "FIELD_ADDITEM_QC_INV_INTVAL";
        public const string FIELD_ADDITEM_QC_INV_ITEM_ID = "FIELD_ADDITEM_QC_INV_ITEM_ID";
        public const string FIELD_ADDITEM_QC_INV_LBLBY = "FIELD_ADDITEM_QC_INV_LBLBY";
    }
}
