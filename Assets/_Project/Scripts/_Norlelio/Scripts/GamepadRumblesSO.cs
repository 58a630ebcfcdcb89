/*
 * Builds a name-to-HapticClip lookup by reflecting over the public category fields and their
 * public fields. Initialize must run before GetHapticClip, or every lookup returns null.
 */
using System.Collections.Generic;
using GamepadRumbles;
using Lofelt.NiceVibrations;
using UnityEngine;
using VContainer.Unity;

public class GamepadRumblesSO : ScriptableObject, IInitializable
{
    /// <summary>
    /// Private, so the public-field scan in Initialize skips it.
    /// </summary>
    private readonly Dictionary<string, HapticClip> hapticClips = new();
    
    public ApplicationUX ApplicationUX;
    public Footsteps Footsteps;
    public Impacts Impacts;
    public Music Music;
    public Nature Nature;
    public Objects Objects;

    public void Initialize()
    {
        var fields = GetType().GetFields();

        foreach (var field in fields)
        {
            var fieldValue = field.GetValue(this);

            if (fieldValue == null) continue;

            var nestedFields = fieldValue.GetType().GetFields();

            foreach (var nestedField in nestedFields)
            {
                var hapticClip = (HapticClip)nestedField.GetValue(fieldValue);
                // Keyed by field name alone, so a name repeated in two categories keeps the later
                // clip.
                hapticClips[nestedField.Name] = hapticClip;
            }
        }
    }

    public HapticClip GetHapticClip(string hapticClipName)
    {
        // Unknown names yield null rather than throwing.
        return hapticClips.GetValueOrDefault(hapticClipName);
    }
}
