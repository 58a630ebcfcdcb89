/*
 * Serializable R3 reactive properties for the player's unlockable abilities and limits, so
 * subscribers can react to changes.
 */
using System;
using R3;

[Serializable]
public class SaveDataUnlockables {
    /// <summary>
    /// Starts at one; fields built with new() start at 0 or false.
    /// </summary>
    public SerializableReactiveProperty<int> extraJumps = new(1);
    public SerializableReactiveProperty<int> extraDashes = new();
    public SerializableReactiveProperty<int> attacksUnlocked = new();
    public SerializableReactiveProperty<int> attacksHoldUnlocked = new();
    public SerializableReactiveProperty<int> attacksCrouchedUnlocked = new();
    /// <summary>
    /// Both attack chains default to a maximum of 4.
    /// </summary>
    public SerializableReactiveProperty<int> maxAttackChain = new(4);
    public SerializableReactiveProperty<int> maxAttackCrouchChain = new(4);

    public SerializableReactiveProperty<bool> isMiniMapUnlocked = new();
    public SerializableReactiveProperty<bool> isAmuletUnlocked = new();
    public SerializableReactiveProperty<bool> isAirDashUnlocked = new();
}
