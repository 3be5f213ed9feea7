/*
 * Lets a UI element be dragged by pressing on a chosen area. The element stays inside the canvas
 * bounds. A press records the offset from the pointer, each drag step moves and clamps the
 * element, and release ends the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField] private RectTransform _dragArea;

    private RectTransform rectTransform;
    private Canvas canvas;
    private Vector2 pointerOffset;
    
    private bool dragging;

    private const float HALF = 0.5f;
    private const float FULL = 1.0f;
    
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only presses inside the drag area start a drag; otherwise the flag stays false and
        // OnDrag ignores the motion.
        if (!RectTransformUtility.RectangleContainsScreenPoint(
                _dragArea, eventData.position, eventData.pressEventCamera))
            return;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out Vector2 localPoint);

        // Keeping this offset leaves the grabbed point under the pointer instead of snapping the
        // element's pivot to it.
        pointerOffset = rectTransform.anchoredPosition - localPoint;
        dragging = true;
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (!dragging)
        {
            return;
        }

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas.transform as RectTransform,
                eventData.position,
                eventData.pressEventCamera,
                out Vector2 localPoint))
        {
            Vector2 newPos = localPoint + pointerOffset;

            var parentRect = (canvas.transform as RectTransform).rect;
            var childRect = rectTransform.rect;
            var pivot = rectTransform.pivot;

            // The bounds treat anchoredPosition as measured from the canvas centre. With a canvas
            // 1920 wide, a child 400 wide and pivot x 0.5, x is clamped to the range from -760 to
            // 760.
            float minX = -parentRect.width * HALF + childRect.width * pivot.x;
            float maxX = parentRect.width * HALF - childRect.width * (FULL - pivot.x);
            float minY = -parentRect.height * HALF + childRect.height * pivot.y;
            float maxY = parentRect.height * HALF - childRect.height * (FULL - pivot.y);
            
            newPos.x = Mathf.Clamp(newPos.x, minX, maxX);
            newPos.y = Mathf.Clamp(newPos.y, minY, maxY);

            rectTransform.anchoredPosition = newPos;
        }
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        dragging = false;
    }
}
