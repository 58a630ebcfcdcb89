/*
 * Groups weapon haptic clips as public HapticClip fields: firing for bows, pistols, shotguns,
 * machine guns, sniper and sci-fi guns, distant gunshots, plus separate load and shell clips. It
 * only stores references set in the Inspector.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    /// <summary>
    /// Fire and load clips are distinct fields, so a weapon's reload feedback must be assigned
    /// separately from its shot.
    /// </summary>
    [Serializable]
    public class Weapons
    {
        public HapticClip BowRelease1;
        public HapticClip DistanceGunShot1;
        public HapticClip DistanceGunShot2;
        public HapticClip DistanceGunShot3;
        public HapticClip HeavyMachineGunFire1;
        public HapticClip HeavyMachineGunFire2;
        public HapticClip HeavyMachineGunLoad1;
        public HapticClip LightMachineGunFire1;
        public HapticClip LightMachineGunLoad1;
        public HapticClip PistolFire1;
        public HapticClip PistolFire2;
        public HapticClip PistolFire3;
        public HapticClip PistolLoad1;
        public HapticClip PistolLoad2;
        public HapticClip PistolLoad3;
        public HapticClip ScifiGunshot1;
        public HapticClip ShotgunFire1;
        public HapticClip ShotgunFire2;
        public HapticClip ShotgunFire3;
        public HapticClip ShotgunLoad1;
        public HapticClip ShotgunLoad2;
        public HapticClip ShotgunLoad3;
        public HapticClip ShotgunShell1;
        public HapticClip SniperFire1;
    }
}
