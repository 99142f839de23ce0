using System.Windows;
using System.Windows.Controls;
using Prototype.Business.Model.Config;

namespace Prototype
{
    /// <summary>
    /// The About box of the main window's Help menu: the product and the version of this client.
    /// </summary>
    public sealed class AboutWindow : Window
    {
        public AboutWindow()
        {
            Title = GlobalConstants.appTitle;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            Button okButton = new Button();
            okButton.Content = "OK";
            okButton.IsDefault = true;
            okButton.Margin = new Thickness(10);
            okButton.HorizontalAlignment = HorizontalAlignment.Right;
            okButton.Click += delegate { Close(); };

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Children.Add(new TextBlock { Text = GlobalConstants.GetProductDescription() });
            panel.Children.Add(new TextBlock { Text = "Version " + AppState._VersionInfo });
            panel.Children.Add(okButton);
            Content = panel;
        }
    }
}
