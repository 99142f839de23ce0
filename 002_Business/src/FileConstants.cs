/// <summary>
/// The form names the fee-form check looks for, as its own message lists them.
/// </summary>
internal static class FileConstants
{
	public static readonly string TNCFOPADDENDUM = "TNC ADDENDUM";
	public static readonly string APPLICABLECERTSASTANDALONE = "APPLICABLE CERTS AS STANDALONE";
	public static readonly string BASICFACTSSHEETASTANDALONE = "BASIC FACTS SHEET AS STANDALONE";
}
