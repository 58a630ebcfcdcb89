using R3;
using UnityEngine;
using UnityEngine.Events;

/// <summary>A bar the character spins around: its point (followed by barSpinPosition while it moves) and the events of
/// the spin's start and end.</summary>
public class BarSpin : MonoBehaviour
{
    public Transform barSpinPoint;
    public ReactiveProperty<Vector3> barSpinPosition = new();
    public UnityEvent OnEnter;
    public UnityEvent OnExit;

    public Vector3 BarSpinPoint => barSpinPoint.position;

    /// <summary>
    /// Set every frame, but an unchanged position sends nothing, so subscribers only hear about
    /// moves.
    /// </summary>
    private void Update() => barSpinPosition.Value = BarSpinPoint;
}
