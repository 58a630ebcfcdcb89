/*
 * Groups haptic clips for handled objects and household sounds, such as books, coins, keys, fans,
 * fireplaces, flashlights, hammers, keyboards, switches, velcro and saws, as public HapticClip
 * fields. It has no methods, so all playback behaviour lies with whatever reads these fields.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    /// <summary>
    /// [Serializable] lets Unity draw and save this class inline; switch clips are split by heavy,
    /// medium and light weight, each with numbered variants.
    /// </summary>
    [Serializable]
    public class Objects
    {
        public HapticClip Book1;
        public HapticClip Book2;
        public HapticClip Book3;
        public HapticClip Cash2;
        public HapticClip Coin1;
        public HapticClip DoorKnob1;
        public HapticClip Fan1;
        public HapticClip Fan2;
        public HapticClip Fireplace1;
        public HapticClip Fireplace2;
        public HapticClip Flashlight1;
        public HapticClip Flashlight2;
        public HapticClip Hammer1;
        public HapticClip Hammer2;
        public HapticClip Hammer3;
        public HapticClip Keyboard1;
        public HapticClip Keyboard2;
        public HapticClip Keyboard3;
        public HapticClip Keys1;
        public HapticClip Pen1;
        public HapticClip SwitchHeavy1;
        public HapticClip SwitchHeavy2;
        public HapticClip SwitchLight1;
        public HapticClip SwitchLight2;
        public HapticClip SwitchLight3;
        public HapticClip SwitchMed1;
        public HapticClip SwitchMed2;
        public HapticClip Velcro1;
        public HapticClip Velcro2;
        public HapticClip Woodsaw1;
        public HapticClip Woodsaw2;
        public HapticClip Woodsaw3;
    }
}
