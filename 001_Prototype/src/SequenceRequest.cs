namespace Prototype.Business.Model.Reporting
{
    /// <summary>
    /// Event names of the sequence requests.
    /// </summary>
    public static class SequenceRequest
    {
        public const string SEQUENCE_CHANGEHC = "AddNewSequence";
    }
}
