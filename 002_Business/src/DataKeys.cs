/// <summary>
/// Checksum-list group names, read from the string table under the keys the other regions' checks use.
/// </summary>
internal static class DataKeys
{
	public static readonly string ICH = StringTable.zd(1595464003);
	public static readonly string Full = StringTable.zd(1595431564);
}
