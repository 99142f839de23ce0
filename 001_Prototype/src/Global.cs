namespace Businesses.Shared
{
    /// <summary>
    /// Texts of the US 3.3 sequence step.
    /// </summary>
    public static class Global
    {
        public const string SequenceUS33_SaveConfirm = "The sequence will now be created.";
        public const string SequenceUS33_SaveCompleted = "The sequence was created.";
        public const string SequenceUS33_SaveReqTestSite = "Please select the test site.";
        public const string SequenceUS33_SaveReqBulkCom = "Please enter the bulk component name.";
        public const string SequenceUS33_SaveReqPartCapLocation = "Please enter the partial capacity location.";
        public const string SequenceUS33_SaveReqUnitCode = "Please enter the unit code.";
        public const string SequenceUS33_SaveReqValidUnitCode = "Please enter a valid unit code.";
        public const string SequenceUS33_SaveReqFullCapLacation = "Please enter the full capacity location.";
        public const string SequenceUS33_SaveReqUnitName = "Please enter the unit name.";
        public const string SequenceUS33_SaveReqSourceType = "Please select the source type.";
        public const string SequenceUS33_SaveReqUnitCapacity = "Please enter the unit capacity.";
        public const string SequenceUS33_SaveReqEquType = "Please select the equipment type.";
        public const string SequenceUS33_SaveReqUnitType = "Please select the unit type.";
    }
}
