/*
 * Keeps _currentZoom and _targetZoom equal to the ScrollRect content's x scale, read at start and
 * read again whenever the normalized scroll position moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapZoomController : MonoBehaviour {
    [Header("Wiring")]
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Map map;
    
    private float _currentZoom = 1f;
    private float _targetZoom = 1f;
    private Vector2 _lastScrollPosition;

    private void Start() {
        if (scrollRect != null && scrollRect.content != null) {
            _currentZoom = scrollRect.content.localScale.x;
            _targetZoom = _currentZoom;
            _lastScrollPosition = new Vector2(
                scrollRect.horizontalNormalizedPosition,
                scrollRect.verticalNormalizedPosition
            );
        }
    }

    private void LateUpdate() {
        if (scrollRect != null) {
            Vector2 currentScrollPosition = new Vector2(
                scrollRect.horizontalNormalizedPosition,
                scrollRect.verticalNormalizedPosition
            );
            
            // Positions are compared frame to frame in normalized units, so 0.001 is a tenth of a
            // percent of the scrollable range; drift smaller than that per frame never triggers a
            // resync.
            if (Vector2.Distance(currentScrollPosition, _lastScrollPosition) > 0.001f) {
                if (scrollRect.content != null) {
                    _currentZoom = scrollRect.content.localScale.x;
                    _targetZoom = _currentZoom;
                }
            }
            _lastScrollPosition = currentScrollPosition;
        }
    }
}
