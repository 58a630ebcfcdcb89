/*
 * Drives a UI crosshair image through normal, snapping, panning and entrance looks. Color eases
 * toward _targetColor every Update, while sprite swaps happen at once and scale changes run as
 * DOTween tweens set to ignore Time.timeScale. SetSnapping picks the sprite, color target and a
 * zoom scale. SetPanning shrinks or restores the scale but is ignored while the entrance tween
 * runs, and the entrance's completion re-applies a pan shrink that was already on. OnDisable
 * resets to normal and OnEnable then sets the scale to zero, so after a re-enable the crosshair
 * stays invisible until PlayEntranceAnimation grows it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapCrosshair : MonoBehaviour {
    [Header("Wiring")]
    [SerializeField] private Image crosshairImage;
    
    [Header("Visual Settings")]
    [SerializeField] private bool showCrosshair = true;
    [SerializeField] private Color normalColor = new Color(1, 1, 1, 0.5f);
    [SerializeField] private Color snapColor = new Color(0, 1, 0, 0.8f);
    [SerializeField] private float colorTransitionSpeed = 5f;
    
    [Header("Sprite Settings")]
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite snapSprite;
    
    [Header("Zoom Settings")]
    [SerializeField] private bool enableZoom = true;
    [SerializeField] private float normalScale = 1f;
    [SerializeField] private float snapScale = 1.3f;
    [SerializeField] private float zoomDuration = 0.2f;
    [SerializeField] private Ease zoomEase = Ease.OutBack;
    
    [Header("Pan Animation Settings")]
    [SerializeField] private bool enablePanAnimation = true;
    [SerializeField] private float panScaleDown;
    [SerializeField] private float panScaleDuration = 0.15f;
    [SerializeField] private Ease panScaleEase = Ease.InOutQuad;
    
    [Header("Entrance Animation")]
    [SerializeField] private bool enableEntranceAnimation = true;
    [SerializeField] private float entranceScaleDuration = 0.3f;
    [SerializeField] private Ease entranceScaleEase = Ease.OutBack;

    private bool _isSnapping = false;
    private bool _isPanning = false;
    /// <summary>
    /// Color that Update eases crosshairImage.color toward; only the snapping state, enabling and
    /// resetting change it.
    /// </summary>
    private Color _targetColor;
    /// <summary>
    /// The zoom, pan and entrance tweens are held separately because each animation kills only its
    /// own predecessor, although all three scale the same transform.
    /// </summary>
    private Tween _zoomTween;
    private Tween _panTween;
    private Tween _entranceTween;
    private bool _isPlayingEntranceAnimation = false;
    public bool IsPlayingEntranceAnimation => _isPlayingEntranceAnimation;
    
    /// <summary>
    /// _processingStateChange is true only inside ApplySnappingState; a SetSnapping call that
    /// arrives then is stored here and applied by Update on a later frame.
    /// </summary>
    private bool _pendingSnappingState = false;
    private bool _hasPendingSnappingState = false;
    private bool _processingStateChange = false;

    private void OnEnable() {
        _isSnapping = false;
        _isPanning = false;
        _targetColor = normalColor;
        _hasPendingSnappingState = false;
        _processingStateChange = false;
        _isPlayingEntranceAnimation = false;
        
        if (crosshairImage != null) {
            crosshairImage.sprite = normalSprite;
            crosshairImage.color = normalColor;
            // Starts at zero scale so the entrance animation can grow it from nothing; on the
            // first enable, Start restores normalScale afterwards.
            crosshairImage.transform.localScale = Vector3.zero;
        }
        
        UpdateVisibility();
        
        // A tween left running would keep scaling the transform away from the zero just set.
        _zoomTween?.Kill();
        _panTween?.Kill();
        _entranceTween?.Kill();
    }

    private void Start() {
        _targetColor = normalColor;
        UpdateVisibility();
        
        // Scale is restored only when a normal sprite is assigned; without one the crosshair keeps
        // the zero scale from OnEnable.
        if (crosshairImage != null && normalSprite != null) {
            crosshairImage.sprite = normalSprite;
            crosshairImage.transform.localScale = Vector3.one * normalScale;
        }
    }

    private void Update() {
        if (crosshairImage != null) {
            // Each frame closes a fraction of the remaining gap: at 60 fps with speed 5, t is
            // about 0.083, so roughly 8% of the color difference closes per frame, giving an eased
            // approach; a t above 1 clamps and jumps straight to the target.
            crosshairImage.color = Color.Lerp(crosshairImage.color, _targetColor, 
                Time.unscaledDeltaTime * colorTransitionSpeed);
        }
        
        // Applies a snapping value queued by SetSnapping during ApplySnappingState; the flag is
        // cleared first so the queued value runs once.
        if (_hasPendingSnappingState && !_processingStateChange) {
            _hasPendingSnappingState = false;
            ApplySnappingState(_pendingSnappingState);
        }
    }

    public void SetSnapping(bool isSnapping) {
        // Repeating the current state does nothing, so callers may report every check without
        // restarting the zoom tween.
        if (_isSnapping == isSnapping) return;
        
        if (_processingStateChange) {
            _pendingSnappingState = isSnapping;
            _hasPendingSnappingState = true;
            return;
        }
        
        ApplySnappingState(isSnapping);
    }
    
    private void ApplySnappingState(bool isSnapping) {
        _processingStateChange = true;
        _isSnapping = isSnapping;
        _targetColor = isSnapping ? snapColor : normalColor;
        
        if (crosshairImage != null) {
            // A missing sprite for the new state leaves the current sprite in place rather than
            // clearing it.
            if (isSnapping && snapSprite != null) {
                crosshairImage.sprite = snapSprite;
            } else if (!isSnapping && normalSprite != null) {
                crosshairImage.sprite = normalSprite;
            }
            
            // While panning, the pan tween owns the scale; skipping the zoom keeps two tweens from
            // scaling the same transform, and SetPanning(false) later restores the snap-or-normal
            // scale.
            if (enableZoom && !_isPanning) {
                AnimateZoom(isSnapping ? snapScale : normalScale);
            }
        }
        
        _processingStateChange = false;
    }

    public void SetPanning(bool isPanning) {
        if (_isPanning == isPanning) return;
        
        if (!enablePanAnimation) return;
        
        // Pan changes during the entrance are dropped, not queued; only a pan that was already on
        // when the entrance began is re-applied on its completion.
        if (_isPlayingEntranceAnimation) return;
        
        _isPanning = isPanning;
        
        if (isPanning) {
            AnimatePan(panScaleDown);
        } else {
            // Returns to whichever scale snapping implies, e.g. 1.3 while snapped and 1 otherwise
            // with the default fields.
            float currentScale = _isSnapping ? snapScale : normalScale;
            AnimatePan(currentScale);
        }
    }

    private void AnimateZoom(float targetScale) {
        // Kills only the previous zoom tween; a running pan tween is left alone.
        _zoomTween?.Kill();
        
        if (crosshairImage != null) {
            _zoomTween = crosshairImage.transform
                .DOScale(Vector3.one * targetScale, zoomDuration)
                .SetEase(zoomEase)
                .SetUpdate(true);
        }
    }

    private void AnimatePan(float targetScale) {
        _panTween?.Kill();
        
        if (crosshairImage != null) {
            _panTween = crosshairImage.transform
                .DOScale(Vector3.one * targetScale, panScaleDuration)
                .SetEase(panScaleEase)
                .SetUpdate(true);
        }
    }

    public void PlayEntranceAnimation() {
        if (!enableEntranceAnimation) {
            _isPlayingEntranceAnimation = false;
            return;
        }
        
        if (crosshairImage == null) {
            _isPlayingEntranceAnimation = false;
            return;
        }
        
        _entranceTween?.Kill();
        
        _isPlayingEntranceAnimation = true;
        
        // Because every call restarts from zero, a replay in mid-animation begins again from
        // nothing.
        crosshairImage.transform.localScale = Vector3.zero;
        
        _entranceTween = crosshairImage.transform
            .DOScale(Vector3.one * normalScale, entranceScaleDuration)
            .SetEase(entranceScaleEase)
            .SetUpdate(true)
            .OnComplete(() => {
                _isPlayingEntranceAnimation = false;
                
                // The entrance tween ends at normalScale, so a pan that was on before the entrance
                // is shrunk again here.
                if (_isPanning && enablePanAnimation) {
                    AnimatePan(panScaleDown);
                }
            });
    }

    public void SetVisible(bool visible) {
        // Hides or shows the image's GameObject, not this component, so Update and the tweens keep
        // running while it is hidden.
        showCrosshair = visible;
        UpdateVisibility();
    }

    public void ResetToNormalState() {
        // Tweens are killed before the scale is set so that none overwrites it afterwards.
        _zoomTween?.Kill();
        _panTween?.Kill();
        _entranceTween?.Kill();
        
        _isSnapping = false;
        _isPanning = false;
        _isPlayingEntranceAnimation = false;
        _hasPendingSnappingState = false;
        _processingStateChange = false;
        _targetColor = normalColor;
        
        if (crosshairImage != null) {
            crosshairImage.sprite = normalSprite;
            crosshairImage.color = normalColor;
            crosshairImage.transform.localScale = Vector3.one * normalScale;
        }
    }

    private void UpdateVisibility() {
        if (crosshairImage != null) {
            crosshairImage.gameObject.SetActive(showCrosshair);
        }
    }

    private void OnDisable() {
        ResetToNormalState();
    }

    private void OnDestroy() {
        _zoomTween?.Kill();
        _panTween?.Kill();
        _entranceTween?.Kill();
    }
}
