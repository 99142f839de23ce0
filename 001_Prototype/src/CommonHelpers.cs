namespace Prototype.Business.QueryRepository.Lib.Horizons
{
    /// <summary>
    /// Separators used when the ICH dialogs join values into one text.
    /// </summary>
    public static class CommonHelpers
    {
        // joins the parts of a list value, as the product excipient links are joined
        public const string __DoNotTranslate__ = "*";
        public const string NewLine2 = "\n\n";
    }
}
