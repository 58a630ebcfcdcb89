using System.Runtime.CompilerServices;

internal sealed class StringHash
{
    // FNV-1a 32-bit: good speed, low collision risk for small sets.
    internal static uint ComputeStringHash(string s)
    {
        uint hash = default;

        // Null yields 0, while the empty string keeps the offset basis.
        if (s != null)
        {
            hash = 2166136261;
            for (int i = 0; i < s.Length; i++)
            {
                // Hashes UTF-16 code units, not bytes; the product wraps modulo 2^32.
                hash = ((uint)s[i] ^ hash) * 16777619;
            }
        }

        return hash;
    }
}
