/*
 * Groups impact haptic clips for bodies, bullets, metal, concrete, glass, wood, punches and a car
 * crash as public HapticClip fields; it holds references only and has no methods.
 */
using System;
using Lofelt.NiceVibrations;

namespace GamepadRumbles
{
    /// <summary>
    /// Being [Serializable], it is saved inline inside whatever component declares a field of this
    /// type, and any slot left unassigned holds no clip.
    /// </summary>
    [Serializable]
    public class Impacts
    {
        public HapticClip Body1;
        public HapticClip Body2;
        public HapticClip Body3;
        public HapticClip BulletCrack1;
        public HapticClip BulletCrack2;
        public HapticClip BulletCrack3;
        public HapticClip BulletMetal1;
        public HapticClip CarCrash1;
        public HapticClip CombatPunch1;
        public HapticClip CombatPunch2;
        public HapticClip Concrete1;
        public HapticClip Concrete2;
        public HapticClip Concrete3;
        public HapticClip Glass1;
        public HapticClip Glass2;
        public HapticClip Glass3;
        public HapticClip ImpactMetal1;
        public HapticClip Punch1;
        public HapticClip Wood1;
        public HapticClip Wood2;
        public HapticClip Wood3;
    }
}
