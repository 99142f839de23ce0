/// <summary>
/// Texts of the client: separators, the PDF viewer's file name, and the messages of the code
/// checks.
/// </summary>
internal sealed class GlobalText
{
	public const string FORMAT_SPACE = " ";
	public const string FORMAT_DASH = " - ";
	public const string FORMAT_PERIOD = ".";
	public const string DOUBLE_QUOTE = "\"";
	public const string EXTENSION_PDF = ".pdf";
	public const string APP_PDF_VIEWER = "PdfViewer.exe";

	public const string SKU_TYPE_DOLLAR_DESC = "Dollar";
	public const string SKU_TYPE_EACH_DESC = "Each";
	public const string SKU_TYPE_GRID_DESC = "Grid";
	public const string SKU_TYPE_INNER_DESC = "Inner";
	public const string SKU_TYPE_LPN_DESC = "Licence plate";
	public const string SKU_TYPE_MIX_DESC = "Mix";
	public const string SKU_TYPE_PALLETS_DESC = "Pallets";
	public const string SKU_TYPE_SINGLE_DESC = "Single";
	public const string SKU_TYPE_STYLE_DESC = "Style";
	public const string SKU_TYPE_CANNOT_BE_EMPTY = "A code must be given.";
	public const string SKU_TYPE_CANNOT_BE_SINGLE = "This code cannot be used here.";
	public const string QTY_BREAK_CANNOT_BE_TYPE = "The code {0} cannot be used here.";
	public const string QTY_BREAK_VALID_TYPES = "Use one of the other codes.";
}

/// <summary>
/// The codes CodeCatalog lists and checks.
/// </summary>
internal sealed class GlobalValues
{
	public const string SKU_TYPE_DOLLAR = "DOLLAR";
	public const string SKU_TYPE_EACH = "EACH";
	public const string SKU_TYPE_GRID = "GRID";
	public const string SKU_TYPE_INNER = "INNER";
	public const string SKU_TYPE_LPN = "LPN";
	public const string SKU_TYPE_MIX = "MIX";
	public const string SKU_TYPE_PALLETS = "PALLETS";
	public const string SKU_TYPE_SINGLE = "SINGLE";
	public const string SKU_TYPE_STYLE = "STYLE";
}
