/*
 * Lets a press anywhere on a Slider's rectangle jump its value to that spot. The screen point is
 * mapped into the rect's local space, its x becomes a 0–1 fraction, and that fraction is mapped
 * onto the slider's min–max range.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderClickToJump : MonoBehaviour, IPointerDownHandler
{
    private Slider _slider;
    private RectTransform _sliderRect;

    private void Awake()
    {
        _slider = GetComponent<Slider>();
        _sliderRect = _slider.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Bails out when the point can't be projected onto the rect's plane, since this call
        // returns false in that case.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _sliderRect,
                eventData.position,
                eventData.pressEventCamera,
                out var localPoint))
        {
            return;
        }

        // InverseLerp clamps to 0–1. For example, xMin -100, xMax 100 and x 50 give t 0.75, and on
        // a 0–10 slider that yields 7.5. Only x is read, so this suits a horizontal slider.
        float t = Mathf.InverseLerp(_sliderRect.rect.xMin, _sliderRect.rect.xMax, localPoint.x);

        _slider.value = Mathf.Lerp(_slider.minValue, _slider.maxValue, t);

    }
}
