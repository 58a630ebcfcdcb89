/*
 * Holds miscellaneous effect haptic clips (a boost, car engines and screeches, crumbling, ice
 * cubes, a movie projector) as serializable HapticClip fields with no behaviour.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    [Serializable]
    public class SoundEffects
    {
        public HapticClip Boost1;
        public HapticClip CarEngine1;
        public HapticClip CarEngine2;
        public HapticClip CarScreech1;
        public HapticClip CarScreech2;
        public HapticClip Crumbling1;
        public HapticClip IceCubes1;
        public HapticClip MovieProjector1;
    }
}
