namespace Prototype.Business.Model.Item
{
    /// <summary>
    /// Tokens of the study link template.
    /// </summary>
    public static class GT
    {
        // stands for the study folder in the template
        public const string RP_SCormNoAlias = "<alias>";
    }
}
