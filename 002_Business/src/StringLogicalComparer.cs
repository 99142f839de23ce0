using System;

/// <summary>
/// Compares two strings the way a file list sorts names: runs of digits by their number, other
/// text without case, so "seq2" comes before "seq10". A null string sorts first.
/// </summary>
public static class StringLogicalComparer
{
	public static int Compare(string x, string y)
	{
		if (x == null || y == null)
			return (x == null ? 0 : 1) - (y == null ? 0 : 1);

		int i = 0, j = 0;
		while (i < x.Length && j < y.Length)
		{
			if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
			{
				int si = i, sj = j;
				while (i < x.Length && char.IsDigit(x[i])) i++;
				while (j < y.Length && char.IsDigit(y[j])) j++;
				string a = x.Substring(si, i - si).TrimStart('0');
				string b = y.Substring(sj, j - sj).TrimStart('0');
				int c = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
				if (c != 0)
					return c;
			}
			else
			{
				int c = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
				if (c != 0)
					return c;
				i++;
				j++;
			}
		}
		return (x.Length - i).CompareTo(y.Length - j);
	}
}
