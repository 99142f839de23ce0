/*
 * Sends request XML to the business layer and turns the reply into a ResponseReader. In the
 * desktop edition the request runs in-process through RequestProcessor; otherwise it goes through
 * a service proxy to the configured URL. SendRequest calls ProcessRequest, whose loop opens the
 * re-login dialog through TryReLogin on each session exception and resends until the user
 * reconnects or the application shuts down. The URL is static and shared by every instance, so
 * SetServiceUrl must run before remote requests. Failures are mapped to warning dialogs in
 * SendRequest, and ShowResponseError applies the same mapping.
 */
using System;
using Prototype;
using Prototype.Business;
using Prototype.Business.Controller;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

/// <summary>
/// Utility for processing requests to server
/// </summary>
public sealed class ServiceRequestHandler
{
	#region Variables
	/// <summary>
	/// Shared by all handlers; GetBaseUrl and GetProxyUrl derive from it. An empty value makes a
	/// remote request return a failure response.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static string serviceUrl;
	/// <summary>
	/// Set true when a request starts. The remote path first clears it and sets it again only once
	/// the URL has passed validation.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool requestInProgress;
	/// <summary>
	/// Desktop requests set this true up front. Remote requests set it only after the proxy has
	/// returned a response, so it stays false when the URL checks or the call itself throw.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool remoteCallMade;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool retryEnabled;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string pendingMessage;
	private Prototype.Business.Model.Logger.AuditLogger auditLogger = null;
	#endregion
	#region Constructor
	/// <summary>
	/// Constructor
	/// </summary>
	public
	ServiceRequestHandler()
	{
		SetRequestInProgress(false);
		SetRemoteCallMade(false);
		SetRetryEnabled(false);
		SetPendingMessage(string.Empty);
		// The logger is named after this type and is used when a remote request throws.
		auditLogger = new Prototype.Business.Model.Logger.AuditLogger(GetType().ToString());
	}
	#endregion
	#region Properties
	/// <summary>
	/// Get the target server url
	/// </summary>
	/// <returns>Server Url</returns>
	public static string
	GetServiceUrl()
	{
		return serviceUrl;
	}

	/// <summary>
	/// Set the target server url
	/// </summary>
	/// <param name="serverUrl">Server Url</param>
	public static void
	SetServiceUrl(string serverUrl)
	{
		serviceUrl = serverUrl;
	}

	/// <summary>
	/// Get the request in progress flag
	/// </summary>
	/// <returns>Flag</returns>
	public bool
	GetRequestInProgress()
	{
		return requestInProgress;
	}

	/// <summary>
	/// Set the request in progress flag
	/// </summary>
	/// <param name="value">Flag</param>
	public void
	SetRequestInProgress(bool value)
	{
		requestInProgress = value;
	}

	/// <summary>
	/// Get the remote call made flag
	/// </summary>
	/// <returns>Flag</returns>
	public bool
	GetRemoteCallMade()
	{
		return remoteCallMade;
	}

	/// <summary>
	/// Set the remote call made flag
	/// </summary>
	/// <param name="value">Flag</param>
	public void
	SetRemoteCallMade(bool value)
	{
		remoteCallMade = value;
	}

	/// <summary>
	/// Get the retry enabled flag
	/// </summary>
	/// <returns>Flag</returns>
	public bool
	GetRetryEnabled()
	{
		return retryEnabled;
	}

	/// <summary>
	/// Set the retry enabled flag
	/// </summary>
	/// <param name="value">Flag</param>
	public void
	SetRetryEnabled(bool value)
	{
		retryEnabled = value;
	}

	/// <summary>
	/// Get the pending message
	/// </summary>
	/// <returns>Message</returns>
	public string
	GetPendingMessage()
	{
		return pendingMessage;
	}

	/// <summary>
	/// Set the pending message
	/// </summary>
	/// <param name="value">Message</param>
	public void
	SetPendingMessage(string value)
	{
		pendingMessage = value;
	}
	#endregion
	#region Base Request Processing
	/// <summary>
	/// Gets the base url
	/// </summary>
	/// <returns>Base url</returns>
	public static string GetBaseUrl()
	{
		string path = GetServiceUrl();

		// The URL must be non-null and still contain a slash after trimming, or Replace or
		// Substring throws. Example: a\b\c/ becomes a/b/c, cutting the last segment gives a/b, and
		// the result is a/b/CCM/.
		path = path.Replace('\\', '/');
		path = path.Trim('/');

		path = path.Substring(0, path.LastIndexOf("/"));
		path = path.Trim('/') + "/CCM/";

		return path;
	}

