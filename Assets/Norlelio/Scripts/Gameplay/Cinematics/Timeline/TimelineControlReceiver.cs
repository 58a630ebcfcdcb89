/*
 * Exposes pause, resume and skip calls that forward to the injected CutSceneManager, each doing
 * nothing when none was injected.
 */
using UnityEngine;
using VContainer;

public class TimelineControlReceiver : MonoBehaviour
{
    [Inject] private CutSceneManager _cutSceneManager;
    
    /// <summary>
    /// Pause le timeline principal
    /// </summary>
    public void PauseTimeline()
    {
        // A call made before injection is silently ignored rather than throwing.
        if (_cutSceneManager != null)
        {
            _cutSceneManager.PauseCurrentTimeline();
        }
    }
    
    /// <summary>
    /// Reprend le timeline principal
    /// </summary>
    public void ResumeTimeline()
    {
        if (_cutSceneManager != null)
        {
            _cutSceneManager.ResumeTimeline();
        }
    }

    public void SkipCutscene()
    {
        if (_cutSceneManager != null)
        {
            _cutSceneManager.SkipCutScene();
        }
    }
}
