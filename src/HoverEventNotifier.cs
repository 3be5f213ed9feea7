/*
 * Passes a Button's hover and click on as C# events, but only while the button is interactable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverEventNotifier : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Button Button { get; private set; }

    public event Action<bool> OnHoverChanged;
    public event Action<bool> OnPointerEnterSound;
    public event Action OnClicked;

    private void Awake()
    {
        // Needs a Button on the same GameObject; otherwise Button is null and the next line
        // throws.
        Button = GetComponent<Button>();
        Button.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        Button.onClick.RemoveListener(OnClick);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Button.interactable == true)
        {
            OnHoverChanged?.Invoke(true);
            // The sound event fires only on enter, always with true.
            OnPointerEnterSound?.Invoke(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit is gated too, so if the button turns non-interactable while hovered, listeners
        // never get false.
        if (Button.interactable == true)
        {
            OnHoverChanged?.Invoke(false); 
        }
    }

    public void OnClick()
    {
        if(Button.interactable == true)
        {
            OnClicked?.Invoke();
        }
    }
}
