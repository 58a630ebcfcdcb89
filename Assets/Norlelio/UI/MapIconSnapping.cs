/*
 * Keeps the map view centered on a nearby icon. At a throttled rate it finds the cached icon
 * closest to the viewport center and tweens the ScrollRect's normalized scroll position so that
 * icon sits in the middle, while telling the crosshair whether something is snapped. Update lets a
 * check run only when snapping is enabled, the map is neither zooming nor panning, the crosshair
 * entrance has finished, snapDelayAfterOpen has passed since enabling, and checkInterval has
 * elapsed. CheckForSnap, FindClosestIcon and SnapToIcon share _currentSnapTarget, which switches
 * the search radius between snapRadius and the tighter unsnapRadius. The icon cache is filled from
 * iconsTransform's direct children on enable and kept current through OnIconAdded, OnIconRemoved
 * and RefreshIconCache.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using VContainer;

public class MapIconSnapping : MonoBehaviour {
    [Header("Snap Settings")]
    [SerializeField] private float snapRadius = 100f;
    [SerializeField] private float unsnapRadius = 20f;
    [SerializeField] private bool enableSnapping = true;
    [SerializeField] private float snapDuration = 0.2f;
    [SerializeField] private Ease snapEase = Ease.OutQuad;
    [SerializeField] private float checkInterval = 0.1f;
    [SerializeField] private bool excludeLevelTextIcons = true;
    
    [Header("Performance")]
    [SerializeField] private bool onlyCheckVisibleIcons = true;
    [SerializeField] private int maxIconsToCheck = 50;
    [SerializeField] private float snapDelayAfterOpen = 0.3f;
    
    [Header("Wiring")]
    [SerializeField] private Map map;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Transform iconsTransform;
    [SerializeField] private RectTransform viewportCenter;
    [SerializeField] private MapCrosshair crosshair;
    [SerializeField] private RectTransform playerIcon;
    
    [Inject] public Func<SaveData> SaveDataFactory;
    
    private float _nextCheckTime;
    private List<RectTransform> _cachedIcons = new List<RectTransform>();
    private float _allowSnapAfterTime;
    private Tween _snapTween;
    private RectTransform _currentSnapTarget = null;
    /// <summary>
    /// Squared once in Start; changing snapRadius or unsnapRadius afterwards does not reach these
    /// copies.
    /// </summary>
    private float _snapRadiusSqr;
    private float _unsnapRadiusSqr;

    private void Start() {
        _snapRadiusSqr = snapRadius * snapRadius;
        _unsnapRadiusSqr = unsnapRadius * unsnapRadius;
    }

    private void OnEnable() {
        CacheIcons();
        
        _currentSnapTarget = null;
        _snapTween?.Kill();
        
        // Zero lets the first check run as soon as the opening delay has passed.
        _nextCheckTime = 0f;
        _allowSnapAfterTime = Time.unscaledTime + snapDelayAfterOpen;
        
        if (crosshair != null) {
            crosshair.SetSnapping(false);
        }
    }

    private void Update() {
        if (!enableSnapping) return;
        if (map.IsZoomAnimationPlaying || map.IsPanning) return;
        if (crosshair != null && crosshair.IsPlayingEntranceAnimation) return;
        
        if (Time.unscaledTime < _allowSnapAfterTime) return;
        
        if (Time.unscaledTime >= _nextCheckTime) {
            // Throttles checks to one per checkInterval, 0.1 s by default, on unscaled time so a
            // zero time scale does not stop them.
            _nextCheckTime = Time.unscaledTime + checkInterval;
            CheckForSnap();
        }
    }

    private void CacheIcons() {
        _cachedIcons.Clear();
        
        if (iconsTransform == null) return;
        
        // An inactive icon parent leaves the cache empty; FindClosestIcon retries caching whenever
        // it finds the cache empty.
        if (!iconsTransform.gameObject.activeInHierarchy) return;
        
        // Only direct children are cached, skipping the player icon and, when
        // excludeLevelTextIcons is set, any icon carrying MapIconText.
        foreach (Transform child in iconsTransform) {
            var rectTransform = child.GetComponent<RectTransform>();
            if (rectTransform != null && rectTransform != playerIcon) {
                if (excludeLevelTextIcons) {
                    var levelText = rectTransform.GetComponent<MapIconText>();
                    if (levelText != null) continue;
                }
                
                _cachedIcons.Add(rectTransform);
            }
        }
    }

    public void RefreshIconCache() {
        CacheIcons();
    }

    private void CheckForSnap() {
        if (scrollRect == null || scrollRect.viewport == null || iconsTransform == null) {
            return;
        }
        
        RectTransform viewport = scrollRect.viewport;
        Vector2 centerPosition = GetViewportCenter(viewport);
        
        RectTransform closestIcon = FindClosestIcon(centerPosition);
        
        // Only a new target starts a snap tween; finding the same icon again does nothing, so the
        // scroll is not re-animated on every check.
        if (closestIcon != null && closestIcon != _currentSnapTarget) {
            SnapToIcon(closestIcon);
            _currentSnapTarget = closestIcon;
            
            if (crosshair != null) {
                crosshair.SetSnapping(true);
            }
        } else if (closestIcon == null && _currentSnapTarget != null) {
            _currentSnapTarget = null;
            
            if (crosshair != null) {
                crosshair.SetSnapping(false);
            }
        }
    }

    private Vector2 GetViewportCenter(RectTransform viewport) {
        if (viewportCenter != null) {
            // An explicit center marker, when wired, takes precedence over the geometric middle of
            // the viewport; both are world positions, matching the icon positions.
            return viewportCenter.position;
        }
        return viewport.TransformPoint(viewport.rect.center);
    }

    private RectTransform FindClosestIcon(Vector2 viewportCenterPos) {
        if (_cachedIcons.Count == 0) {
            CacheIcons();
            if (_cachedIcons.Count == 0) return null;
        }
        
        RectTransform closest = null;
        // Hysteresis: a new snap needs an icon within snapRadius, but once snapped, only icons
        // within unsnapRadius count. With the defaults of 100 and 20, an icon 30 units off-center
        // is dropped (900 > 400), and the next check, back at 10000, can snap to it again.
        float minDistance = _currentSnapTarget != null ? _unsnapRadiusSqr : _snapRadiusSqr;
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
        
        int checkedCount = 0;
        for (int i = 0; i < _cachedIcons.Count; i++) {
            var iconRect = _cachedIcons[i];
            // The filters are repeated here because OnIconAdded inserts icons without them, and
            // icons may be deactivated after caching.
            if (iconRect == null || !iconRect.gameObject.activeSelf || iconRect == playerIcon) continue;
            
            if (excludeLevelTextIcons) {
                var levelText = iconRect.GetComponent<MapIconText>();
                if (levelText != null) continue;
            }
            
            if (onlyCheckVisibleIcons && !IsIconVisible(iconRect, viewport)) continue;
            
            // The cap counts only icons that passed the filters and applies in cache order, so
            // with 50, the 51st visible icon onward is never considered.
            checkedCount++;
            if (checkedCount > maxIconsToCheck) break;
            
            // Uses the pivot's world position, not the rect center, and drops z for a 2D distance.
            Vector2 iconPos = iconRect.position;
            float sqrDistance = (viewportCenterPos - iconPos).sqrMagnitude;
            
            if (sqrDistance < minDistance) {
                minDistance = sqrDistance;
                closest = iconRect;
            }
        }
        
        // Every search reports its result to the crosshair; SetSnapping ignores repeats, so
        // nothing changes when the state is the same.
        if (crosshair != null) {
            crosshair.SetSnapping(closest != null);
        }
        
        return closest;
    }

    private bool IsIconVisible(RectTransform iconRect, RectTransform viewport) {
        if (iconRect == null || viewport == null) return false;
        
        Vector3[] iconCorners = new Vector3[4];
        Vector3[] viewportCorners = new Vector3[4];
        
        iconRect.GetWorldCorners(iconCorners);
        viewport.GetWorldCorners(viewportCorners);
        
        // Corners 0 and 2 are bottom-left and top-right, giving axis-aligned bounds; any partial
        // overlap with the viewport counts as visible.
        var iconBounds = new Rect(
            iconCorners[0].x,
            iconCorners[0].y,
            iconCorners[2].x - iconCorners[0].x,
            iconCorners[2].y - iconCorners[0].y
        );
        
        var viewportRect = new Rect(
            viewportCorners[0].x,
            viewportCorners[0].y,
            viewportCorners[2].x - viewportCorners[0].x,
            viewportCorners[2].y - viewportCorners[0].y
        );
        
        return iconBounds.Overlaps(viewportRect);
    }

    private void SnapToIcon(RectTransform iconRect) {
        if (iconRect == null || scrollRect == null || scrollRect.content == null) {
            return;
        }
        
        _snapTween?.Kill();
        
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
        
        // Forces layout so the content and viewport rects read below reflect the current frame.
        Canvas.ForceUpdateCanvases();
        
        // Uses the x scale for both axes, so the content scale is treated as uniform.
        Vector2 contentSize = content.rect.size * content.localScale.x;
        
        Vector2 viewportSize = viewport.rect.size;
        
        // Zero-size rects would make the position maths meaningless, so no snap starts.
        if (contentSize.x <= 0 || contentSize.y <= 0 || viewportSize.x <= 0 || viewportSize.y <= 0) {
            return;
        }
        
        Vector2 iconCenter = iconRect.rect.center;
        Vector3 iconWorldCenter = iconRect.TransformPoint(new Vector3(iconCenter.x, iconCenter.y, 0f));
        
        Vector3 iconContentLocalPos = content.InverseTransformPoint(iconWorldCenter);
        Vector2 iconTargetPos = new Vector2(iconContentLocalPos.x, iconContentLocalPos.y);
        
        Vector2 contentRectMin = content.rect.min;
        // The icon position is measured from the content's bottom-left corner in scaled units,
        // matching how ScrollRect normalized positions run from the bottom-left.
        Vector2 iconContentPos = (iconTargetPos - contentRectMin) * content.localScale.x;
        
        float scrollableWidth = Mathf.Max(0, contentSize.x - viewportSize.x);
        float scrollableHeight = Mathf.Max(0, contentSize.y - viewportSize.y);
        
        // This offset puts the icon at the viewport middle, and it is clamped so the view never
        // scrolls past the content. Example: content 2000×2000 at scale 1, viewport 800×600, icon
        // at (1000, 500) from the bottom-left gives scrollable 1200×1400, offsets 600 and 200, and
        // normalized 0.5 and about 0.143.
        float offsetX = iconContentPos.x - viewportSize.x * 0.5f;
        float offsetY = iconContentPos.y - viewportSize.y * 0.5f;
        
        offsetX = Mathf.Clamp(offsetX, 0f, scrollableWidth);
        offsetY = Mathf.Clamp(offsetY, 0f, scrollableHeight);
        
        // When the content is no larger than the viewport on an axis, the current normalized
        // position is kept instead of dividing by zero.
        float normalizedX = scrollableWidth > 0.000001f ? offsetX / scrollableWidth : scrollRect.horizontalNormalizedPosition;
        float normalizedY = scrollableHeight > 0.000001f ? offsetY / scrollableHeight : scrollRect.verticalNormalizedPosition;
        
        // Joined tweens run in parallel, the ease applies across the whole sequence, and the
        // unscaled update keeps it moving under a zero time scale.
        Sequence snapSequence = DOTween.Sequence()
            .SetEase(snapEase)
            .SetUpdate(true)
            .SetTarget(this);
        
        // Only axes the ScrollRect allows scrolling on are animated.
        if (scrollRect.horizontal) {
            snapSequence.Join(
                DOTween.To(
                    () => scrollRect.horizontalNormalizedPosition,
                    x => scrollRect.horizontalNormalizedPosition = x,
                    normalizedX,
                    snapDuration
                )
            );
        }
        
        if (scrollRect.vertical) {
            snapSequence.Join(
                DOTween.To(
                    () => scrollRect.verticalNormalizedPosition,
                    y => scrollRect.verticalNormalizedPosition = y,
                    normalizedY,
                    snapDuration
                )
            );
        }
        
        _snapTween = snapSequence;
    }

    public void SetSnapEnabled(bool enabled) {
        enableSnapping = enabled;
        // Disabling stops the running snap and forgets the target, so re-enabling snaps afresh.
        if (!enabled) {
            _snapTween?.Kill();
            _currentSnapTarget = null;
        }
    }

    public void OnIconAdded(RectTransform iconRect) {
        // Contains keeps the list free of duplicates.
        if (iconRect != null && !_cachedIcons.Contains(iconRect)) {
            _cachedIcons.Add(iconRect);
        }
    }

    public void OnIconRemoved(RectTransform iconRect) {
        if (iconRect != null) {
            _cachedIcons.Remove(iconRect);
        }
    }

    private void OnDisable() {
        _snapTween?.Kill();
        _currentSnapTarget = null;
        if (crosshair != null) {
            crosshair.SetSnapping(false);
        }
    }

    private void OnDestroy() {
        _snapTween?.Kill();
        _cachedIcons.Clear();
    }
}
