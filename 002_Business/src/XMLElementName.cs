/// <summary>
/// Element names of the builder's leaf and of the rule messages; a message name is read from the string table under the key the other message writers use.
/// </summary>
internal static class XMLElementName
{
	public static readonly string LEAF = "leaf";
	public static readonly string ACTIONREQUEST = StringTable.zd(1595464348);
	public static readonly string MATERIALSHIPPED = StringTable.zd(1595453704);
	public static readonly string ELEMENTCLOSE = StringTable.zd(1595458219);
	public static readonly string dtdversion = "dtd-version";
}
