using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Config;

/// <summary>
/// Shows message boxes with the application title.
/// </summary>
internal sealed class MessageDialog
{
	public MessageDialog(){}

	/// <summary>
	/// Display a yes/no message box with the text passed in
	/// </summary>
	/// <param name="message">text to go to message box</param>
	/// <returns></returns>
	public static bool ConfirmYesNo(string message)
	{
		System.Windows.MessageBoxResult result = MessageBox.Show(message, GlobalConstants.appTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
		// Only an explicit No returns false; any other result, such as the box being closed,
		// counts as Yes.
		if(result==MessageBoxResult.No)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Display a message box with an ok button only and an asterisk
	/// </summary>
	/// <param name="message"></param>
	public static void ShowInformation(string message)
	{
		MessageBoxResult result = MessageBox.Show(message, GlobalConstants.appTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
	}

	/// <summary>
	/// Display a message box with an ok button only and an exclamation
	/// </summary>
	/// <param name="message"></param>
	public static void ShowWarning(string message)
	{
		MessageBoxResult result = MessageBox.Show(message, GlobalConstants.appTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
	}

	/// <summary>
	/// Display a message box with an ok button only and an stop sign
	/// </summary>
	/// <param name="message"></param>
	public static void ShowError(string message)
	{
		MessageBoxResult result = MessageBox.Show(message, GlobalConstants.appTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
	}

	/// <summary>
	/// Uses the product description as the caption instead of the application title, with the stop
	/// icon.
	/// </summary>
	public static void ShowProductMessage(string message)
	{
		MessageBoxResult result = MessageBox.Show(message, GlobalConstants.GetProductDescription(), MessageBoxButton.OK, MessageBoxImage.Hand);
	}

	/// <summary>
	/// Display a message box with an yes and no button only and an stop sign - like an error
	/// </summary>
	/// <param name="message"></param>
	public static bool ConfirmYesNoError(string message)
	{
		MessageBoxResult result = MessageBox.Show(message, GlobalConstants.appTitle, MessageBoxButton.YesNo, MessageBoxImage.Hand);
		// Any result other than No, including closing the box, is treated as Yes.
		if(result==MessageBoxResult.No)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
