using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using Prototype;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Config;

/// <summary>
/// Utility for opening documents.
/// </summary>
internal sealed class DocumentLauncher
{
	#region Attributes
	private LaunchMode launchMode = null;
	private string viewerPath = null;
	#endregion
	#region Constructors
	/// <summary>
	/// Constructor
	/// </summary>
	public
	DocumentLauncher()
	{
		launchMode = LaunchMode.Instance;
		viewerPath = PathOptions.Combine(System.Windows.Forms.Application.StartupPath, GlobalText.APP_PDF_VIEWER);
	}
	#endregion
	#region Browsers
	/// <summary>
	/// Open document with default browser
	/// </summary>
	/// <param name="path">path of doc</param>
	/// <param name="page">page number</param>
	public static void LaunchFile(string path, string page)
	{
		string arg = AppBootstrapper.GetApplicationFullPath(ConfigConstants.VIEWER);
		// The extension check ignores case; only PDFs go to the configured viewer.
		bool isPDFFile = path.ToLower().EndsWith(GlobalText.EXTENSION_PDF);
		bool fileExist = !TextOption.IsEmpty(arg) && FileSystemOptions.VerifyFileExists(arg);
		bool isUsePDFViewer = GeneralUserSettings.IsDefaultSetting();
		// The viewer is used only for PDFs when the default setting is on and the viewer file
		// exists; anything else is handed to the shell.
		bool isApplyZoom = isPDFFile && isUsePDFViewer && fileExist;
		if (isApplyZoom)
		{
			// Quotes keep paths with spaces as one argument; the page is passed only when it is
			// non-blank.
			path = GlobalText.DOUBLE_QUOTE + path + GlobalText.DOUBLE_QUOTE;
			if (page != null && page.Trim().Length > 0)
			{
				page =  GlobalText.DOUBLE_QUOTE + page +  GlobalText.DOUBLE_QUOTE;
				Process.Start(arg, GlobalText.FORMAT_SPACE + path + GlobalText.FORMAT_SPACE + page);
			}
			else
			{
				Process.Start(arg, GlobalText.FORMAT_SPACE + path);
			}
		}
		else
		{
			// The shell opens the file with its associated program; the page is ignored on this
			// path.
			Process.Start(path);
		}
	}

	/// <summary>
	/// Open document with default browser
	/// </summary>
	/// <param name="path">path of doc</param>
	/// <param name="page">page number</param>
	internal void OpenFile(string path, string page)
	{
		LaunchFile(path, page);
	}

	/// <summary>
	/// Create list of browser options
	/// </summary>
	/// <returns>List of browser options</returns>
	internal ObservableCollection<AttributeRow>
	BuildMenuItems()
	{
		ObservableCollection<AttributeRow> browserOptions = new ObservableCollection<AttributeRow>();
		browserOptions.Add(new AttributeRow("Use Default", "Use Default", "Use the default Internet Explorer."));
		browserOptions.Add(new AttributeRow("Use Chrome", "Use Chrome", "Use the Google Chrome browser."));
		return browserOptions;
	}
	#endregion
}
