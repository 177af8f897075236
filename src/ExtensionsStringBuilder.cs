using System.Text;

/// <summary>
/// Extensions for StringBuilder
/// </summary>
public static class ExtensionsStringBuilder
{
    /// <summary>
    /// Recursive function for ToString;
    /// </summary>
    private static void AppendIntRecursive(StringBuilder str, int num)
    {
        // Stops at zero, so no leading zero is ever written; a plain 0 is handled by
        // AppendPositiveInt.
        if (num == 0)
            return;

        int followingDigit = num / 10;
        AppendIntRecursive(str, followingDigit);

        // Recursing first writes the high digits before the low ones: 123 appends '1', '2', then
        // '3'.
        str.Append((char)('0' + (num - followingDigit * 10)));
    }

    /// <summary>
    /// Appends a positive integer to a StringBuilder
    /// </summary>
    public static void AppendPositiveInt(this StringBuilder me, int num)
    {
        // Zero and negative values both append a single '0'.
        if (num > 0)
            AppendIntRecursive(me, num);
        else
            me.Append('0');
    }

    /// <summary>
    /// Always use this method to clear a stringbuilder.
    /// Avoid using <B>string</B> setter.
    /// </summary>
    public static void Clear(this StringBuilder me)
    {
        me.Length = 0;
    }
}
