/*
 * Builds the picker list of SKU type options, each labeled with its code and a description, and
 * checks a chosen SKU type against two rules, showing a warning dialog when a rule fails. The list
 * is rebuilt from constants on every call. The two checks are independent and show their own
 * warning before returning false, so callers only need to test the result.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Prototype;
using Prototype.Business.Model.Lib;

/// <summary>
/// Utility for list of sku types
/// </summary>
internal sealed class CodeCatalog
{
	#region Generate Methods
	/// <summary>
	/// Generate list of SKUType options
	/// </summary>
	/// <returns>List of options</returns>
	internal static ObservableCollection<LookupItem>
	BuildCodeItems()
	{
		ObservableCollection<LookupItem> optionTypes = new ObservableCollection<LookupItem>();

		// Generate a list of the sku type titles
		System.Collections.Generic.List<string> skuTypes = new System.Collections.Generic.List<string>();
		// The nine codes are sorted below, so the order of these adds does not affect the
		// resulting list.
		skuTypes.Add(GlobalValues.SKU_TYPE_DOLLAR);
		skuTypes.Add(GlobalValues.SKU_TYPE_EACH);
		skuTypes.Add(GlobalValues.SKU_TYPE_GRID);
		skuTypes.Add(GlobalValues.SKU_TYPE_INNER);
		skuTypes.Add(GlobalValues.SKU_TYPE_LPN);
		skuTypes.Add(GlobalValues.SKU_TYPE_MIX);
		skuTypes.Add(GlobalValues.SKU_TYPE_PALLETS);
		skuTypes.Add(GlobalValues.SKU_TYPE_SINGLE);
		skuTypes.Add(GlobalValues.SKU_TYPE_STYLE);

		// Generate a descriptions of the sku types
		System.Collections.Generic.Dictionary<string, string> skuDescs = new System.Collections.Generic.Dictionary<string, string>();
		// Dictionary.Add throws on a duplicate key, so the nine codes must be distinct. The loop
		// looks descriptions up by the uppercased, trimmed code, so each key here must already be
		// in that form or the lookup throws KeyNotFoundException.
		skuDescs.Add(GlobalValues.SKU_TYPE_DOLLAR, GlobalText.SKU_TYPE_DOLLAR_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_EACH, GlobalText.SKU_TYPE_EACH_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_GRID, GlobalText.SKU_TYPE_GRID_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_INNER, GlobalText.SKU_TYPE_INNER_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_LPN, GlobalText.SKU_TYPE_LPN_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_MIX, GlobalText.SKU_TYPE_MIX_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_PALLETS, GlobalText.SKU_TYPE_PALLETS_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_SINGLE, GlobalText.SKU_TYPE_SINGLE_DESC);
		skuDescs.Add(GlobalValues.SKU_TYPE_STYLE, GlobalText.SKU_TYPE_STYLE_DESC);

		// Sort
		skuTypes.Sort();

		// Build the collection
		for (int i = 0; i < skuTypes.Count; ++i)
		{
			string skuType = skuTypes[i];
			skuType = skuType.ToUpper().Trim();
			// The tip is the code, the dash text, the description and the period text. It is also
			// set as the item's text by SetText below.
			string tip = skuType + GlobalText.FORMAT_DASH + skuDescs[skuType] + GlobalText.FORMAT_PERIOD;

			LookupItem option = new LookupItem(skuType, skuType, tip);
			option.SetText(tip);
			optionTypes.Add(option);
		}
		return optionTypes;
	}

	/// <summary>
	/// Check if the sku type valid
	/// </summary>
	/// <param name="skuType">SKU type</param>
	/// <returns>Flag</returns>
	public static bool
	ValidateRequired(string skuType)
	{
		bool isValid = true;
		// Only null fails here; any other value, including an empty string, goes on to the
		// single-type check.
		if (skuType == null)
		{
			isValid = false;
			string error = GlobalText.SKU_TYPE_CANNOT_BE_EMPTY;
			MessageDialog.ShowWarning(error);
		}
		else
		if (TextOption.TextEquals(skuType, GlobalValues.SKU_TYPE_SINGLE))
		{
			isValid = false;
			string error = GlobalText.SKU_TYPE_CANNOT_BE_SINGLE;
			MessageDialog.ShowWarning(error);
		}
		return isValid;
	}

	/// <summary>
	/// Check if the sku type valid for qty break
	/// </summary>
	/// <param name="skuType">SKU type</param>
	/// <returns>Flag</returns>
	public static bool
	ValidateNotReserved(string skuType)
	{
		bool isValid = true;
		// Inner and pallet types are rejected. The warning names the type in upper case and adds a
		// line listing the valid types.
		if (TextOption.TextEquals(skuType, GlobalValues.SKU_TYPE_INNER) ||
				TextOption.TextEquals(skuType, GlobalValues.SKU_TYPE_PALLETS))
		{
			isValid = false;
			string error = string.Format(
									 GlobalText.QTY_BREAK_CANNOT_BE_TYPE, skuType.ToUpper());

			error = error + System.Environment.NewLine + GlobalText.QTY_BREAK_VALID_TYPES;
			MessageDialog.ShowWarning(error);
		}
		return isValid;
	}
	#endregion
}
