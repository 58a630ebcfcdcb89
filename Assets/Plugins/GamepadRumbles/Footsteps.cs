/*
 * Holds footstep haptic clips for grass, gravel and snow as serializable HapticClip fields
 * assigned in the Inspector, with no logic.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    [Serializable]
    public class Footsteps
    {
        public HapticClip FootstepGrass1;
        public HapticClip FootstepGrass2;
        public HapticClip FootstepGrass3;
        public HapticClip FootstepGravel1;
        public HapticClip FootstepGravel2;
        public HapticClip FootstepGravel3;
        public HapticClip FootstepSnow1;
    }
}
