using System.Windows;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype
{
    public sealed partial class DlgValExportOptions : Window
    {
        #region Member attributes
        /// <summary>First export option</summary>
        public bool firstOption = false;

        /// <summary>True if the selected radio option was checked</summary>
        public bool radioOptionChecked = false;

        /// <summary>True if the include option was checked</summary>
        public bool checkOptionChecked = false;

        /// <summary>True If user Clicked on Okay</summary>
        public bool confirmedExport = false;
        #endregion

        /// <summary>
        ///   Constructor
        /// </summary>
        public DlgValExportOptions()
        {
            this.InitializeComponent();

            // The dialog is centred over MainWindow.Instance, so that instance must already exist
            // when this is constructed.
            Owner = (Window) MainWindow.Instance;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.Title = "Additional Export Options";
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
        }

        /// <summary>
        ///     Cancel Dialog button
        /// </summary>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        ///   User clicked on Okay button
        /// </summary>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // OK and Default both set DialogResult to true. Callers must read confirmedExport to
            // tell which button was used.
            confirmedExport = true;
            // The flags are reset before reading the controls, so a value left over from an
            // earlier click never survives.
            radioOptionChecked = false;
            checkOptionChecked = false;

            // IsChecked is a nullable bool, so comparing with true treats an indeterminate state
            // as unchecked.
            if(SelectedRadioButton.IsChecked == true) radioOptionChecked = true;
            if(IncludeCheckBox.IsChecked == true) checkOptionChecked = true;

            this.DialogResult = true;
        }

        /// <summary>
        ///   User clicked on Default button
        /// </summary>
        private void Button_Default_Click(object sender, RoutedEventArgs e)
        {
            // Default records the same control states as OK, but leaves confirmedExport false.
            confirmedExport = false;
            radioOptionChecked = false;
            checkOptionChecked = false;

            if(SelectedRadioButton.IsChecked == true) radioOptionChecked = true;
            if(IncludeCheckBox.IsChecked == true) checkOptionChecked = true;

            this.DialogResult = true;
        }

        /// <summary>
        ///     Called when the dialog is loaded
        /// </summary>
        private void DlgValExportOptions_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
