/*
 * Collects a user's contact details, registers the product with a license service, and saves those
 * details locally on success. The constructor fills the two lookup lists, each starting with an
 * empty placeholder, and restores earlier answers from UserSettings, including the stored selected
 * indexes. On OK the fields are validated, cleaned by makeSafe and joined into one
 * separator-delimited string, which is sent with the product key and a timestamp. The reply counts
 * as success only when it starts with a fixed prefix; then a status and every field are written
 * back to UserSettings and the dialog closes.
 */
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Prototype
{
    public sealed partial class DlgRegisterSoftware : Window
    {
        public DlgRegisterSoftware()
        {
            InitializeComponent();
            this.Owner = MainWindow.Instance;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;

            // The lists are assigned before the saved indexes are applied, because a SelectedIndex
            // only means something once the items exist.
            Title = GlobalConstants.GetProductDescription() + StringTable.GetString(-20686301);
            CategoryComboBox.ItemsSource = getCountryCode();
            RegionComboBox.ItemsSource = getLanguageCode();

            // Any failure while reading settings is swallowed so the dialog still opens, keeping
            // whatever fields were set before the failure.
            try
            {
                UserSettings lic = new UserSettings();
                EmailTextBox.Text = lic.GetSetting(lic.EmailKey) ?? string.Empty;
                CompanyTextBox.Text = lic.GetSetting(lic.CompanyKey) ?? string.Empty;
                ContactNameTextBox.Text = lic.GetSetting(lic.ContactNameKey) ?? string.Empty;
                CityTextBox.Text = lic.GetSetting(lic.CityKey) ?? string.Empty;
                PhoneTextBox.Text = lic.GetSetting(lic.PhoneKey) ?? string.Empty;

                // The stored values are list positions, so they restore the right entry only while
                // the list order matches the order at save time; getLanguageCode's order depends
                // on the cultures available on the machine.
                RegionComboBox.SelectedIndex = GetIntVal(lic.GetSetting(lic.RegionKey) ?? string.Empty);
                CategoryComboBox.SelectedIndex = GetIntVal(lic.GetSetting(lic.CategoryKey) ?? string.Empty);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns text into an int, returning 0 for empty, non-numeric or out-of-range text. Index 0
        /// is the empty placeholder at the top of both lists, and validation rejects it.
        /// </summary>
        int GetIntVal(string aval)
        {
            int ai = 0;
            try
            {
                ai = Int32.Parse(aval);
            }
            catch
            {
            }
            return ai;
        }

        void privPromptClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void privPromptOk_Click(object sender, RoutedEventArgs e)
        {
            OkButton.IsEnabled = false;
            this.Cursor = System.Windows.Input.Cursors.AppStarting;

            try
            {
                if (IsValidationValid() == false)
                    return;

                LicenseService service = new LicenseService();
                // The reply is lower-cased before the prefix test, and the timestamp uses a format
                // string from StringTable.
                String livalryResponse = service.Register(AppState.ProductKey, getMyInfo(), DateTime.Now.ToString(StringTable.GetString(-20686219)));
                bool isGood = livalryResponse.ToLower().StartsWith(StringTable.GetString(-20656388));
                
                if (!isGood)
                {
                    // A reply without the prefix shows an error and returns without saving,
                    // leaving the dialog open for another try.
                    MessageDialog.ShowProductMessage(StringTable.GetString(-20686232));
                    return;
                }

                MessageDialog.ShowInformation(StringTable.GetString(-20686204));

                // Settings are written only after a successful reply, so a failed attempt keeps
                // the answers saved earlier.
                UserSettings lic = new UserSettings();
                lic.SetSetting(lic.StatusKey, StringTable.GetString(-20660004));
                lic.SetSetting(lic.EmailKey, EmailTextBox.Text.Trim());
                lic.SetSetting(lic.CompanyKey, CompanyTextBox.Text.Trim());
                lic.SetSetting(lic.ContactNameKey, ContactNameTextBox.Text.Trim());
                lic.SetSetting(lic.CityKey, CityTextBox.Text.Trim());
                lic.SetSetting(lic.PhoneKey, PhoneTextBox.Text.Trim());
                // For the two lists the indexes are stored, not the item text; GetIntVal reads
                // them back in the constructor.
                lic.SetSetting(lic.RegionKey, RegionComboBox.SelectedIndex.ToString());
                lic.SetSetting(lic.CategoryKey, CategoryComboBox.SelectedIndex.ToString());
                Close();

            }
            catch (Exception)
            {
                MessageDialog.ShowProductMessage(StringTable.GetString(-20686043));
            }
            finally
            {
                this.Cursor = null;
                OkButton.IsEnabled = true;
            }
        }

        bool IsValidationValid()
        {
            // Checks run top to bottom and stop at the first failure, showing its message and
            // focusing that control; the comment box is not checked.
            if (EmailTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685994));
                EmailTextBox.Focus();
                return false;
            }

            if (IsValidEmail(EmailTextBox.Text.Trim()) == false)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685892));
                EmailTextBox.Focus();
                return false;
            }

            if (CompanyTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685948));
                CompanyTextBox.Focus();
                return false;
            }

            if (ContactNameTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685849));
                ContactNameTextBox.Focus();
                return false;
            }

            if (PhoneTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20656134));
                PhoneTextBox.Focus();
                return false;
            }

            if (CityTextBox.Text.Trim().Length <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20656299));
                CityTextBox.Focus();
                return false;
            }

            // Index 0 is the empty placeholder, so a list counts as chosen only at index 1 or
            // above.
            if (CategoryComboBox.SelectedIndex <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685887));
                CategoryComboBox.Focus();
                return false;
            }
            if (RegionComboBox.SelectedIndex <= 0)
            {
                MessageDialog.ShowInformation(StringTable.GetString(-20685777));
                RegionComboBox.Focus();
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds the registration string: edition name, then email, company, contact name, phone,
        /// city, category, region and comment, in that fixed order with one separator between each
        /// pair.
        /// </summary>
        String getMyInfo()
        {
            String message = string.Empty;
            String email = EmailTextBox.Text.Trim().ToLower();
            String company = CompanyTextBox.Text.Trim();
            String contactName = ContactNameTextBox.Text.Trim();
            String phone = PhoneTextBox.Text.Trim();
            String city = CityTextBox.Text.Trim();

            // IsValidationValid has already required both selections, so SelectedItem is set here.
            String category = CategoryComboBox.SelectedItem.ToString();
            String region = RegionComboBox.SelectedItem.ToString();

            String comment = CommentTextBox.Text.Trim();
            String podName = StringTable.GetString(-20685816);

            // The leading edition name differs for the desktop edition.
            bool inde = GlobalConstants.IsDesktopEdition();
            if (inde)
            {
                podName = StringTable.GetString(-20685704);
            }

            email = makeSafe(email);
            company = makeSafe(company);
            contactName = makeSafe(contactName);
            phone = makeSafe(phone);
            city = makeSafe(city);
            category = makeSafe(category);
            region = makeSafe(region);
            comment = makeSafe(comment);

            message = podName + StringTable.GetString(-20654842) + email + StringTable.GetString(-20654842) + company + StringTable.GetString(-20654842) + contactName + StringTable.GetString(-20654842) + phone + StringTable.GetString(-20654842) + city + StringTable.GetString(-20654842) + category + StringTable.GetString(-20654842) + region + StringTable.GetString(-20654842) + comment;
            return message;
        }

        /// <summary>
        /// Keeps each field from breaking the delimited message. Line breaks, form feeds, tabs,
        /// slashes, backslashes, pipes and double quotes become '-', and a value left empty after
        /// trimming becomes a fixed placeholder, so every field position is filled. For example, "
        /// a/b|c\t" becomes " a-b-c-" and trims to "a-b-c-".
        /// </summary>
        private String makeSafe(String val)
        {
            val = val.Replace('\n', '-');
            val = val.Replace('\r', '-');
            val = val.Replace('\f', '-');
            val = val.Replace('\t', '-');
            val = val.Replace(System.Environment.NewLine, StringTable.GetString(-20654539));

            val = val.Replace('\\', '-');
            val = val.Replace('/', '-');
            val = val.Replace('|', '-');
            val = val.Replace('\"', '-');
            val = val.Trim();

            if (val.Trim().Length <= 0)
            {
                val = StringTable.GetString(-20685719);
            }

            return val;
        }
        
        /// <summary>
        /// Accepts the address only when the pattern matches and deleting every match leaves
        /// nothing, so any text that no match covers makes it fail.
        /// </summary>
        public static bool IsValidEmail(String email)
        {
            String pattern =StringTable.GetString(-20685732);

            if (System.Text.RegularExpressions.Regex.IsMatch(email, pattern))
            {
                if (System.Text.RegularExpressions.Regex.Replace(email, pattern, String.Empty).Length == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Sorts the eight fixed entries, puts the empty placeholder first, and appends two more
        /// fixed entries after sorting so they stay at the end.
        /// </summary>
        List<String> getCountryCode()
        {
            List<String> StrList = new List<String>();
            
            StrList.Add(StringTable.GetString(-20685649));
            StrList.Add(StringTable.GetString(-20685672));
            StrList.Add(StringTable.GetString(-20685681));
            StrList.Add(StringTable.GetString(-20685600));
            StrList.Add(StringTable.GetString(-20685601));
            StrList.Add(StringTable.GetString(-20685515));
            StrList.Add(StringTable.GetString(-20685521));
            StrList.Add(StringTable.GetString(-20685568));

            StrList.Sort();
            StrList.Insert(0, string.Empty);

            StrList.Insert(StrList.Count, StringTable.GetString(-20685468));
            StrList.Insert(StrList.Count, StringTable.GetString(-20685462));
            return StrList;
        }

        /// <summary>
        /// Collects the distinct English region names of all specific cultures and sorts them, then
        /// inserts three fixed entries at the front in reverse order of insertion and puts the
        /// empty placeholder before them.
        /// </summary>
        List<String> getLanguageCode()
        {

            List<String> StrList = new List<String>();
            System.Globalization.CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures);
            if (cultures != null)
            {
                for (int i = 0; i < cultures.Length; i++)
                {
                    // Several cultures share one region, so the Contains check keeps each name
                    // only once.
                    System.Globalization.RegionInfo region = new System.Globalization.RegionInfo(cultures[i].LCID);
                    String language = region.EnglishName;
                    if (!StrList.Contains(language))
                    {
                        StrList.Add(language);
                    }
                }
            }

            StrList.Sort();
            StrList.Insert(0, StringTable.GetString(-20685474));
            StrList.Insert(0, StringTable.GetString(-20685502));
            StrList.Insert(0, StringTable.GetString(-20672968));
            StrList.Insert(0, string.Empty);

            return StrList;
        }
    }
}
