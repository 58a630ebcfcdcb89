using UnityEngine;

/// <summary>An inspector section header (drawn larger than Header); no effect on the values.</summary>
public class BigHeaderAttribute : PropertyAttribute
{
    /// <summary>
    /// The label of the section, fixed when the attribute is built.
    /// </summary>
    public readonly string text;

    public BigHeaderAttribute(string text)
    {
        this.text = text;
    }
}
