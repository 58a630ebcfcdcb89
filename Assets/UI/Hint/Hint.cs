/*
 * Lets a scene object show or hide a hint through the shared HintManager, using its stored key.
 * With playOnce set, the first hide sets hasBeenHidden, after which show and both hides do
 * nothing. Without playOnce the flag is still set but ignored.
 */
using VContainer;
using UnityEngine;

public class Hint : MonoBehaviour
{
    [Inject] public HintManager HintManager;

    [SerializeField, HideInInspector] private string key;
    [SerializeField] private bool playOnce;

    private bool hasBeenHidden = false;

    public string Key => key;

    public void ShowAssignedHint()
    {
        if (playOnce && hasBeenHidden)
            return;

        this.HintManager.ShowHintByKey(key);
    }

    public void HideHint()
    {
        if (playOnce && hasBeenHidden)
            return;

        this.HintManager.HideHint();
        hasBeenHidden = true;
    }

    public void HideInstant()
    {
        if (playOnce && hasBeenHidden)
            return;
        
        this.HintManager.HideInstant();
        hasBeenHidden = true;
    }
}
