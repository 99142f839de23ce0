/// <summary>
/// Folder names of the Canadian sequence layout.
/// </summary>
internal static class TH
{
	internal static class Core
	{
		internal static class Tables
		{
			internal static class Folders
			{
				public static readonly string RegionalBackbone = "m1/ca";
			}
		}
	}
}
