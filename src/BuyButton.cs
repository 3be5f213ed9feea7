/*
 * Wraps a UI Button so that a click is raised as a plain C# event, and lets other code turn the
 * button's interactability on or off.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyButton : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _buttonText;
    [SerializeField] private Button _button;

    public event Action OnClicked;

    private void Start()
    {
        // The listener is added in Start and removed in OnDestroy, so the click forwarding lasts
        // exactly as long as this component.
        _button.onClick.AddListener(ClickHandle);
    }
    private void OnDestroy()
    {
        _button.onClick.RemoveListener(ClickHandle);
    }
    private void ClickHandle()
    {
        // With no subscribers the click is ignored.
        OnClicked?.Invoke();
    }

    public void SetButtonUpgradeVisual()
    {
    }

    public void SetButtonBuyVisual()
    {
    }

    public void SetButtonActive(bool active) 
    {
        // Enabling or disabling interactable greys the button out without hiding it.
        _button.interactable = active;
    }
}
