/// <summary>
/// The attribute that carries a reference's file key, read from the string table under the key the other regions use.
/// </summary>
internal static class InternalSymbols
{
	public static readonly string Symbol_File_Key = StringTable.zd(1595417269);
}
