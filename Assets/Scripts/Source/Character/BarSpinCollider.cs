using UnityEngine;

/// <summary>The character's collider that meets spin bars (CharacterStateData.barSpinCollider): touching a BarSpin makes it
/// the character's target bar and starts the spin.</summary>
public class BarSpinCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        var barSpin = other.GetComponentInParent<BarSpin>();
        if (barSpin == null)
        {
            return;
        }

        // Looked up on each entry, so this collider must sit under a CharacterStateData.
        var data = GetComponentInParent<CharacterStateData>();
        // The bar is set before the event fires, so the state it starts can already read it.
        data.variables.targetBarSpin.Value = barSpin;
        data.StateMachine.TriggerEvent(CharacterEvent.StartBarSpin);
    }
}
