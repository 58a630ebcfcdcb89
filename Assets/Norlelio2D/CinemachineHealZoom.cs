/*
 * Zooms the active Cinemachine virtual camera in while a heal runs and back out when it ends.
 * Start subscribes to two Spine animation events and to the health component's heal-end stream.
 * The charge-start event begins a zoom-in, and the zoom-out event or a heal end switches to
 * zoom-out. Update then moves the lens field of view each frame, driven by _zoomProgress running
 * from 0 to 1 and by the per-camera FOVs cached in the two dictionaries. Only a
 * CinemachineVirtualCamera is zoomed; other camera types leave the cache empty.
 */
using Cinemachine;
using VContainer;
using UnityEngine;
using System.Collections.Generic;
using R3;

public class CinemachineHealZoom : MonoBehaviour
{
    [Header("Zoom Settings")]
    [SerializeField] private float zoomAmount = 10f;
    [SerializeField] private float zoomInDuration = 0.5f;
    [SerializeField] private float zoomOutDuration = 0.5f;
    [SerializeField] private AnimationCurve zoomInCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [SerializeField] private AnimationCurve zoomOutCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Inject] private CharacterStateData _characterStateData;
    [Inject] private HealthComponent _healthComponent;
    [Inject] private CinemachineBrainWrapper _cinemachineBrainWrapper;

    /// <summary>
    /// _isZooming gates all of Update, _isZoomingIn picks the phase, and _zoomProgress restarts at
    /// 0 for each phase.
    /// </summary>
    private bool _isZooming = false;
    private float _zoomProgress = 0f;
    private bool _isZoomingIn = false;
    /// <summary>
    /// Keyed by camera so that Update can tell whether the currently active camera was cached; both
    /// dictionaries are cleared before every new cache is taken.
    /// </summary>
    private Dictionary<CinemachineVirtualCameraBase, float> _originalFOV = new();
    private Dictionary<CinemachineVirtualCameraBase, float> _targetFOV = new();

    void Start()
    {
        // If any injection is missing, no subscriptions are made and the component never zooms.
        if (_characterStateData == null)
            return;

        if (_healthComponent == null)
            return;

        if (_cinemachineBrainWrapper == null)
            return;

        // AddTo(this) ties each subscription to this component's lifetime.
        _characterStateData.animationHandler.OnAnimationEventUnitObservable(_characterStateData.spineEvents.startCharge)
            .Subscribe(_ => OnHealStarted())
            .AddTo(this);

        _characterStateData.animationHandler.OnAnimationEventUnitObservable(_characterStateData.spineEvents.healZoomOut)
            .Subscribe(_ => OnHealEnded())
            .AddTo(this);

        _healthComponent.HealEnded
            .Subscribe(_ => OnHealEnded())
            .AddTo(this);
    }

    void OnHealStarted()
    {
        _isZooming = true;
        _isZoomingIn = true;
        _zoomProgress = 0f;
        CacheCurrentCameraOffsets();
    }

    void OnHealEnded()
    {
        // Leaves _isZooming set, so Update runs the zoom-out from whatever FOV the lens has now;
        // if no zoom was running, Update still returns early.
        _isZoomingIn = false;
        _zoomProgress = 0f;
    }

    void CacheCurrentCameraOffsets()
    {
        _originalFOV.Clear();
        _targetFOV.Clear();

        var activeCamera = _cinemachineBrainWrapper.ActiveVirtualCamera.Value;
        if (activeCamera == null) return;
        CinemachineVirtualCameraBase activeVirtualCamera = activeCamera as CinemachineVirtualCameraBase;
        if (activeVirtualCamera == null)
            return;

        var cvc = activeVirtualCamera as CinemachineVirtualCamera;
        if (cvc != null)
        {
            float originalFov = cvc.m_Lens.FieldOfView;
            _originalFOV[activeVirtualCamera] = originalFov;
            float targetFov = originalFov - zoomAmount; 
            _targetFOV[activeVirtualCamera] = targetFov;
        }
    }

    void Update()
    {
        if (!_isZooming)
            return;

        var activeCamera = _cinemachineBrainWrapper.ActiveVirtualCamera.Value;
        if (activeCamera == null) return;

        CinemachineVirtualCameraBase activeVirtualCamera = activeCamera as CinemachineVirtualCameraBase;
        if (activeVirtualCamera == null) return;

        var cvc = activeVirtualCamera as CinemachineVirtualCamera;
        if (cvc == null) return;

        if (_isZoomingIn)
        {
            // A camera switch during zoom-in re-caches and takes the new camera's current FOV as
            // its original, while progress carries on rather than restarting.
            if (!_originalFOV.ContainsKey(activeVirtualCamera))
            {
                CacheCurrentCameraOffsets();
            }

            // With the default 0.5 s duration and a 0.02 s frame, progress grows by 0.04 per frame
            // and reaches 1 after 25 frames.
            _zoomProgress += Time.deltaTime / zoomInDuration;
            _zoomProgress = Mathf.Clamp01(_zoomProgress);

            if (_originalFOV.ContainsKey(activeVirtualCamera) &&
                _targetFOV.ContainsKey(activeVirtualCamera))
            {
                float originalFov = _originalFOV[activeVirtualCamera];
                float targetFov = _targetFOV[activeVirtualCamera];
                float curveValue = zoomInCurve.Evaluate(_zoomProgress);
                // At progress 0.5 the default ease curve gives 0.5, so a zoom from 60 to 50 yields
                // 55.
                float currentFov = Mathf.Lerp(originalFov, targetFov, curveValue);
                cvc.m_Lens.FieldOfView = currentFov;
            }
        }
        else
        {
            _zoomProgress += Time.deltaTime / zoomOutDuration;
            _zoomProgress = Mathf.Clamp01(_zoomProgress);

            if (_originalFOV.ContainsKey(activeVirtualCamera))
            {
                float originalFov = _originalFOV[activeVirtualCamera];
                float currentFov = cvc.m_Lens.FieldOfView;
                float curveValue = zoomOutCurve.Evaluate(_zoomProgress);
                // Lerps from the current FOV rather than the zoomed one, so each frame closes part
                // of the remaining gap; at progress 1 the default curve returns 1 and lands
                // exactly on the original.
                float targetFov = Mathf.Lerp(currentFov, originalFov, curveValue);
                cvc.m_Lens.FieldOfView = targetFov;

                // Zooming stops and the cache is cleared only here, which requires the active
                // camera to still be in the cache.
                if (_zoomProgress >= 1f)
                {
                    _isZooming = false;
                    _originalFOV.Clear();
                    _targetFOV.Clear();
                }
            }
        }
    }
}
