using System;
using System.Collections.ObjectModel;
using Prototype;
using Prototype.Business;
using Prototype.Business.Model.Lib;

/// <summary>
/// Utility for ordering criteria records
/// </summary>
internal sealed class CriteriaSorter
{
	#region Generate Methods
	/// <summary>
	/// Sort the options
	/// </summary>
	/// <param name="options">Options</param>
	/// <param name="sortedOptions">Sorted options</param>
	internal static void
	SortCriteriaRecords(ObservableCollection<MdCriteriaRecord> options, ObservableCollection<MdCriteriaRecord> sortedOptions)
	{
		// Wipe the dest clean
		sortedOptions.Clear();

		// Collect key lookup
		System.Collections.Generic.List<int> keys = new System.Collections.Generic.List<int>();
		// Collect orders by key lookup
		System.Collections.Generic.Dictionary<int, ObservableCollection<MdCriteriaRecord>> optionList =
			new System.Collections.Generic.Dictionary<int, ObservableCollection<MdCriteriaRecord>>();

		// Walk thru options
		for (int i = 0; i < options.Count; ++i)
		{
			// Build a key and list of order by ordernum
			MdCriteriaRecord order = options[i];
			// Records are grouped by OrderNum; within a group, input order is kept, so equal keys
			// sort stably.
			int key = order.OrderNum;
			ObservableCollection<MdCriteriaRecord> orders = null;
			if (optionList.ContainsKey(key))
			{
				orders = optionList[key];
			}
			else
			{
				orders = new ObservableCollection<MdCriteriaRecord>();
				optionList.Add(key, orders);
				// Keys are recorded once, when their group is first created, so the sorted list
				// has no duplicates.
				keys.Add(key);
			}
			orders.Add(order);
		}

		// Sort the keys
		keys.Sort();

		// Walk thru all the keys in order...
		for (int i = 0; i < keys.Count; ++i)
		{
			int key = keys[i];
			ObservableCollection<MdCriteriaRecord> orders = optionList[key];

			// Walk thru all the keys then...
			for (int j = 0; j < orders.Count; ++j)
			{
				MdCriteriaRecord order = orders[j];
				// Num is renumbered from 1 in output order, e.g. OrderNums 5, 2, 5 give record 2
				// as 1 and then the two 5s as 2 and 3.
				order.Num = sortedOptions.Count + 1;
				sortedOptions.Add(order);
			}
		}

		// The source and destination must be different collections, because Clear on a shared one
		// would empty the input first.
		if (options.Count != sortedOptions.Count)
		{
			MessageDialog.ShowError(WindowsText.OPTIONS_CRITERIA_MD_ORDER_FAILURE);
		}
	}
	#endregion
}
