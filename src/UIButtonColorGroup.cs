/*
 * Tints a set of graphics together to follow a button's hover, press and release states. It uses a
 * separate hover colour when the button is not interactable. A hover flag decides whether
 * releasing the pointer brings back the highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonColorGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private Button _button;
    [SerializeField] private List<Graphic> graphicsToTint;

    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color highlightedColor = new Color(1f, 0.9f, 0.6f);
    [SerializeField] private Color blockHighlightedColor = new Color(1f, 0.9f, 0.6f);
    [SerializeField] private Color pressedColor = new Color(1f, 0.8f, 0.4f);
    [SerializeField] private float fadeDuration = 0.1f;

    /// <summary>
    /// Set on enter and cleared on exit, so a release can tell whether the pointer is still over
    /// the button.
    /// </summary>
    private bool _isPointerOver;

    private void SetColor(Color color)
    {
        foreach (var graphic in graphicsToTint)
        {
            if (graphic != null)
                graphic.CrossFadeColor(color, fadeDuration, true, true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isPointerOver = true;
        if (_button.interactable == true)
        {
            SetColor(highlightedColor);
        }
        else
        {
            SetColor(blockHighlightedColor);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isPointerOver = false;
        SetColor(normalColor);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A disabled button keeps its hover tint and shows no pressed state.
        if (_button.interactable == true)
        {
            SetColor(pressedColor);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Released outside the button, the normal colour set on exit stays.
        if (!_isPointerOver) return;

        if (_button.interactable == true)
        {
            SetColor(highlightedColor);
        }
        else
        {
            SetColor(blockHighlightedColor);
        }
    }
}
