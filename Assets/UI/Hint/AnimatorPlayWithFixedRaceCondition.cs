using UnityEngine;

// Plays an Animator state by name. A state asked for while the animator is not active and enabled (Unity drops it, or the
// animator's own start-up overrides it: the race) is kept and played on the first frame the animator is.
[RequireComponent(typeof(Animator))]
public class AnimatorPlayWithFixedRaceCondition : MonoBehaviour
{
    private string pendingState;

    public void Play(string stateName)
    {
        // A newer request replaces any pending one, so only the latest state plays.
        pendingState = stateName;
        PlayPending();
    }

    /// <summary>
    /// Retries every frame until the animator is active and enabled.
    /// </summary>
    private void Update() => PlayPending();

    private void PlayPending()
    {
        var animator = GetComponent<Animator>();
        if (pendingState == null || !animator.isActiveAndEnabled) return;
        animator.Play(pendingState);
        pendingState = null;
    }
}
