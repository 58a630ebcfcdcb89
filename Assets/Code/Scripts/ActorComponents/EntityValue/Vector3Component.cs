/*
 * Holds a serialized reactive Vector3 that subclasses write and others observe.
 */
using R3;
using UnityEngine;

public class Vector3Component : MonoBehaviour
{
    [SerializeField] protected SerializableReactiveProperty<Vector3> Value = new ();
    
    public Observable<Vector3> ValueChangedObservable => Value;
}
