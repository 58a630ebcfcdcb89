/*
 * Turns pointer and drag events on this UI object into the map's panning flag: pressing, beginning
 * a drag and every drag event turn panning on, while releasing or ending a drag turns it off.
 * Nothing happens when no map is wired.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapScrollDragDetector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    [SerializeField] private Map map;

    public void OnPointerDown(PointerEventData eventData) {
        if (map != null) {
            map.SetPanning(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (map != null) {
            map.SetPanning(false);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        if (map != null) {
            map.SetPanning(true);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (map != null) {
            map.SetPanning(true);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (map != null) {
            map.SetPanning(false);
        }
    }
}
