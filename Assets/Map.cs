/*
 * Builds and maintains map icons from save data and lets the player pan and zoom a scrollable map
 * in unscaled time. Awake subscribes to icon updates and replays the saved icons. Each icon is
 * matched to a prefab by type, placed by converting its world position for its level, and then
 * shown or hidden. Visible icons are reported to the snapping component as they are activated or
 * deactivated. Panning and zooming work on the ScrollRect content's uniform scale (read from x)
 * and its normalized scroll position. Both convert between that position and a pixel offset
 * through the scrollable range, which is the scaled content size minus the viewport size.
 * WakeUpNeo runs the opening in order: place and scale, then show icons, then animate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.UI;
using VContainer;
using VContainer.Unity;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Called once in Awake; the returned object supplies both the live icon stream and the already
    /// saved icons.
    /// </summary>
    [Inject] public Func<SaveData> SaveDataFactory;
    [Inject] public MiniMapLocatorSO miniMapLocatorSo;
    [Inject] public MainCharacterPlayableCharacterController mainCharacterController;
    [Inject] public IObjectResolver objectResolver;
    [Inject] public CurrentLevel currentLevel;
    
    [Header("Wiring")]
    [SerializeField] private Image mainCharacterMiniMapIcon;
    [SerializeField] private ScrollRect scrollRect;
    /// <summary>
    /// When true, PlayZoomAnimation eases with zoomCurve instead of zoomEase.
    /// </summary>
    [SerializeField] private bool useAnimationCurve = false;
    [SerializeField] private Transform iconsTransform;
    [SerializeField] private GameObject legendGameObject;

    public MapIconSnapping iconSnapping;
    public MapCrosshair crosshair;
    
    [Header("Pan")] 
    [SerializeField] private bool smoothPan = true;
    [SerializeField] private float panDuration = 0.15f;
    [SerializeField] private Ease panEase = Ease.OutQuad;
    
    [Header("Zoom Animation")]
    [SerializeField] private bool enableZoomAnimation = true;
    /// <summary>
    /// Scale the content is set to in PositionMapImmediate when enableZoomAnimation is on;
    /// PlayZoomAnimation then tweens it back to 1.
    /// </summary>
    [SerializeField] private float zoomStartScale = 3f;
    [SerializeField] private float zoomDuration = 0.5f;
    [SerializeField] private AnimationCurve zoomCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [SerializeField] private Ease zoomEase = Ease.OutBack;

    [Header("Zoom Settings")]
    [SerializeField] private float minZoom = 0.5f;
    [SerializeField] private float maxZoom = 2.0f;
    /// <summary>
    /// Scale units per second, applied with unscaled delta time, so ZoomIn and ZoomOut are meant to
    /// be called every frame while held.
    /// </summary>
    [SerializeField] private float zoomSpeed = 1.0f;

    [Header("Analog Pan Settings")]
    [SerializeField] private float leftStickPanSpeed = 500f;
    [SerializeField] private float rightStickPanSpeed = 500f;
    /// <summary>
    /// Compared against each stick's magnitude separately; a stick past it contributes its full
    /// vector, not a rescaled one.
    /// </summary>
    [SerializeField] private float analogDeadzone = 0.15f;
    [SerializeField] private bool useLeftStick = true;
    [SerializeField] private bool useRightStick = false;
    
    [Header("Keyboard Pan Settings")]
    [SerializeField] private float keyboardPanSpeed = 500f;
    
    [Header("Pan Fade Settings")]
    [SerializeField] private CanvasGroup panFadeCanvasGroup;
    /// <summary>
    /// Alpha the fade group moves to while panning; panFadeAlphaStart is the alpha restored when
    /// panning stops.
    /// </summary>
    [SerializeField] private float panFadeAlphaEnd;
    [SerializeField] private bool enablePanFade = true;
    [SerializeField] private float panFadeAlphaStart = 1f;
    [SerializeField] private float panFadeDuration = 0.2f;
    [SerializeField] private Ease panFadeEase = Ease.InOutQuad;
    
    /// <summary>
    /// Holds only icons that were actually instantiated, so a guid whose creation failed is retried
    /// on its next update.
    /// </summary>
    private Dictionary<Guid, GameObject> _mapIcons = new Dictionary<Guid, GameObject>();
    private Tween _panTween;
    private Tween _zoomTween;
    private Tween _panFadeTween;
    private bool _isPanning = false;
    /// <summary>
    /// Used only by CenterScrollOn, where it mirrors the vertical normalized target.
    /// </summary>
    [SerializeField] private bool invertVertical;

    /// <summary>
    /// False once the zoom tween has completed or been killed.
    /// </summary>
    public bool IsZoomAnimationPlaying => _zoomTween != null && _zoomTween.IsActive();
    public bool IsPanning => _isPanning;
    
    public void StopZoomAnimation()
    {
        // Kill(false) stops without jumping to the end value, so the content keeps whatever scale
        // the tween had reached.
        _zoomTween?.Kill(false);
    }

    public void RecenterOnPlayer()
    {
        if (mainCharacterMiniMapIcon != null)
        {
            // Tweened over panDuration, unlike the immediate recentering used during the zoom
            // animation.
            CenterScrollOn(mainCharacterMiniMapIcon.rectTransform, tween: true);
        }
    }

    /// <summary>
    /// Starting a pan kills a running zoom tween, leaving the content at its current scale; ending
    /// a pan does not restart it.
    /// </summary>
    public void SetPanning(bool isPanning)
    {
        _isPanning = isPanning;
        
        if (isPanning && IsZoomAnimationPlaying)
        {
            StopZoomAnimation();
        }
        
        if (crosshair != null)
        {
            crosshair.SetPanning(isPanning);
        }
        
        // Animate pan fade
        if (enablePanFade && panFadeCanvasGroup != null)
        {
            AnimatePanFade(isPanning);
        }
    }

    private void AnimatePanFade(bool isPanning)
    {
        // Killing the previous fade lets the new tween start from the current alpha, so quick
        // toggles do not fight over the value.
        _panFadeTween?.Kill(false);
        
        float targetAlpha = isPanning ? panFadeAlphaEnd : panFadeAlphaStart;
        _panFadeTween = DOTween.To(
            () => panFadeCanvasGroup.alpha,
            x => panFadeCanvasGroup.alpha = x,
            targetAlpha,
            panFadeDuration
        ).SetEase(panFadeEase).SetUpdate(true).SetTarget(this);
    }

    public void ZoomIn()
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        RectTransform content = scrollRect.content;
        // For example, zoomSpeed 1 at a 0.02 s frame raises the scale from 1.00 to 1.02, and Min
        // caps it at maxZoom.
        float zoomAmount = zoomSpeed * Time.unscaledDeltaTime;
        float newScale = Mathf.Min(content.localScale.x + zoomAmount, maxZoom);
        
        // Check if we're already at max (or very close to avoid floating point issues)
        if (Mathf.Approximately(content.localScale.x, newScale))
            return;
        
        ZoomToCenter(newScale);
    }

    public void ZoomOut()
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        RectTransform content = scrollRect.content;
        float zoomAmount = zoomSpeed * Time.unscaledDeltaTime;
        // Mirror of ZoomIn: the scale is lowered by the same per-frame amount and floored at
        // minZoom.
        float newScale = Mathf.Max(content.localScale.x - zoomAmount, minZoom);
        
        // Check if we're already at min (or very close to avoid floating point issues)
        if (Mathf.Approximately(content.localScale.x, newScale))
            return;
        
        ZoomToCenter(newScale);
    }

    /// <summary>
    /// Keeps the content point under the viewport centre fixed while rescaling. Example: content
    /// rect 1000 wide, viewport 500, scale 1, normalized 0.5 gives range 500, offset 250, centre
    /// 500, local point 500. At scale 2 the range is 1500, the point sits at 1000, the offset is
    /// 750, and the normalized position stays 0.5.
    /// </summary>
    private void ZoomToCenter(float newScale)
    {
        if (scrollRect == null || scrollRect.content == null)
            return;
        
        RectTransform content = scrollRect.content;
        // Falls back to the ScrollRect's own rect when no viewport is assigned; the same fallback
        // is used in PanMap and CenterScrollOn.
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
        float oldScale = content.localScale.x;
        
        // Calculate content size at old scale
        Vector2 oldContentSize = content.rect.size * oldScale;
        Vector2 viewportSize = viewport.rect.size;
        
        // Calculate scrollable range
        float scrollableWidth = Mathf.Max(0f, oldContentSize.x - viewportSize.x);
        float scrollableHeight = Mathf.Max(0f, oldContentSize.y - viewportSize.y);
        
        // Calculate current position of viewport center in content coordinates (at old scale)
        // The viewport center corresponds to the normalized scroll position
        float oldContentX = scrollableWidth > 0 ? scrollRect.horizontalNormalizedPosition * scrollableWidth : 0f;
        float oldContentY = scrollableHeight > 0 ? scrollRect.verticalNormalizedPosition * scrollableHeight : 0f;
        
        // Center point in content coordinates
        Vector2 oldCenterInContent = new Vector2(
            oldContentX + viewportSize.x * 0.5f,
            oldContentY + viewportSize.y * 0.5f
        );
        
        // Convert to local content space (accounting for scale) to get the point on content that's at viewport center
        Vector2 contentLocalPoint = oldCenterInContent / oldScale;

        // Apply new scale
        content.localScale = Vector3.one * newScale;
        
        // Force canvas update to recalculate layout
        Canvas.ForceUpdateCanvases();
        
        // Get new content size after scaling
        Vector2 newContentSize = content.rect.size * newScale;
        
        // Recalculate scrollable range with new scale
        float newScrollableWidth = Mathf.Max(0f, newContentSize.x - viewportSize.x);
        float newScrollableHeight = Mathf.Max(0f, newContentSize.y - viewportSize.y);
        
        // Calculate new position: we want the same content point to remain at viewport center
        // Convert the point from local content space to scaled space
        Vector2 pivotPointScaled = contentLocalPoint * newScale;
        
        // Calculate scroll positions needed so that pivotPointScaled appears at viewport center
        float newScrollX = pivotPointScaled.x - viewportSize.x * 0.5f;
        float newScrollY = pivotPointScaled.y - viewportSize.y * 0.5f;
        
        // Clamp to valid range and convert back to normalized (0-1)
        if (newScrollableWidth > 0)
        {
            newScrollX = Mathf.Clamp(newScrollX, 0f, newScrollableWidth);
            // Axes with no range keep their previous normalized position; unlike PanMap, this does
            // not check whether the ScrollRect allows that axis.
            scrollRect.horizontalNormalizedPosition = newScrollX / newScrollableWidth;
        }
        if (newScrollableHeight > 0)
        {
            newScrollY = Mathf.Clamp(newScrollY, 0f, newScrollableHeight);
            scrollRect.verticalNormalizedPosition = newScrollY / newScrollableHeight;
        }
        
        // Force canvas update to ensure scroll position is applied before next zoom
        Canvas.ForceUpdateCanvases();
    }
    
    public void ToggleLegend()
    {
        if (legendGameObject != null)
        {
            // Flips the legend; Awake starts it hidden.
            legendGameObject.SetActive(!legendGameObject.activeSelf);
        }
    }

    /// <summary>
    /// Each stick that passes the deadzone adds its vector times its speed in pixels per second.
    /// For example, a left stick at magnitude 0.2 with deadzone 0.15 pans at 0.2 × 500 = 100 px/s,
    /// and the summed result must exceed 0.01 to move the map.
    /// </summary>
    public void HandleAnalogInput(Vector2 leftStick, Vector2 rightStick)
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        Vector2 panDirection = Vector2.zero;

        // Process left stick
        if (useLeftStick && leftStick.magnitude > analogDeadzone)
        {
            panDirection += leftStick * leftStickPanSpeed;
        }

        // Process right stick
        if (useRightStick && rightStick.magnitude > analogDeadzone)
        {
            panDirection += rightStick * rightStickPanSpeed;
        }

        // Only pan if there's actual input
        if (panDirection.magnitude > 0.01f)
        {
            PanMap(panDirection);
        }
    }

    /// <summary>
    /// Each Navigate call moves the map by keyboardPanSpeed times one frame's unscaled delta, so it
    /// must be called every frame the key is held.
    /// </summary>
    public void NavigateUp()
    {
        PanMapKeyboard(Vector2.up);
    }

    public void NavigateDown()
    {
        PanMapKeyboard(Vector2.down);
    }

    public void NavigateLeft()
    {
        PanMapKeyboard(Vector2.left);
    }

    public void NavigateRight()
    {
        PanMapKeyboard(Vector2.right);
    }

    /// <summary>
    /// A unit direction times keyboardPanSpeed gives a velocity in pixels per second for PanMap.
    /// </summary>
    private void PanMapKeyboard(Vector2 direction)
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        Vector2 panDirection = direction * keyboardPanSpeed;
        PanMap(panDirection);
    }

    /// <summary>
    /// Converts a velocity into one frame's pixel step on the current scroll offset. Example:
    /// direction (500, 0) at 0.016 s is 8 px; with a 1000 px range at normalized 0.5, the offset
    /// goes 500 to 508, giving 0.508. Positive x and y move toward the right and top of the
    /// content.
    /// </summary>
    private void PanMap(Vector2 direction)
    {
        if (scrollRect == null || scrollRect.content == null)
            return;

        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
        
        // Calculate content size at current scale
        Vector2 contentSize = content.rect.size * content.localScale.x;
        Vector2 viewportSize = viewport.rect.size;
        
        // Calculate scrollable range
        float scrollableWidth = Mathf.Max(0f, contentSize.x - viewportSize.x);
        float scrollableHeight = Mathf.Max(0f, contentSize.y - viewportSize.y);
        
        // Only pan if content is larger than viewport
        if (scrollableWidth <= 0f && scrollableHeight <= 0f)
            return;

        // Apply frame-independent movement
        float deltaX = direction.x * Time.unscaledDeltaTime;
        float deltaY = direction.y * Time.unscaledDeltaTime;

        // Get current normalized position (0-1) and convert to absolute position
        float currentX = scrollRect.horizontalNormalizedPosition * scrollableWidth;
        float currentY = scrollRect.verticalNormalizedPosition * scrollableHeight;

        // Calculate new position and clamp to bounds
        float newX = Mathf.Clamp(currentX + deltaX, 0f, scrollableWidth);
        float newY = Mathf.Clamp(currentY + deltaY, 0f, scrollableHeight);

        // Convert back to normalized position (0-1)
        if (scrollRect.horizontal && scrollableWidth > 0f)
        {
            scrollRect.horizontalNormalizedPosition = newX / scrollableWidth;
        }
        
        if (scrollRect.vertical && scrollableHeight > 0f)
        {
            scrollRect.verticalNormalizedPosition = newY / scrollableHeight;
        }
    }

    /// <summary>
    /// Subscribes before replaying saved icons; a repeated guid from either source updates the
    /// existing icon instead of creating another.
    /// </summary>
    private void Awake()
    {
        SaveData saveData = SaveDataFactory();
        
        // AddTo(this) ties the subscription's lifetime to this component.
        saveData.mapIconDataSubject.Subscribe(tuple => AddIcon(tuple.Item1, tuple.Item2))
            .AddTo(this);
        
        foreach (var (guid, mapIconData) in saveData.mapIcons)
        {
            AddIcon(guid, mapIconData);
        }

        if (iconsTransform != null)
        {
            // The icon container stays hidden until ShowIcons; the legend stays hidden until
            // ToggleLegend.
            iconsTransform.gameObject.SetActive(false);
        }
        
        if (legendGameObject != null)
        {
            legendGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Creates an icon the first time a guid is seen and registers it with snapping, then applies
    /// the data through UpdateIcon for both new and existing icons.
    /// </summary>
    private void AddIcon(Guid guid, MapIconData data)
    {
        if (!_mapIcons.TryGetValue(guid, out GameObject go))
        {
            // Returns null when no prefab matches the type or the level cannot be mapped; nothing
            // is stored then.
            go = InstantiateIcon(data);
            if (go != null)
                _mapIcons[guid] = go;
            
            // Register with snapping system
            if (iconSnapping != null && go != null)
            {
                RectTransform iconRect = go.GetComponent<RectTransform>();
                if (iconRect != null)
                {
                    iconSnapping.OnIconAdded(iconRect);
                }
            }
        }

        if (go == null)
            return;

        UpdateIcon(go, data);
    }

    /// <summary>
    /// The icon's activeSelf doubles as its snapping registration state. It is unregistered only
    /// while active when being hidden, and registered only on an inactive-to-active change, so each
    /// activation is reported once.
    /// </summary>
    private void UpdateIcon(GameObject go, MapIconData data)
    {
        if (!data.isVisible)
        {
            // Unregister from snapping if it was visible
            if (go.activeSelf && iconSnapping != null)
            {
                RectTransform iconRect = go.GetComponent<RectTransform>();
                if (iconRect != null)
                {
                    iconSnapping.OnIconRemoved(iconRect);
                }
            }
            go.SetActive(false);
            return;
        }

        // The position is recomputed on every update, so icons follow changes in their world
        // position or level.
        var mapPosition = GetMapPosition(data.WorldPosition.ToUnityEngineVector3(), data.Level);
        if (!mapPosition.HasValue)
        {
            // Unregister from snapping if it was visible
            if (go.activeSelf && iconSnapping != null)
            {
                RectTransform iconRect = go.GetComponent<RectTransform>();
                if (iconRect != null)
                {
                    iconSnapping.OnIconRemoved(iconRect);
                }
            }
            go.SetActive(false);
            return;
        }

        go.transform.localPosition = mapPosition.Value;
        
        // Only LevelText icons carry text, and their prefab must have a MapIconText. HasKey marks
        // Text as a localization key for SetKey; otherwise the text is shown as given.
        if (data.Type == MapIconType.LevelText)
        {
            var mapIconText = go.GetComponent<MapIconText>();

            if (data.HasKey)
            {
                mapIconText.localizedText.SetKey(data.Text);
            }
            else
            {
                mapIconText.localizedText.text = data.Text;
            }
        }

        bool wasActive = go.activeSelf;
        go.SetActive(true);
        
        // Register with snapping if it just became active
        if (!wasActive && iconSnapping != null)
        {
            RectTransform iconRect = go.GetComponent<RectTransform>();
            if (iconRect != null)
            {
                iconSnapping.OnIconAdded(iconRect);
            }
        }
    }

    /// <summary>
    /// Uses the first prefab entry whose Type matches the icon type and logs an error if there is
    /// none.
    /// </summary>
    private GameObject InstantiateIcon(MapIconData data)
    {
        var mapIconPrefabsSO = miniMapLocatorSo.MapIconPrefabs.FirstOrDefault(mapIconPrefabsSO => mapIconPrefabsSO.Type == data.Type);

        if (mapIconPrefabsSO == null || mapIconPrefabsSO.Prefab == null)
        {
            _Logger.LogError($"No prefab found for MapIconType {data.Type}", writeToConsole: true);
            return null;
        }

        // The position is resolved before instantiating, so no object is created for an icon whose
        // level has no locator.
        var mapPosition = GetMapPosition(data.WorldPosition.ToUnityEngineVector3(), data.Level);
        if(mapPosition == null)
        {
            return null;
        }
        
        // Instantiating through the container gives the icon its injected dependencies, and
        // parents it under iconsTransform.
        var go = objectResolver.Instantiate(mapIconPrefabsSO.Prefab, iconsTransform);
        go.transform.localPosition = mapPosition.Value;

        return go;
    }

    /// <summary>
    /// Picks the first locator whose SceneName equals the level string; with no match it logs and
    /// returns null, which callers treat as unmappable.
    /// </summary>
    private Vector3? GetMapPosition(Vector3 worldPosition, string level)
    {
        var levelLocator = miniMapLocatorSo.LevelLocators.FirstOrDefault(locator => locator.SceneName == level);

        if (levelLocator == null)
        {
            _Logger.LogError($"No level locator found for scene '{level}'", writeToConsole: true);
            return null;
        }

        return MapMaskUpdater.WorldPositonToMapPosition(worldPosition, levelLocator, miniMapLocatorSo);
    }

    /// <summary>
    /// Places the player icon from the character's world position in the current level, applies the
    /// starting zoom scale, then centres immediately. Centering is done after scaling so the view
    /// starts centred at the scale the zoom animation begins from.
    /// </summary>
    public void PositionMapImmediate()
    {
        var mapPosition = GetMapPosition(mainCharacterController.transform.position, currentLevel.Value.Name());

        if (mapPosition == null)
        {
            return;
        }

        if (mainCharacterMiniMapIcon != null)
        {
            // The player icon is set by anchoredPosition, while other icons use localPosition.
            mainCharacterMiniMapIcon.rectTransform.anchoredPosition = mapPosition.Value;
        }

        // Apply initial zoom scale
        if (enableZoomAnimation && scrollRect.content != null)
        {
            // For example, with zoomStartScale 3 the content starts three times larger and
            // PlayZoomAnimation shrinks it to 1.
            scrollRect.content.localScale = Vector3.one * zoomStartScale;
        }
        
        // Force canvas update to ensure layout is correct before centering
        Canvas.ForceUpdateCanvases();
        
        // Now center scroll on the player position
        CenterScrollOn(mainCharacterMiniMapIcon.rectTransform, tween: false);
        
        // Force another canvas update to ensure everything is positioned correctly
        Canvas.ForceUpdateCanvases();
    }

    public void ShowIcons()
    {
        if (iconsTransform != null)
        {
            iconsTransform.gameObject.SetActive(true);
            
            // Force icon cache refresh after icons are shown
            if (iconSnapping != null)
            {
                // The snapping cache is refreshed only after the container is active, so it sees
                // the now-visible icons.
                iconSnapping.RefreshIconCache();
            }
        }
    }

    public void StartMapAnimations()
    {
        if (crosshair != null)
        {
            crosshair.PlayEntranceAnimation();
        }

        if (enableZoomAnimation)
        {
            PlayZoomAnimation();
        }
    }

    /// <summary>
    /// The order matters: positioning sets the starting scale and centre that the zoom tween
    /// animates from, and icons are shown before the animations begin.
    /// </summary>
    public void WakeUpNeo()
    {
        PositionMapImmediate();
        ShowIcons();
        StartMapAnimations();
    }

    /// <summary>
    /// DOScale tweens from the content's current scale to 1 over zoomDuration in unscaled time.
    /// Each update recentres on the player icon without tweening, so the player stays centred as
    /// the content shrinks, except while the user pans. An overshooting ease such as OutBack
    /// briefly takes the scale past 1.
    /// </summary>
    private void PlayZoomAnimation()
    {
        _zoomTween?.Kill();

        RectTransform content = scrollRect.content;
        if (content == null)
            return;

        _zoomTween = content.DOScale(Vector3.one, zoomDuration)
            .SetUpdate(true)
            .SetTarget(this)
            .OnUpdate(() =>
            {
                // Only restore center if user isn't actively panning
                if (!_isPanning && mainCharacterMiniMapIcon != null)
                {
                    CenterScrollOn(mainCharacterMiniMapIcon.rectTransform, tween: false);
                }
            });
        
        // Apply easing - either animation curve or ease function
        if (useAnimationCurve)
        {
            _zoomTween.SetEase(zoomCurve);
        }
        else
        {
            _zoomTween.SetEase(zoomEase);
        }
    }

    private void OnDisable()
    {
        // Kills the zoom and fade tweens without completing them, so the values stay where they
        // stopped.
        _zoomTween?.Kill();
        _panFadeTween?.Kill();
    }

    /// <summary>
    /// Scrolls so the target's rect centre lands at the viewport centre. The target's world centre
    /// is mapped into content space, offset from the content's rect min and scaled, then shifted by
    /// half the viewport, clamped and normalized. Example: content min (-500,-500), size 1000,
    /// scale 1, viewport 400, target (100,0) gives (600,500), range 600, desired (400,300) and
    /// normalized (0.667,0.5).
    /// </summary>
    private void CenterScrollOn(RectTransform target, bool tween)
    {
        if (target == null || scrollRect == null || scrollRect.content == null)
            return;

        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();

        // Force layout update to ensure all rect transforms are up to date
        Canvas.ForceUpdateCanvases();
        // Rebuilds are forced so the rect sizes and transforms read below reflect this frame's
        // scale and positions.
        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
        LayoutRebuilder.ForceRebuildLayoutImmediate(viewport);
        LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
        Canvas.ForceUpdateCanvases();

        var contentScale = content.localScale.x;
        var contentSize = content.rect.size * contentScale;
        var viewportSize = viewport.rect.size;

        // Zero or negative sizes return without scrolling.
        if (contentSize.x <= 0 || contentSize.y <= 0 || viewportSize.x <= 0 || viewportSize.y <= 0)
            return;

        // Calculate the world position of the center of the target's rect
        Vector2 targetCenterPoint = target.rect.center;
        Vector3 targetCenterWorld = target.TransformPoint(new Vector3(targetCenterPoint.x, targetCenterPoint.y, 0f));

        // Convert to the content's local space
        Vector3 targetCenterInContentLocal = content.InverseTransformPoint(targetCenterWorld);
        
        // Convert from content's local space (bottom-left origin) to scaled space
        Vector2 targetCenterInContentScaled = new Vector2(targetCenterInContentLocal.x, targetCenterInContentLocal.y) - content.rect.min;
        targetCenterInContentScaled *= contentScale;

        float maxScrollX = Mathf.Max(0f, contentSize.x - viewportSize.x);
        float maxScrollY = Mathf.Max(0f, contentSize.y - viewportSize.y);

        float desiredScrollX = targetCenterInContentScaled.x - viewportSize.x * 0.5f;
        float desiredScrollY = targetCenterInContentScaled.y - viewportSize.y * 0.5f;

        desiredScrollX = Mathf.Clamp(desiredScrollX, 0f, maxScrollX);
        desiredScrollY = Mathf.Clamp(desiredScrollY, 0f, maxScrollY);

        // An axis with no scroll range keeps its current normalized position instead of dividing
        // by zero.
        float targetHNorm = maxScrollX <= 1e-6f ? scrollRect.horizontalNormalizedPosition : desiredScrollX / maxScrollX;
        float targetVNorm = maxScrollY <= 1e-6f ? scrollRect.verticalNormalizedPosition : desiredScrollY / maxScrollY;

        // Invert vertical if needed (coordinate system differences)
        if (invertVertical && maxScrollY > 1e-6f)
        {
            targetVNorm = 1f - targetVNorm;
        }

        // The immediate path is used for initial placement and for the per-frame recentring during
        // the zoom tween.
        if (!tween)
        {
            if (scrollRect.horizontal)
                scrollRect.horizontalNormalizedPosition = targetHNorm;
            if (scrollRect.vertical)
                scrollRect.verticalNormalizedPosition = targetVNorm;
            return;
        }

        // Kills any earlier recentre so two tweens do not drive the scroll position at once.
        _panTween?.Kill();

        // Both axis tweens are joined to run in parallel over panDuration, eased as one sequence
        // with panEase on unscaled time.
        Sequence seq = DOTween.Sequence()
            .SetEase(panEase)
            .SetUpdate(true)
            .SetTarget(this);

        if (scrollRect.horizontal)
        {
            seq.Join(
                DOTween.To(
                    () => scrollRect.horizontalNormalizedPosition,
                    x => scrollRect.horizontalNormalizedPosition = x,
                    targetHNorm,
                    panDuration
                )
            );
        }

        if (scrollRect.vertical)
        {
            seq.Join(
                DOTween.To(
                    () => scrollRect.verticalNormalizedPosition,
                    y => scrollRect.verticalNormalizedPosition = y,
                    targetVNorm,
                    panDuration
                )
            );
        }

        _panTween = seq;
    }

    private enum CenterMiniMapOn
    {
        Player
    }
}
