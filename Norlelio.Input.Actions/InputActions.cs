// The input action groups. Each name is the prefix of the mappers' "<Name>Map" lists; values are distinct
// (the handlers key dictionaries by value).

[InputAction]
public enum GamePlayAction
{
    Left,
    Right,
    Up,
    Down,
    LookUp,
    LookDown,
    Jump,
    Dash,
    Block,
    // The primary attack button; callers use PrimaryAttack (Attack and Primary stay for existing bindings).
    PrimaryAttack,
    Attack,
    Primary,
    AttackComboSpecial,
    AttackRanged,
    ThrowCard,
    Heal,
    Interact,
}

[InputAction]
public enum UIAction
{
    Up,
    Down,
    Left,
    Right,
    Submit,
    Confirm,
    Cancel,
    Delete,
    ToggleMenu,
    FocusUp,
    FocusDown,
    FocusLeft,
    FocusRight,
    MoveUp,
    MoveDown,
    Recenter,
}

[InputAction]
public enum SystemAction
{
    Interact,
    Shoot,
}

[InputAction]
public enum DebugAction
{
    FastTimeScale,
}

[InputAction]
public enum GamePlaySystemAction
{
    // No action of this group is used yet; one value keeps the group's compositor buildable.
    None,
}
