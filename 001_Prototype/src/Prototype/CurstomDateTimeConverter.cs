/*
 * A WPF value converter that shows a DateTime using the format string set through SetFormat and
 * turns edited text back into a DateTime. SetFormat must be called before the converter is used if
 * a specific layout is wanted, because Convert reads the stored format on each call. A null source
 * becomes an empty string. Text that fails to parse is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Prototype
{
    public sealed class CurstomDateTimeConverter : IValueConverter
    {
        //==================================================================
        #region CONSTRUCTOR
        public CurstomDateTimeConverter() { }
        #endregion
        //==================================================================

        //==================================================================
        #region PRIVATE MEMBERS
        private string dateFormatString;
        #endregion
        //===================================================================

        //==================================================================
        #region PUBLIC METHODS
        public string GetFormat()
        {
            return dateFormatString;
        }

        public void SetFormat(string format)
        {
            dateFormatString = format;
        }
        #endregion
        //===================================================================

        //==================================================================
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            else
            {
                DateTime dt = (DateTime)value;
                // With no format set, GetFormat returns null and DateTime.ToString(null) falls
                // back to the general "G" format of the current culture.
                return dt.ToString(GetFormat());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value.ToString();
            DateTime date;

            // Parsing does not use the stored format; it uses DateTime.TryParse with the current
            // culture, so a layout can display fine but not parse back.
            return (DateTime.TryParse(text, out date)) ? date : value;
        }
        #endregion
        //===================================================================
    }//class
}//namespace
