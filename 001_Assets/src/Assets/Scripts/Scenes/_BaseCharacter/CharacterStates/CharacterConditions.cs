using System;
using VContainer;
using UnityEngine;

public class CharacterConditions
{
    [Inject] public CharacterStateData Data;


    public void UpdateCharacterStateData(CharacterStateData characterStateData)
    {
        Data = characterStateData;
    }

    public bool Movement => Data.HorizontalMovementInput.Value != 0 && Data.variables.isGrounded.Value;

    public bool Jump => Data.variables.jumpsLeft.Value > 0;

    public bool Dash => Data.variables.dashLeft.Value > 0 &&
                        Time.time - Data.variables.lastDashTime.Value > Data.constants.dashCooldown.Value;

    public bool GroundBlock => Time.time - Data.variables.lastBlockTime.Value > Data.constants.blockCooldown.Value &&
                               Data.variables.isGrounded.Value;

    public bool AirBlock => Time.time - Data.variables.lastBlockTime.Value > Data.constants.blockCooldown.Value &&
                            Data.variables.isGrounded.Value == false;

    public bool LandAttack => Data.variables.hasAttacked.Value == false;

    public bool BlockInterruptible => Data.variables.blockInterruptible.Value;

    public bool HardFall => Data.characterActor.VerticalVelocity.magnitude > Data.hardLandVelocityThreshold.Value;

    public bool Crouch => Data.variables.isCrouchInputDown.Value && Data.variables.isGrounded.Value;
    public bool AttackChain => Data.variables.attackInterruptible.Value;

    public bool Fall => Data.variables.isGrounded.Value == false;

    public bool AirAttack => Data.variables.canAttackAir.Value;

    public bool WallGripDash =>
        Dash && !(Math.Sign(Data.HorizontalMovementInput.Value) == Data.animationHandler.GetFlip());

    public bool AttackSlide =>
        Math.Sign(Data.HorizontalMovementInput.Value) != 0 && !(Data.variables.attacksUnlocked.Value < 1);

    public bool WallGripFallDown =>
        Data.input[GamePlayAction.Down].CurrentValue == ActionButtonState.Down &&
        Data.variables.attackInterruptible.Value;

    public bool JumpAfterAttack => Jump && Data.variables.attackInterruptible.Value;

    public int AttacksUnlocked => Data.variables.attacksUnlocked.Value;
    public int AttacksCrouchUnlocked => Data.variables.attacksCrouchedUnlocked.Value;
    public bool AirDashUnlocked => Data.variables.airDashUnlocked.Value;
    public bool IsUpInputActionDown => Data.input[GamePlayAction.Up].IsDown();

    public bool AttackDown => Data.input[GamePlayAction.PrimaryAttack].IsDown();

    public bool AttackHeld => Data.variables.attackHeld.Value;

    public int AttackHoldUnlocked => Data.variables.attacksHoldUnlocked.Value;

    public bool IgnoreAttackHoldSuccessAndFailure => Data.variables.ignoreAttackHoldSuccessAndFailure.Value;

    public bool IgnoreAttackInterruptible => Data.variables.ignoreAttackInterruptible.Value;
    public bool AttackInterruptible => Data.variables.ignoreAttackInterruptible.Value || Data.variables.attackInterruptible.Value;
    
    public bool JumpInterruptible => Data.variables.jumpInterruptible.Value;
    
    public bool MovementInterruptible => Data.variables.movementInterruptible.Value;
    
    public bool AttackInterruptibleWithoutIgnore => Data.variables.attackInterruptible.Value;

    public bool StartHealing => Data.energyComponent.EnoughEnergyForHeal && !Data.healthComponent.IsHealthFull;
    public bool HealingIsPressed => Data.input[GamePlayAction.Heal].CurrentValue == ActionButtonState.Down;
    public bool IsGrounded => Data.variables.isGrounded.Value;
    public bool HealingCompound => StartHealing && HealingIsPressed && IsGrounded;
}
