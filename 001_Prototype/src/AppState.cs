using System;
using System.Windows;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Transport;

/// <summary>
/// State of the running client: its version, the date formats in use, the system host and the
/// ids of the signed-in user.
/// </summary>
internal sealed class AppState
{
	/// <summary>
	/// Version of this client, sent with the sign-in as the application id.
	/// </summary>
	public static string _VersionInfo = typeof(AppState).Assembly.GetName().Version.ToString();

	/// <summary>
	/// Licence key of this installation, handed to the licence service on registration.
	/// </summary>
	public static string ProductKey = string.Empty;

	private static string dateTimeFormat;
	private static string logDateTimeFormat;
	private static string sysHost;
	private static string sysPort;
	private static string userId;
	private static string publicId;

	/// <summary>
	/// Sets the default date and time formats; the system settings replace them once read.
	/// </summary>
	public static void SetDateTimeFormats()
	{
		SetDateTimeFormats("dd/MM/yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss");
	}

	/// <summary>
	/// Keeps the date and time formats of the system settings.
	/// </summary>
	public static void SetDateTimeFormats(string timezone, string timezoneLog)
	{
		dateTimeFormat = timezone;
		logDateTimeFormat = timezoneLog;
	}

	/// <summary>
	/// Keeps the system host and port given at sign-in; either may be null.
	/// </summary>
	public static void SetSysUri(string host, string port)
	{
		sysHost = host;
		sysPort = port;
	}

	/// <summary>
	/// Session id of the signed-in user.
	/// </summary>
	public static string SessionId
	{
		get { return ActiveSession.Instance.Session.SessionID; }
	}

	/// <summary>
	/// Keeps the user and public ids returned by a renewed session.
	/// </summary>
	public static void AddUserSession(string user, string publicUser)
	{
		userId = user;
		publicId = publicUser;
	}

	/// <summary>
	/// The desktop edition runs the server part in process: this client must be of the same
	/// version as that part. A mismatch is shown, and the start does not continue.
	/// </summary>
	public static bool ValidateClientServerVersions()
	{
		string serverVersion = typeof(GlobalConstants).Assembly.GetName().Version.ToString();
		if (serverVersion == _VersionInfo)
		{
			return true;
		}
		Application.Current.Dispatcher.Invoke(new Action(delegate
		{
			MessageDialog.ShowProductMessage("This client (version " + _VersionInfo + ") does not match its server part (version " + serverVersion + "). Please re-install the application.");
		}));
		return false;
	}
}
