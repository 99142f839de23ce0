/*
 * A WPF value converter that shows a DateTime as text in the current thread culture's short date
 * pattern and turns edited text back into a DateTime. A null source becomes an empty string. Text
 * that fails to parse is handed back unchanged, so the binding receives the original value instead
 * of a date. The format string stored through SetFormat is not read by either direction of
 * conversion.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Data;

namespace Prototype
{
    public sealed class CurstomDateConverter : IValueConverter
    {
        //==================================================================
        #region CONSTRUCTOR
        public CurstomDateConverter() { }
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
                // The unboxing cast expects a DateTime or boxed DateTime; any other type throws
                // InvalidCastException.
                DateTime dt = (DateTime)value;
                // The pattern comes from Thread.CurrentThread.CurrentCulture, not from the culture
                // argument passed in by the binding.
                return dt.ToString(Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value.ToString();
            DateTime date;

            // DateTime.TryParse uses the current culture; on failure the original value is
            // returned instead of a default date.
            return (DateTime.TryParse(text, out date)) ? date : value;
        }
        #endregion
        //===================================================================
    }//class
}//namespace
