/*
 * Holds percussion haptic clips (cymbals, drums, kicks, snare and toms) as serializable HapticClip
 * fields assigned in the Inspector, with no other state.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    [Serializable]
    public class Music
    {
        public HapticClip Cymbal1;
        public HapticClip Cymbal2;
        public HapticClip Cymbal3;
        public HapticClip Drums1;
        public HapticClip Drums2;
        public HapticClip Kick1;
        public HapticClip Kick2;
        public HapticClip Snare1;
        public HapticClip Tom1;
        public HapticClip Tom2;
    }
}
