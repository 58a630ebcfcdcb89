using UnityEngine;

/// <summary>Plays a state of its animator by name (the hint's show and hide animations).</summary>
public class AnimatorPlayWithFixedRaceCondition : MonoBehaviour
{
    [SerializeField] private Animator animator;

    public void Play(string stateName)
    {
        animator.Play(stateName);
    }
}
