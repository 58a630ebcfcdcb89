/*
 * Holds one set of light tween settings and publishes it through an R3 subject whenever
 * TriggerZone is called. The nested serializable class carries the delay, the duration, the target
 * color and intensity, and a curve for each.
 */
using R3;
using UnityEngine;


public class LightZone : MonoBehaviour
{
    public LightZoneTweenSettings tweenSettings;

    public Observable<LightZoneTweenSettings> TweenSettingsObservable
    {
        get => tweenSettingsObservable;
    }

    public void TriggerZone()
    {
        tweenSettingsObservable.OnNext(tweenSettings);
    }

    private Subject<LightZoneTweenSettings> tweenSettingsObservable
        = new Subject<LightZoneTweenSettings>();

    [System.Serializable]
    public class LightZoneTweenSettings
    {
        public float duration;
        public float delay;

        public AnimationCurve intensityEase;
        public AnimationCurve colorEase;
        public Color color;
        public float intensity;
    }

}
