/*
 * Holds nature and creature haptic clips (purring, roaring, rain, splashes, thunder) as
 * serializable HapticClip fields set in the Inspector, with no logic.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    [Serializable]
    public class Nature
    {
        public HapticClip CatPurr1;
        public HapticClip CreatureRoar1;
        public HapticClip Rain1;
        public HapticClip RaininCar1;
        public HapticClip RainonUmbrella1;
        public HapticClip Splash1;
        public HapticClip Thunder1;
        public HapticClip Thunder2;
    }
}
