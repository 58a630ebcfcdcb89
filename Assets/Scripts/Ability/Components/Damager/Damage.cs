/*
 * Serializable bundle of hit settings: amount, knockback, screen shake, haptics, juggle curves,
 * energy gain, slow effect and an optional external force, with a reference to its IDamager and a
 * direction set at hit time. Only some fields have getters; the rest are read directly.
 */
using UnityEngine;
using Lofelt.NiceVibrations;

[System.Serializable]
public class Damage
{
    [SerializeField] private bool canBeBlocked = true;
    [HideInInspector] public Collider fromCollider;
    public int damage;
    public CameraScreenShakeSettings cameraScreenShakeSettings;
    public float knockback;
    public bool flipDamgeDirection;
    public bool isInstantKill;
    public HapticClip hapticClip;
    public CollectableParticleCollector collectableParticleCollector;

    public bool applyExternalForce;
    public ExternalForce externalForce;

    /// <summary>
    /// Not serialized; stays 0 until SetDirection is called, and GetDirection returns whatever was
    /// last stored.
    /// </summary>
    private int direction;

    public IDamager damageComponent;

    public bool startJuggle;

    public float juggleAnimationCurveYmultiplier = 1;
    /// <summary>
    /// Defaults are flat curves of value 1 over 0 to 1, with multiplier 1.
    /// </summary>
    public AnimationCurve juggleAnimationCurveY = AnimationCurve.Constant(0, 1, 1);

    public float juggleAnimationCurveXmultiplier = 1;
    public AnimationCurve juggleAnimationCurvex = AnimationCurve.Constant(0, 1, 1);

    public int gainEnergy;


    [Header("SLOW")]
    public bool applySlowEffect;
    public float slowAmount;
    public float slowDuration;

    public int GetAmount()
    {
        return damage;
    }

    public float GetKnockback()
    {
        return knockback;
    }

    public bool GetFlipDamageDirection()
    {
        return flipDamgeDirection;
    }

    public void SetDirection(int direction)
    {
        this.direction = direction;
    }

    public int GetDirection()
    {
        return direction;
    }

    public bool GetCanBeBlocked()
    {
        return canBeBlocked;
    }
}
