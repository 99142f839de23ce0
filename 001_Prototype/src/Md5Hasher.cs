using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Prototype.Business.Model.Lib;

/// <summary>
/// Checksums of a package for the verify tool: of every file in a zip package, or of one file
/// checked against the checksum file beside it (index.xml against index-md5.txt).
/// </summary>
internal sealed class Md5Hasher
{
	private StringBuilder result = new StringBuilder();

	public void verifyMd5(string path, bool isZip)
	{
		result.Length = 0;
		if (isZip)
		{
			using (ZipFile zip = new ZipFile(path))
			{
				foreach (ZipEntry entry in zip)
				{
					if (!entry.IsFile)
					{
						continue;
					}
					using (Stream stream = zip.GetInputStream(entry))
					using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
					{
						string hash = System.BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
						result.AppendLine(entry.Name + " = " + hash);
					}
				}
			}
			return;
		}
		ChecksumOptions checksum = new ChecksumOptions();
		string actual = checksum.GetMD5OfFile(path);
		result.AppendLine(PathOptions.GetLowestPathEntry(path) + " = " + actual);
		string md5File = PathOptions.Combine(PathOptions.GetFolderPath(path), Path.GetFileNameWithoutExtension(path) + "-md5.txt");
		if (FileSystemOptions.VerifyFileExists(md5File))
		{
			string expected = FileSystemOptions.GetFileContents(md5File).Trim();
			result.AppendLine(TextOption.TextEquals(expected, actual) ? "Matches " + md5File : "Does not match " + md5File + " (" + expected + ")");
		}
	}

	public string showVerifyResult()
	{
		return result.ToString();
	}
}
