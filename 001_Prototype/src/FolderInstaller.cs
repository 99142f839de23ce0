using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unpacks the archives that come with the installation.
/// </summary>
internal sealed class FolderInstaller
{
	/// <summary>
	/// Extracts every entry of the zip file into the folder, keeping the entries' sub folders.
	/// </summary>
	public void ExtractZipFileSharpLib(string zipFile, string toFolder)
	{
		FastZip zip = new FastZip();
		zip.ExtractZip(zipFile, toFolder, null);
	}
}
