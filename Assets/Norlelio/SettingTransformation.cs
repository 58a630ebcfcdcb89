using R3;

/// <summary>
/// One of a state's settings applied to a character variable: Apply sets the state's value on enter, Revert sets the
/// value given for outside the state on exit (CharacterStateBase).
/// </summary>
public class SettingTransformation<T>
{
    private readonly ReactiveProperty<T> property;
    private readonly T value;
    private readonly T revertValue;

    /// <summary>
    /// Both values are fixed here. Revert writes revertValue, not whatever the property held before
    /// Apply.
    /// </summary>
    public SettingTransformation(ReactiveProperty<T> property, T value, T revertValue)
    {
        this.property = property;
        this.value = value;
        this.revertValue = revertValue;
    }

    public void Apply() => property.Value = value;

    public void Revert() => property.Value = revertValue;
}
