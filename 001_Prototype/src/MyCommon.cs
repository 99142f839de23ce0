namespace Prototype.Business.QueryRepository.Lib
{
    /// <summary>
    /// Gives the user interface text of an item; the program has one user interface language.
    /// </summary>
    public static class MyCommon
    {
        public static string UI_LangItem(string item)
        {
            return item;
        }
    }
}
