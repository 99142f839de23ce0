/// <summary>
/// Message texts the client shows when a request to the server cannot be completed.
/// </summary>
internal sealed class WindowsText
{
	public const string ERROR_SERVER_CONNECT = "The request could not be completed. Please check the connection to the server and try again.";
	public const string ERROR_DESKTOP_SERVER_CONNECT = "The request could not be completed. Please check the installation and try again.";
	public const string ERROR_SERVER_CONNECT_WEB_SERVER = "The web server could not be reached. Please check the server address and the network connection.";
	public const string ERROR_SERVER_CONNECT_SERVICE_SERVER = "The server service could not be reached. Please check that the service is running.";
	public const string ERROR_SERVER_CONNECT_FIREWALL = "The server refused the request from this address (firewall settings).";
	public const string ERROR_SERVER_CONNECT_RTE_EXCEPTION = "The server could not complete the request because of an error on the server.";
	public const string ERROR_WRONG_SERVER_INSTANCE = "The server instance has changed since you signed in. The application will close.";
	public const string EXCEPTION_NO_SERVER_SPECIFIED = "No server address has been specified.";
	public const string EXCEPTION_INVALID_SERVER_URL = "The server address is not a valid address.";
	public const string EXCEPTION_UNKNOWN_SERVER_OPERATION = "The request to the server failed.";
	public const string OPTIONS_CRITERIA_MD_ORDER_FAILURE = "The criteria could not be put in order.";
}
