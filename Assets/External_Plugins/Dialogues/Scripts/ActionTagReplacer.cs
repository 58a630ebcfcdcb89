using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Replaces custom <action> tags with sprite tags.
/// Example: from and to <action name="BUTTON(Black2)"> -> <sprite name="BUTTON(Black2)">
/// This change, doesn't create any garbage and is faster than regex
/// uses a pooled stringbuilder to avoid allocations
/// </summary>
public static class ActionTagReplacer
{
    // Cache StringBuilders to avoid allocations
    [ThreadStatic] private static StringBuilder _sbCache;

    public readonly struct ReplaceResult
    {
        public readonly string Text;
        public readonly bool HasReplacements;

        public ReplaceResult(string text, bool hasReplacements)
        {
            Text = text;
            HasReplacements = hasReplacements;
        }
    }

    #region Core replacement (zero-LINQ, zero-regex)

    /// <summary>
    /// Matching is ordinal and exact, so a tag spaced or quoted any other way is left untouched.
    /// </summary>
    private const string Prefix = "<action name=\"";

    /// <summary>
    /// The cache holds one builder per thread. Renting empties the slot, so a nested call gets a
    /// fresh builder rather than the one in use.
    /// </summary>
    private static StringBuilder RentSb(int capacity)
    {
        var sb = _sbCache;
        if (sb == null)
        {
            // Create new one
            sb = new StringBuilder(capacity);
        }
        else
        {
            _sbCache = null; // Take it from cache
            sb.Clear();
            sb.EnsureCapacity(capacity);
        }

        return sb;
    }

    private static string ReturnSb(StringBuilder sb)
    {
        string result = sb.ToString();

        // Keep cache lean: discard if way too big
        if (sb.Capacity <= 8 * 1024)
        {
            _sbCache = sb;
        }

        return result;
    }


    /// <summary>
    /// Replaces custom <action> tags with sprite tags.
    /// </summary>
    /// <param name="input">string to replace</param>
    /// <param name="findNameOf">function to find the name of the sprite</param>
    /// <returns>tupple with the new string and if there were replacements</returns>
    public static ReplaceResult ReplaceWithResult(string input, Func<string, string> findNameOf)
    {
        if (string.IsNullOrEmpty(input))
        {
            // Null or empty input comes back as it is.
            return new ReplaceResult(input, false);
        }

        int firstTagStart = input.IndexOf(Prefix, StringComparison.Ordinal);
        if (firstTagStart < 0)
        {
            return new ReplaceResult(input, false);
        }

        // Rough estimation: original length + some extra efforts
        int estimatedCapacity = input.Length + 32;
        var sb = RentSb(estimatedCapacity);

        int copyCursor = 0;
        int tagStart = firstTagStart;

        while (tagStart >= 0)
        {
            // Before-tag text
            sb.Append(input, copyCursor, tagStart - copyCursor);

            int attrValueStart = tagStart + Prefix.Length;
            int attrValueEnd = input.IndexOf('"', attrValueStart);
            // For an unterminated tag the rest is copied unchanged. HasReplacements is true only
            // if an earlier tag was already replaced.
            if (attrValueEnd < 0)
            {
                // Incomplete tag: append rest and exit
                sb.Append(input, tagStart, input.Length - tagStart);
                return new ReplaceResult(ReturnSb(sb), tagStart != firstTagStart);
            }

            // Anything between the closing quote and '>' is dropped from the output.
            int tagClose = input.IndexOf('>', attrValueEnd + 1);
            if (tagClose < 0)
            {
                // Error, append rest and exit
                sb.Append(input, tagStart, input.Length - tagStart);
                return new ReplaceResult(ReturnSb(sb), tagStart != firstTagStart);
            }

            string tagName = input.Substring(attrValueStart, attrValueEnd - attrValueStart);
            // The looked-up name goes in as it is: <action name="Jump"> with "A" returned becomes
            // <sprite name="A">.
            string imageName = findNameOf(tagName);

            // Append new tag
            sb.Append("<sprite name=\"");
            sb.Append(imageName);
            sb.Append("\">");

            // Update cursor for next segment
            copyCursor = tagClose + 1;

            // Find next tag
            tagStart = input.IndexOf(Prefix, copyCursor, StringComparison.Ordinal);
        }

        // Remaining text
        sb.Append(input, copyCursor, input.Length - copyCursor);

        return new ReplaceResult(ReturnSb(sb), true);
    }

    #endregion

    /// <summary>
    /// Only the opening text is checked, so this is also true for a tag that ReplaceWithResult
    /// would leave unchanged.
    /// </summary>
    public static bool ContainsActionTags(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return false;
        }

        // Only looks for tags in the original string
        return input.IndexOf(Prefix, StringComparison.Ordinal) >= 0;
    }
}
