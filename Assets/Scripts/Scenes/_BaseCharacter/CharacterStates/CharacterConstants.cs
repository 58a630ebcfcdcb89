/*
 * Per-character tuning values held on a component: jump and dash counts, dash and block cooldowns,
 * stick and run thresholds, and velocity limits. Most of them are serializable reactive
 * properties, so they can be edited in the inspector and observed for changes.
 */
using R3;
using R3.Triggers;
using UnityEngine;

public class CharacterConstants : MonoBehaviour
{
    public SerializableReactiveProperty<int> maxJumps = new SerializableReactiveProperty<int>(0);
    public SerializableReactiveProperty<int> maxDash = new SerializableReactiveProperty<int>(0);

    /// <summary>
    /// Both cooldowns are in seconds and are compared against Time.time differences in
    /// CharacterConditions.Dash and in the block checks.
    /// </summary>
    public SerializableReactiveProperty<float> dashCooldown = new SerializableReactiveProperty<float>(0.1f);
    public SerializableReactiveProperty<float> blockCooldown = new SerializableReactiveProperty<float>(0.1f);

    // Read by the transition rules (TransitionsTableFactory): the stick's dead zone for crouching and the speed under which running stops.
    public float crouchStickThreshold = 0.5f;
    public float StopRunThresh = 0.1f;

    /// <summary>
    /// The defaults give symmetric limits from -50 to 50 on each axis.
    /// </summary>
    public SerializableReactiveProperty<float> minVerticalVelocity = new SerializableReactiveProperty<float>(-50);
    public SerializableReactiveProperty<float> maxVerticalVelocity = new SerializableReactiveProperty<float>(50);
    public SerializableReactiveProperty<float> minHorizontalVelocity = new SerializableReactiveProperty<float>(-50);
    public SerializableReactiveProperty<float> maxHorizontalVelocity = new SerializableReactiveProperty<float>(50);
}
