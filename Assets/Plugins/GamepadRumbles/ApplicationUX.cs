/*
 * Groups interface-feedback haptic clips (alerts, awards, beeps, buttons, hovers, pops, a shutter)
 * as plain HapticClip fields; [Serializable] lets Unity store it inline for Inspector assignment.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    [Serializable]
    public class ApplicationUX
    {
        public HapticClip Alert1;
        public HapticClip Award1;
        public HapticClip Beep1;
        public HapticClip Beep2;
        public HapticClip Beep3;
        public HapticClip Button1;
        public HapticClip Button2;
        public HapticClip Button3;
        public HapticClip Button4;
        public HapticClip CameraShutter1;
        public HapticClip Hover1;
        public HapticClip Hover2;
        public HapticClip Pop1;
    }
}
