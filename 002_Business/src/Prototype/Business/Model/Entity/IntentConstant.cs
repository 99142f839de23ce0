using System;

namespace Prototype.Business.Model.Entity
{
    /// <summary>
    /// Events and request items of the message delete requests.
    /// </summary>
    public static class IntentConstant
    {
        public const string INTENT_DEL_POS = "用戶點擊全部標註為已讀";
        public const string INTENT_DEL_POS_TYPE = "用戶點擊刪除鈕";
        public const string INTENT_DEL_WORD_DOMAIN = "用戶點擊刪除全部";
        public const string REC = "ID";
        public const string REC_COUNT = "TotalCount";
    }
}
