/*
 * Displays one hint at a time. Showing sets the localized text key with optional format arguments
 * and plays the show state. The two hide methods play a hide state. All three animator state names
 * come from serialized fields.
 */
using UnityEngine;

public class HintManager : MonoBehaviour
{
    [SerializeField] private LocalizedTMP hint;
    [SerializeField] private AnimatorPlayWithFixedRaceCondition animator;
    [SerializeField] private string showName = "HintShow";
    [SerializeField] private string hideName = "HintHide";
    [SerializeField] private string hideInstantName = "HintHideInstant";

    public void ShowHintByKey(string key, params object[] args)
    {
        hint.SetKey(key, args);
        animator.Play(showName);
    }
    
    public void HideHint()
    {
        animator.Play(hideName);
    }

    public void HideInstant()
    {
        animator.Play(hideInstantName);
    }
}
