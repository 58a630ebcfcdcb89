/*
 * Exposes a reactive bool and mirrors each value it takes into inspector UnityEvents: the value,
 * its inverse, and either valueTrue or valueFalse.
 */
using R3;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventsBool
{
    public UnityEvent<bool> value = new();
    public UnityEvent<bool> valueInverted = new();
    [Space(5)]
    public UnityEvent valueTrue = new();
    public UnityEvent valueFalse = new();
}

public class BoolComponent : MonoBehaviour
{
    [SerializeField] 
    protected SerializableReactiveProperty<bool> Value = new ();

    [SerializeField] 
    private UnityEventsBool valueChanged = new ();

    public Observable<bool> ValueChangedObservable => Value;

    private void Start()
    {
        // The property emits its current value on subscribe, so the events fire once at Start with
        // the initial value. Later writes of an unchanged value do not notify.
        Value.Subscribe(OnValueChanged).AddTo(this);
    }

    protected virtual void OnValueChanged(bool value)
    {
        valueChanged.value.Invoke(value);
        valueChanged.valueInverted.Invoke(!value);
        
        if (value)
            valueChanged.valueTrue.Invoke();

        if (!value)
            valueChanged.valueFalse.Invoke();
    }

    public void SetTrue()
    {
        Value.Value = true;
    }

    public void SetFalse()
    {
        Value.Value = false;
    }

    public void Flip()
    {
        Value.Value = !Value.Value;
    }
}