	/// <summary>
	/// Gets the proxy url
	/// </summary>
	/// <returns>Proxy url</returns>
	public static string GetProxyUrl()
	{
		string path = GetServiceUrl();

		// Same trimming as GetBaseUrl, but the result ends with a single slash, so a/b/c gives
		// a/b/.
		path = path.Replace('\\', '/');
		path = path.Trim('/');

		path = path.Substring(0, path.LastIndexOf("/"));
		path = path.Trim('/') + "/";

		return path;
	}

	/// <summary>
	/// Process the request
	/// </summary>
	/// <param name="request">Request object</param>
	/// <param name="doSessionExceptionRetry">Show errors of a failed request</param>
	/// <returns>Response object</returns>
	public ResponseReader
	SendRequest(RequestGenerator request, bool doSessionExceptionRetry)
	{
		// Session-exception retries happen inside ProcessRequest whatever the flag is. The flag
		// only decides whether a failed response is reported to the user.
		ResponseReader response = ProcessRequest(request);
		if (doSessionExceptionRetry)
		{
			if (!response.IsSuccess)
			{
				if (response.IsWebException)
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_WEB_SERVER);
				}
				else
				if (response.IsServiceException)
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_SERVICE_SERVER);
				}
				else
				if (response.IsFirewallException)
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_FIREWALL);
				}
				else
				if (response.IsWrongServerInstanceException)
				{
					// A wrong server instance ends the application. The close confirmation is
					// skipped so the shutdown is not interrupted, yet the response is still
					// returned to the caller.
					MessageDialog.ShowProductMessage(WindowsText.ERROR_WRONG_SERVER_INSTANCE);

					if (MainWindow.Instance != null)
					{
						MainWindow.Instance.SkipCloseConfirm = true;
					}

					System.Windows.Application.Current.Shutdown();
				}
				else
				if (response.IsRTEBusinessException)
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_RTE_EXCEPTION);
				}
				else
				if (response.IsBusinessException)
				{
					MessageDialog.ShowWarning(response.ErrorMessage);
				}
				else
				{
					if (GlobalConstants.IsDesktopEdition())
					{
						MessageDialog.ShowWarning(WindowsText.ERROR_DESKTOP_SERVER_CONNECT);
					}
					else
					{
						MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT);
					}
				}
			}
		}

		// Check the response for a message and pass it to the main window
		try
		{
			// These attributes are read for every response, failed or not. A non-empty URL is
			// passed with its name to the main window, and any exception here is swallowed so it
			// never changes the returned response.
			string messageURL = response.GetAttributeValue("__ccmurl");
			string messageName = response.GetAttributeValue("__ccmname");
			if (!TextOption.IsEmpty(messageURL))
			{
				if (MainWindow.Instance != null)
				{
					MainWindow.Instance.ApplyPendingChange(messageURL, messageName);
				}
			}
		}
		catch
		{
			//ignore exceptions here...
		}

		return response;
	}

	/// <summary>
	/// Process the request
	/// </summary>
	/// <param name="request">Request object</param>
	/// <returns>Response object</returns>
	private ResponseReader
	ProcessRequest(RequestGenerator request)
	{
		UserSessionInfo session = ActiveSession.Instance.Session;
		bool isDesktopClient = GlobalConstants.IsDesktopEdition();

		// The desktop path has no try/catch, so exceptions from RequestProcessor reach the caller
		// instead of becoming a failure response.
		if (isDesktopClient)
		{
			SetRequestInProgress(true);
			SetRemoteCallMade(true);

			ResponseReader response = null;
			while (true)
			{
				// The request XML is rebuilt on each pass, so a retry after re-login sends a newly
				// generated request.
				string requestXml = request.GetRequestXML();
				RequestReader requestReader = new RequestReader(requestXml);
				RequestProcessor processor = new RequestProcessor();
				string responseXml = processor.ProcessRequest(requestReader);
				response = new ResponseReader(responseXml);
				// Only a session exception loops. TryReLogin returning true resends; false ends
				// the loop and returns the session-exception response.
				if (response.IsSessionException)
				{
					if (TryReLogin())
					{
						//user reconnected
						//retry
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			return response;
		}

		try
		{
			SetRequestInProgress(false);
			SetRemoteCallMade(false);

			// Both URL checks throw into the catch below, so a missing or malformed URL yields a
			// failure response instead of an exception.
			if (TextOption.IsEmpty(GetServiceUrl()))
			{
				throw new Exception(WindowsText.EXCEPTION_NO_SERVER_SPECIFIED);
			}

			if (!ConfigUtil.ValidateUrlComponents(GetServiceUrl()))
			{
				throw new Exception(WindowsText.EXCEPTION_INVALID_SERVER_URL);
			}

			SetRequestInProgress(true);

			// These names select client endpoint configurations: an https URL uses the WS binding,
			// and any other scheme uses the basic HTTP binding.
			string endPoint = "BasicHttpBinding_IPrototypeServices";
			if (GetServiceUrl().ToLower().StartsWith("https://"))
			{
				endPoint = "WSHttpBinding_IPrototypeServices";
			}

			ResponseReader response = null;
			while (true)
			{
				string requestXml = request.GetRequestXML();
				// A new proxy is created for each attempt, including retries after re-login.
				Prototype.ServerProxyService.PrototypeServicesClient proxy = new Prototype.ServerProxyService.PrototypeServicesClient(endPoint, GetServiceUrl());
				string responseXml = proxy.ProcessRequest(true, requestXml);
				response = new ResponseReader(responseXml);

				SetRemoteCallMade(true);

				if (response.IsSessionException)
				{
					if (TryReLogin())
					{
						//user reconnected
						//retry
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			return response;
		}
		catch (Exception e)
		{
			// The request's own response object is marked failed with FATAL_NONE, the exception
			// message and the full exception text. It is then round-tripped through XML so callers
			// get an ordinary ResponseReader.
			auditLogger.Error(WindowsText.EXCEPTION_UNKNOWN_SERVER_OPERATION, Prototype.Business.Model.Transport.ActiveSession.Instance.Session.UserName, e.ToString());

			string requestXml = request.GetRequestXML();
			RequestReader requestReader = new RequestReader(requestXml);
			requestReader.Response.SetStatusAsFailure(ErrorCode.FATAL_NONE, e.Message, e.ToString());

			string responseXml = requestReader.Response.GetResponseXML();
			ResponseReader response = new ResponseReader(responseXml);

			return response;
		}
	}

	private bool
	TryReLogin()
	{
		// Modal dialog owned by the main window. A null result, such as closing without a choice,
		// counts as false.
		ReLoginWindow window = new ReLoginWindow();
		window.Owner = MainWindow.Instance;
		bool? dialogResult = window.ShowDialog();
		if (dialogResult == null)
		{
			dialogResult = false;
		}

		//forced logout... shutdown...
		if (dialogResult == false)
		{
			// On false the application is shut down without the close prompt, but this method
			// still returns false so the caller's loop ends.
			if (MainWindow.Instance != null)
			{
				MainWindow.Instance.SkipCloseConfirm = true;
			}

			System.Windows.Application.Current.Shutdown();
		}

		return dialogResult.Value;
	}
	#endregion

	#region Valid Login Request Processing
	/// <summary>
	/// Evaluate if the connection attempt was successful
	/// </summary>
	/// <param name="response">Response object</param>
	public void
	ShowResponseError(ResponseReader response)
	{
		// Same mapping as SendRequest but without the wrong-server-instance branch and its
		// shutdown. Such a response gets whichever later branch matches, at worst the generic
		// connection warning.
		if (!response.IsSuccess)
		{
			if (response.IsWebException)
			{
				MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_WEB_SERVER);
			}
			else
			if (response.IsServiceException)
			{
				MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_SERVICE_SERVER);
			}
			else
			if (response.IsFirewallException)
			{
				MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_FIREWALL);
			}
			else
			if (response.IsRTEBusinessException)
			{
				MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT_RTE_EXCEPTION);
			}
			else
			if (response.IsBusinessException)
			{
				MessageDialog.ShowWarning(response.ErrorMessage);
			}
			else
			{
				if (GlobalConstants.IsDesktopEdition())
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_DESKTOP_SERVER_CONNECT);
				}
				else
				{
					MessageDialog.ShowWarning(WindowsText.ERROR_SERVER_CONNECT);
				}
			}
		}
	}
	#endregion
}
