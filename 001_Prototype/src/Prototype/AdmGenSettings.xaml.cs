/*
 * A WPF window that shows general system settings from a service in check boxes, text boxes and
 * combo boxes, and sends edited values back. On construction it fills the date-format list and
 * asks the service for the settings. The reply holds a file path, and loadProperty reads that file
 * into the controls. loadProperty also stores each loaded value in its control's Tag as a
 * baseline. isValid compares the controls with their Tags to enable Generate and Reset,
 * cancelProperty restores the controls from the Tags, and a successful save reloads the file so
 * the Tags take the saved values.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for AdmGenSettings.xaml
    /// </summary>
    public sealed partial class AdmGenSettings : Window
    {
        /// <summary>
        /// Created in the constructor and emptied by propertyInit before any settings are
        /// requested.
        /// </summary>
        internal AddressRuleSet SettingsFile = null;
        /// <summary>
        /// Taken from the window resources; loadProperty sets its format from the two loaded
        /// pattern strings.
        /// </summary>
        CurstomDateTimeConverter customDateTimeConverter = null;

        /// <summary>
        /// InitializeComponent must run first so the named controls and Resources exist.
        /// propertyInit runs before loadAllUserSettings so the combo Tags and format list exist
        /// before loadProperty selects indexes in them.
        /// </summary>
        public AdmGenSettings()
        {
            InitializeComponent();
            Owner = MainWindow.Instance;
            ResizeMode = ResizeMode.NoResize;
            SettingsFile = new AddressRuleSet();
            // The explicit cast throws if the resource key is missing or holds another type.
            customDateTimeConverter = (CurstomDateTimeConverter)this.Resources["customDateTimeConverter"];
            propertyInit();
            loadAllUserSettings();
        }

        /// <summary>
        /// Collapsed, unlike Hidden, also removes the element from layout.
        /// </summary>
        private Visibility SetVisibilty(bool enable)
        {
            return enable ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Sets the combo Tags to -1, meaning "no selection", because isValid and cancelProperty
        /// parse these Tags as integers. Both previews stay hidden until a selection handler
        /// formats a sample date.
        /// </summary>
        private void propertyInit()
        {
            SettingsFile.ClearAll();
            FirstOptionBox.Tag = -1;
            SecondOptionBox.Tag = -1;
            FormatCombo.Tag = -1;

            FirstPreviewValue.Visibility = Visibility.Collapsed;
            FirstPreviewHeader.Visibility = Visibility.Collapsed;
            SecondPreviewValue.Visibility = Visibility.Collapsed;
            SecondPreviewHeader.Visibility = Visibility.Collapsed;

            DocumentLauncher dateMode = new DocumentLauncher();
            // The format items are AttributeRow objects shown by AttName, so SelectFormatIndex and
            // apply_Click cast the items to that type.
            FormatCombo.ItemsSource = dateMode.BuildMenuItems();
            FormatCombo.DisplayMemberPath = "AttName";
        }

        private void attribute_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        void sizeVariable(object sender, SizeChangedEventArgs e)
        {
        }

        void windowSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Set to true only after a successful read, and nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool HasLoadedSettings = false;
        /// <summary>
        /// The request runs synchronously on the UI thread, with the AppStarting cursor meanwhile.
        /// On an unsuccessful reply, the controls and their Tags keep their previous values.
        /// </summary>
        private void loadAllUserSettings()
        {
            this.Cursor = Cursors.AppStarting;
            RequestGenerator rg = new RequestGenerator(PrototypeModules.AdmGenSettings, PrototypeAction.ReadGenSysSettingsInXML, "ReadGenSysSettingsInXML10");
            ServiceRequestHandler requestHandler = new ServiceRequestHandler();
            ResponseReader responseReader = requestHandler.SendRequest(rg, true);
            if (responseReader.IsSuccess)
            {
                string filePath = responseReader.GetAttributeValue("FilePath");
                loadProperty(filePath);
                HasLoadedSettings = true;
            }
            this.Cursor = null;
        }
        /// <summary>
        /// Linear search that matches each ComboBoxItem's Content text with TextEquals. A match
        /// becomes both the selection and the Tag baseline. For example, with items "A","B" and
        /// text "B", SelectedIndex and Tag become 1. With no match, both become -1, leaving nothing
        /// selected.
        /// </summary>
        private void SelectIndex(ComboBox c, string text)
        {
            for (int i = 0; i < c.Items.Count; i++)
            {
                ComboBoxItem cb = (ComboBoxItem)c.Items[i];
                string textLoad = cb.Content.ToString();
                if (TextOption.TextEquals(textLoad, text))
                {
                    c.SelectedIndex = i;
                    c.Tag = i;
                    return;
                }
            }
            c.SelectedIndex = -1;
            c.Tag = -1;
        }

        /// <summary>
        /// Same search as SelectIndex, but over AttributeRow items compared by AttName.
        /// </summary>
        private void SelectFormatIndex(ComboBox c, string text)
        {
            for (int i = 0; i < c.Items.Count; i++)
            {
                AttributeRow cb = (AttributeRow)c.Items[i];
                if (TextOption.TextEquals(cb.AttName, text))
                {
                    c.SelectedIndex = i;
                    c.Tag = i;
                    return;
                }
            }
            c.SelectedIndex = -1;
            c.Tag = -1;
        }

        /// <summary>
        /// Flags count as checked only when the stored value matches "Yes" under TextEquals, so any
        /// other or missing value unchecks them. Each Tag is written after its control, so the
        /// baseline equals what is shown.
        /// </summary>
        private void loadProperty(string filePath)
        {
            XMLPropertyReader xMLPropertyReader = new XMLPropertyReader(filePath);
            string timezone = xMLPropertyReader.GetProperty("TimeZone");
            string timezoneLog = xMLPropertyReader.GetProperty("TimeZoneLog");
            string DataFormatic = xMLPropertyReader.GetProperty("DataFormat");

            AttributeCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("UseSDF_InMS"), "Yes");

            // Changing the selection raises dateFormat_SelectionChanged and so isValid. During the
            // first load, LimitBox.Tag is still null at that point, so the comparison is skipped
            // until all Tags are set.
            SelectFormatIndex(FormatCombo, DataFormatic);

            AttributeCheck.Tag = AttributeCheck.IsChecked;

            // Joins the two patterns with a space, and Trim drops the space when one part is
            // empty. For example, "X" and "" give "X " and then "X".
            string format = timezone + " " + timezoneLog;
            customDateTimeConverter.SetFormat(format.Trim());

            AppState.SetDateTimeFormats(timezone, timezoneLog);

            // These selections raise the selection handlers, which redraw the previews with the
            // loaded patterns.
            SelectIndex(FirstOptionBox, timezone);
            SelectIndex(SecondOptionBox, timezoneLog);

            EnableLimitCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasPC"), "Yes");
            SecondaryCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasOS"), "Yes");
            TertiaryCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasDriver"), "Yes");
            QuaternaryCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasMemory"), "Yes");
            RangeCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasDisk"), "Yes");
            ExtraCheck.IsChecked = TextOption.TextEquals(xMLPropertyReader.GetProperty("HasRAID"), "Yes");

            FirstValueBox.Text = xMLPropertyReader.GetProperty("PCPollingTimeInMinute");
            RangeMinBox.Text = xMLPropertyReader.GetProperty("OSDiskVolumeFullAlert");
            RangeMaxBox.Text = xMLPropertyReader.GetProperty("OSTemperatureAlert");
            ExtraBox.Text = xMLPropertyReader.GetProperty("RAIDPollingTimeInHour");
            LimitBox.Text = xMLPropertyReader.GetProperty("LoggingTimeInHour");

            EnableLimitCheck.Tag = EnableLimitCheck.IsChecked;
            SecondaryCheck.Tag = SecondaryCheck.IsChecked;
            TertiaryCheck.Tag = TertiaryCheck.IsChecked;
            QuaternaryCheck.Tag = QuaternaryCheck.IsChecked;
            RangeCheck.Tag = RangeCheck.IsChecked;
            ExtraCheck.Tag = ExtraCheck.IsChecked;

            FirstValueBox.Tag = FirstValueBox.Text;
            RangeMinBox.Tag = RangeMinBox.Text;
            RangeMaxBox.Tag = RangeMaxBox.Text;
            ExtraBox.Tag = ExtraBox.Text;
            LimitBox.Tag = LimitBox.Text;

            // Right after loading, every control equals its Tag, so there is nothing to generate
            // or reset.
            GenerateButton.IsEnabled = false;
            ResetButton.IsEnabled = false;
        }
        /// <summary>
        /// Enables Generate and Reset when any control differs from its Tag, and disables both when
        /// all match. IsChecked is a nullable bool, so an indeterminate box compares unequal to its
        /// Tag and counts as changed. Until LimitBox.Tag is set by a load, the check is skipped and
        /// the buttons keep their state. A failing cast or parse enables both buttons.
        /// </summary>
        private void isValid()
        {
            try
            {
                if (LimitBox.Tag != null)
                {
                    bool unchanged =
                        EnableLimitCheck.IsChecked == (bool)EnableLimitCheck.Tag &&
                        SecondaryCheck.IsChecked == (bool)SecondaryCheck.Tag &&
                        TertiaryCheck.IsChecked == (bool)TertiaryCheck.Tag &&
                        QuaternaryCheck.IsChecked == (bool)QuaternaryCheck.Tag &&
                        RangeCheck.IsChecked == (bool)RangeCheck.Tag &&
                        ExtraCheck.IsChecked == (bool)ExtraCheck.Tag &&
                        AttributeCheck.IsChecked == (bool)AttributeCheck.Tag;
                    // The Tag holds an int set by SelectFormatIndex or propertyInit; going through
                    // ToString and int.Parse recovers it from the object.
                    bool formatUnchanged = FormatCombo.SelectedIndex == int.Parse(FormatCombo.Tag.ToString());
                    // The comparison is case-sensitive, so any change to the text, even letter
                    // case, counts as a change.
                    unchanged = unchanged &&
                        TextOption.TextEqualsWithCase(FirstValueBox.Text, FirstValueBox.Tag.ToString()) &&
                        TextOption.TextEqualsWithCase(RangeMinBox.Text, RangeMinBox.Tag.ToString()) &&
                        TextOption.TextEqualsWithCase(RangeMaxBox.Text, RangeMaxBox.Tag.ToString()) &&
                        TextOption.TextEqualsWithCase(ExtraBox.Text, ExtraBox.Tag.ToString()) &&
                        TextOption.TextEqualsWithCase(LimitBox.Text, LimitBox.Tag.ToString());
                    bool timezoneUnchanged = FirstOptionBox.SelectedIndex == int.Parse(FirstOptionBox.Tag.ToString());
                    bool timezoneLogUnchanged = SecondOptionBox.SelectedIndex == int.Parse(SecondOptionBox.Tag.ToString());
                    // The non-short-circuit & gives the same result as && here, because every
                    // operand is already computed.
                    unchanged = unchanged & timezoneUnchanged & timezoneLogUnchanged & formatUnchanged;
                    // Guards against the button field being unset when a handler fires early.
                    if (GenerateButton != null)
                    {
                        GenerateButton.IsEnabled = !unchanged;
                        ResetButton.IsEnabled = !unchanged;
                    }
                }
            }
            catch
            {
                if (GenerateButton != null)
                {
                    GenerateButton.IsEnabled = true;
                }
                if (ResetButton != null)
                {
                    ResetButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Restores every control from its Tag. Each assignment raises that control's change
        /// handler, and the final isValid settles the buttons. If any Tag is null or of the wrong
        /// type, the exception stops the remaining restores, and it is swallowed.
        /// </summary>
        private void cancelProperty()
        {
            try
            {
                EnableLimitCheck.IsChecked = (bool)EnableLimitCheck.Tag;
                SecondaryCheck.IsChecked = (bool)SecondaryCheck.Tag;
                TertiaryCheck.IsChecked = (bool)TertiaryCheck.Tag;
                QuaternaryCheck.IsChecked = (bool)QuaternaryCheck.Tag;
                RangeCheck.IsChecked = (bool)RangeCheck.Tag;
                ExtraCheck.IsChecked = (bool)ExtraCheck.Tag;
                FirstValueBox.Text = FirstValueBox.Tag.ToString();
                RangeMinBox.Text = RangeMinBox.Tag.ToString();
                RangeMaxBox.Text = RangeMaxBox.Tag.ToString();
                ExtraBox.Text = ExtraBox.Tag.ToString();
                LimitBox.Text = LimitBox.Tag.ToString();
                FirstOptionBox.SelectedIndex = int.Parse(FirstOptionBox.Tag.ToString());
                SecondOptionBox.SelectedIndex = int.Parse(SecondOptionBox.Tag.ToString());
                AttributeCheck.IsChecked = (bool)AttributeCheck.Tag;
                // Restoring -1 clears the selection, matching a baseline where no format was
                // found.
                FormatCombo.SelectedIndex = int.Parse(FormatCombo.Tag.ToString());
                isValid();
            }
            catch
            {

            }
        }

        private void SettingsValueChanged(object sender, TextChangedEventArgs e)
        {
            isValid();
        }

        /// <summary>
        /// Only EnableLimitCheck, RangeCheck and ExtraCheck enable or disable linked text boxes;
        /// every other sender only re-runs isValid. The `== true` treats an indeterminate state as
        /// unchecked.
        /// </summary>
        private void SettingsHardwareChanged(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            try
            {
                if (sender.Equals(EnableLimitCheck))
                {
                    LimitBox.IsEnabled = EnableLimitCheck.IsChecked == true;
                }
                else if (sender.Equals(RangeCheck))
                {
                    RangeMinBox.IsEnabled = RangeCheck.IsChecked == true;
                    RangeMaxBox.IsEnabled = RangeCheck.IsChecked == true;
                }
                else if (sender.Equals(ExtraCheck))
                {
                    ExtraBox.IsEnabled = ExtraCheck.IsChecked == true;
                }
            }
            catch
            {

            }
            isValid();
        }

        /// <summary>
        /// The button is disabled during the synchronous reload. A successful reload overwrites
        /// both the controls and their Tags, discarding unsaved edits.
        /// </summary>
        private void refresh(object sender, RoutedEventArgs e)
        {
            RefreshButton.IsEnabled = false;
            loadAllUserSettings();
            RefreshButton.IsEnabled = true;
        }

        private void reset(object sender, RoutedEventArgs e)
        {
            cancelProperty();
        }

        /// <summary>
        /// Generate is disabled during the save. The finally block runs even after a failed
        /// validation: it re-enables Generate, and then isValid sets the final state. After a
        /// successful save and reload the values equal their Tags again, so both buttons end up
        /// disabled.
        /// </summary>
        private void apply_Click(object sender, RoutedEventArgs e)
        {

            this.Cursor = Cursors.AppStarting;
            GenerateButton.IsEnabled = false;
            try
            {
                if (!isInputValid())
                {
                    return;
                }

                // isInputValid has already returned false for negative indexes, so these selected
                // items are present here.
                ComboBoxItem timezone = (ComboBoxItem)FirstOptionBox.SelectedItem;
                ComboBoxItem timezoneLog = (ComboBoxItem)SecondOptionBox.SelectedItem;

                AttributeRow dateFormat = (AttributeRow)FormatCombo.SelectedItem;



                RequestGenerator rg = new RequestGenerator(PrototypeModules.AdmGenSettings, PrototypeAction.SaveGenSysSettingsInXML, "SaveGenSysSettingsInXML");

                // Flags are sent as "Yes"/"No", the same form loadProperty compares against.
                rg.AddItem("HasPC", EnableLimitCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("HasOS", SecondaryCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("HasDriver", TertiaryCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("HasMemory", QuaternaryCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("HasDisk", RangeCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("HasRAID", ExtraCheck.IsChecked == true ? "Yes" : "No");



                rg.AddItem("PCPollingTimeInMinute", FirstValueBox.Text.Trim());
                rg.AddItem("OSDiskVolumeFullAlert", RangeMinBox.Text.Trim());
                rg.AddItem("OSTemperatureAlert", RangeMaxBox.Text.Trim());
                rg.AddItem("RAIDPollingTimeInHour", ExtraBox.Text.Trim());
                // These two values are fixed and do not come from any control.
                rg.AddItem("IOTAvailabilityPollingTimeInHour", "3");
                rg.AddItem("IOTAvailabilityFailureCount", "1");
                rg.AddItem("LoggingTimeInHour", LimitBox.Text.Trim());

                rg.AddItem("TimeZone", timezone.Content.ToString());
                rg.AddItem("TimeZoneLog", timezoneLog.Content.ToString());
                rg.AddItem("UseSDF_InMS", AttributeCheck.IsChecked == true ? "Yes" : "No");
                rg.AddItem("DataFormat", dateFormat.AttName);

                ServiceRequestHandler requestHandler = new ServiceRequestHandler();
                ResponseReader responseReader = requestHandler.SendRequest(rg, true);
                // After an unsuccessful reply, the edits and the old Tags stay in place, so
                // isValid in finally leaves the buttons enabled.
                if (responseReader.IsSuccess)
                {
                    string filePath = responseReader.GetAttributeValue("FilePath");
                    loadProperty(filePath);
                }

            }
            finally
            {
                GenerateButton.IsEnabled = true;
                isValid();
                this.Cursor = null;
            }

        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows a message and
        /// focuses the control when possible. Every number box must hold an integer even when
        /// disabled, but only enabled boxes must also be above zero. For example, a disabled
        /// LimitBox holding "0" passes, and the same value fails when the box is enabled.
        /// FirstValueBox is only checked for integer form.
        /// </summary>
        private bool isInputValid()
        {
            bool result = false;
            if (!TextOption.IsIntWithoutDecimal(FirstValueBox.Text.Trim()))
            {
                MessageDialog.ShowInformation("Invalid value for PC availability check interval");
                FirstValueBox.Focus();
                return result;
            }
            if (FirstOptionBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Invalid value for Timezone");
                FirstOptionBox.Focus();
                return result;
            }

            if (SecondOptionBox.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Invalid value for Timezone for Log");
                SecondOptionBox.Focus();
                return result;
            }

            if (!TextOption.IsIntWithoutDecimal(LimitBox.Text.Trim()))
            {
                MessageDialog.ShowInformation("Invalid value for Logging interval for HardWare-OS-Driver Info(Max 24 hrs)");
                // Focus is requested only when the box is enabled, since a disabled control cannot
                // take focus.
                if (LimitBox.IsEnabled)
                {
                    LimitBox.Focus();
                }
                return result;
            }
            if (LimitBox.IsEnabled)
            {
                if (TextOption.GetIntFromText(LimitBox.Text.Trim()) <= 0)
                {
                    MessageDialog.ShowInformation("Invalid value for Logging interval for HardWare-OS-Driver Info(Max 24 hrs)");
                    LimitBox.Focus();
                    return result;
                }
            }

            if (!TextOption.IsIntWithoutDecimal(RangeMinBox.Text.Trim()))
            {
                MessageDialog.ShowInformation("Invalid value for OS Disk Volume Full Alert");
                if (RangeMinBox.IsEnabled)
                {
                    RangeMinBox.Focus();
                }
                return result;
            }
            if (RangeMinBox.IsEnabled)
            {
                if (TextOption.GetIntFromText(RangeMinBox.Text.Trim()) <= 0)
                {
                    MessageDialog.ShowInformation("Invalid value for OS Disk Volume Full Alert");
                    RangeMinBox.Focus();
                    return result;
                }
            }
            if (!TextOption.IsIntWithoutDecimal(RangeMaxBox.Text.Trim()))
            {
                MessageDialog.ShowInformation("Invalid value for Hardware Temperature Alert");
                if (RangeMaxBox.IsEnabled)
                {
                    RangeMaxBox.Focus();
                }
                return result;
            }
            if (RangeMaxBox.IsEnabled)
            {
                if (TextOption.GetIntFromText(RangeMaxBox.Text.Trim()) <= 0)
                {
                    MessageDialog.ShowInformation("Invalid value for Hardware Temperature Alert");
                    RangeMaxBox.Focus();
                    return result;
                }
            }

            if (!TextOption.IsIntWithoutDecimal(ExtraBox.Text.Trim()))
            {
                MessageDialog.ShowInformation("Invalid value for Time interval for VD");
                if (ExtraBox.IsEnabled)
                {
                    ExtraBox.Focus();
                }
                return result;
            }
            if (ExtraBox.IsEnabled)
            {
                if (TextOption.GetIntFromText(ExtraBox.Text.Trim()) <= 0)
                {
                    MessageDialog.ShowInformation("Invalid value for Time interval for VD");
                    ExtraBox.Focus();
                    return result;
                }
            }



            // The date format is checked last, after all numeric fields.
            if (FormatCombo.SelectedIndex < 0)
            {
                MessageDialog.ShowInformation("Please select a valid date format ");
                if (FormatCombo.IsEnabled)
                {
                    FormatCombo.Focus();
                }
                return result;
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Uses the selected item's text as a custom DateTime format string and shows the formatted
        /// sample in the second preview. When the selection is cleared, AddedItems is empty and
        /// indexing it throws. A pattern that DateTime.ToString rejects throws FormatException.
        /// Either exception hides the preview. For example, the pattern "yyyy" shows the current
        /// year.
        /// </summary>
        private void timezone_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem selectedTimezone = (ComboBoxItem)e.AddedItems[0];
                string format = selectedTimezone.Content.ToString();
                // The sample uses hour 18, so 12-hour and 24-hour patterns render differently.
                DateTime dt = new DateTime(DateTime.Now.Year, 11, 20, 18, 55, 35);

                SecondPreviewValue.Content = dt.ToString(format);

                SecondPreviewHeader.Visibility = Visibility.Visible;
                SecondPreviewValue.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
                SecondPreviewHeader.Visibility = Visibility.Collapsed;
                SecondPreviewValue.Visibility = Visibility.Collapsed;
                SecondPreviewValue.Content = "Invalid Format";
            }
            isValid();
        }

        /// <summary>
        /// Same as timezone_SelectionChanged, but writes to the first preview pair.
        /// </summary>
        private void tz_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem selectedTimezone = (ComboBoxItem)e.AddedItems[0];
                string format = selectedTimezone.Content.ToString();
                DateTime dt = new DateTime(DateTime.Now.Year, 11, 20, 18, 55, 35);

                FirstPreviewValue.Content = dt.ToString(format);

                FirstPreviewValue.Visibility = Visibility.Visible;
                FirstPreviewHeader.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {
                FirstPreviewValue.Visibility = Visibility.Collapsed;
                FirstPreviewHeader.Visibility = Visibility.Collapsed;
                FirstPreviewValue.Content = "Invalid Format";
            }
            isValid();
        }

        /// <summary>
        /// Closes without saving, so unsaved edits are dropped.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A format change only updates the Generate and Reset buttons; it shows no preview.
        /// </summary>
        private void dateFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            isValid();
        }
    }
}
