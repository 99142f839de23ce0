/// <summary>
/// Attribute names of the leaf elements the builder writes (eCTD leaf and xlink names) and of the rule messages; a message name is read from the string table under the key the other message writers use; docInfo keys are those the builder puts in its transport.
/// </summary>
internal static class XMLAttribute
{
	public static readonly string ID = "ID";
	public static readonly string VERSIONID = "version";
	public static readonly string CHECKSUMTYPE = "checksum-type";
	public static readonly string FILEMODIFIED = "modified-file";
	public static readonly string CHECKSUM = "checksum";
	public static readonly string APPLICATIONVERSION = "application-version";
	public static readonly string OPERATION = "operation";
	public static readonly string APPENDEDFILE = "APPENDEDFILE";
	public static readonly string MIMETYPE = "x_type";
	public static readonly string LEAFREF = "x_href";
	public static readonly string HREF = "href";
	public static readonly string TYPE = "type";
	public static readonly string ACTUATE = "actuate";
	public static readonly string SHOW = "show";
	public static readonly string TEXT = StringTable.zd(1595464287);
	public static readonly string FDA_ACTIONREQUEST_CATEGORY = StringTable.zd(1595485792);
	public static readonly string FDA_ACTIONREQUEST_REF = StringTable.zd(1595485800);
}
