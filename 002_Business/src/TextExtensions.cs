using Prototype.Business.Model.Lib;

/// <summary>
/// The TextOption checks in the call form some handlers use: text.TextEquals(other) and
/// text.IsEmpty(), null-safe as TextOption's are.
/// </summary>
internal static class TextExtensions
{
	public static bool TextEquals(this string text, string other)
	{
		return TextOption.TextEquals(text, other);
	}

	public static bool IsEmpty(this string text)
	{
		return TextOption.IsEmpty(text);
	}
}
