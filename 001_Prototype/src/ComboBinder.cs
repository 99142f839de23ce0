using System.Collections.ObjectModel;
using System.Windows.Controls;
using Prototype.Business.Model.Lib;

namespace Prototype
{
    /// <summary>
    /// Selects a lookup entry in a combo box whose items are already bound.
    /// </summary>
    public static class ComboBinder
    {
        /// <summary>
        /// Selects the first item whose value (kept as the extra text) equals the given value, so
        /// the combo raises SelectionChanged; with no match the selection is left as it is.
        /// </summary>
        public static void SelectByValue(ComboBox combo, ObservableCollection<LookupItem> items, string value)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (TextOption.TextEquals(items[i].GetExtraText(), value))
                {
                    combo.SelectedIndex = i;
                    break;
                }
            }
        }
    }
}
