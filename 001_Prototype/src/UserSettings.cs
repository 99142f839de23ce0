using Microsoft.Win32;
using Prototype.Business.Model.Config;

/// <summary>
/// Values kept for the current Windows user (last folders and files chosen, registration
/// details), under the user's registry key of the application.
/// </summary>
internal sealed class UserSettings
{
	public readonly string ApplicationFolderKey = "LastApplicationFolder";
	public readonly string SubmissionFileKey = "LastSubmissionFile";
	public readonly string LastReportPath = "LastReportPath";
	public readonly string Md5ZipFileKey = "LastMd5ZipFile";
	public readonly string XmlValidatorFileKey = "LastXmlValidatorFile";
	public readonly string Md5CompareFileKey = "LastMd5CompareFile";
	public readonly string StatusKey = "RegistrationStatus";
	public readonly string EmailKey = "RegistrationEmail";
	public readonly string CompanyKey = "RegistrationCompany";
	public readonly string ContactNameKey = "RegistrationContactName";
	public readonly string CityKey = "RegistrationCity";
	public readonly string PhoneKey = "RegistrationPhone";
	public readonly string RegionKey = "RegistrationRegion";
	public readonly string CategoryKey = "RegistrationCategory";

	private string GetKeyPath()
	{
		return "Software\\" + GlobalConstants.appShortFolder;
	}

	/// <summary>
	/// The value saved under the name, or null when none was saved.
	/// </summary>
	public string GetSetting(string name)
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetKeyPath()))
		{
			if (key == null)
			{
				return null;
			}
			return key.GetValue(name) as string;
		}
	}

	public void SetSetting(string name, string value)
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetKeyPath()))
		{
			key.SetValue(name, value ?? string.Empty);
		}
	}
}
