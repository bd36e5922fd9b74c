/// <summary>
/// Extensions for strings
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// Returns true if the string is null or empty
    /// </summary>
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
