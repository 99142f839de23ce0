/// <summary>
/// File extensions and the mime types they stand for.
/// </summary>
internal static class FileTypes
{
	public static readonly string SpecificationForAppl_XML = "xml";
	public static readonly string FileExtensionFile_XHTML = "xhtml";
	public static readonly string FileExtensionFile_XHTM = "xhtm";
	public static readonly string MIME_TYPE_XML = "text/xml";
	public static readonly string MIME_TYPE_XHTML = "application/xhtml+xml";
}
