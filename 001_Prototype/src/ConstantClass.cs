namespace Prototype.Business.Model.Reporting
{
    /// <summary>
    /// Texts and values of the CH 1.3 sequence step.
    /// </summary>
    public static class ConstantClass
    {
        // values
        public const string TEXT_ZERO_NUM = "0";
        public const string TEXT_NULL_OBJECT = "NULL";
        public const string TEXT_ALERT_LABEL = "Alert";
        public const string TEXT_WARNING_LABEL = "Warning";
        public const string TEXT_LOW_OOS_LABEL = "Low OOS";
        public const string TEXT_HIGH_OOS_LABEL = "High OOS";

        // messages
        public const string INFO_SAVE_SUCCESS = "The sequence was created.";
        public const string INFO_DELETE_ITEM_BEGIN = "Remove ";
        public const string INFO_DELETE_ITEM_END = "?";
        public const string ERROR_PLEASE_KEYIN_STRENGTH = "Please enter the reference identification.";
        public const string ERROR_PLEASE_KEYIN_BATCH = "Please enter the sequence number.";
        public const string ERROR_PLEASE_SELECT_GALENIC = "Please select the dosage form.";
        public const string ERROR_PLEASE_KEYIN_PRODUCT_CODE = "Please enter the product.";
        public const string ERROR_PLEASE_KEYIN_LOT = "Please enter the batch.";
        public const string ERROR_PLEASE_KEYIN_EXPIRY = "Please enter the expiry.";
        public const string ERROR_PLEASE_KEYIN_CELL_NUMBER_TARGET = "Please enter the target value.";
        public const string ERROR_PLEASE_KEYIN_CELL_NUMBER_12_MONTHS = "Please enter the 12 to 18 months value.";
        public const string ERROR_PLEASE_KEYIN_CELL_NUMBER_6_MONTHS = "Please enter the 9 months value.";
        public const string ERROR_PLEASE_KEYIN_CELL_NUMBER_3_MONTHS = "Please enter the 0 to 3 months value.";
        public const string ERROR_PLEASE_KEYIN_NOTE = "Please enter a note.";
        public const string ERROR_PLEASE_KEYIN_DATE_EXPIRY = "Please enter the expiry date.";
    }
}
