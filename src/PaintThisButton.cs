/*
 * Wraps a UI button that raises OnClicked and then starts an FMOD sound, and shows either an
 * animated or a static check image. PlayAnimation starts the animated check only when neither
 * image is active and labels the sound's ButtonActivation parameter Active; otherwise it labels it
 * NotActive. SetChecked swaps to the static check, and ResetCheck hides both. The sound instance
 * is created in Awake and released in OnDestroy.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using FMOD.Studio;
using FMODUnity;

public class PaintThisButton : MonoBehaviour
{
    [SerializeField] 
    private Image _checkAnimation;
    [SerializeField] 
    private Image _check;

    private Button _button;

    private EventInstance _buttonSFX;
    
    public event Action OnClicked;

    private void Awake()
    {
        _button = GetComponent<Button>();
        
        _buttonSFX = RuntimeManager.CreateInstance("event:/UI_Miniatures_Paint");
    }

    private void Start()
    {
        _button.onClick.AddListener(ClickHandle);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveListener(ClickHandle);
        _buttonSFX.release();
    }

    private void ClickHandle()
    {
        OnClicked?.Invoke();

        _buttonSFX.start();
    }

    public void PlayAnimation()
    {
        if(_check.gameObject.activeSelf || _checkAnimation.gameObject.activeSelf)
        {
            _buttonSFX.setParameterByNameWithLabel("ButtonActivation", "NotActive");

            return;
        }

        _checkAnimation.gameObject.SetActive(true);

        _buttonSFX.setParameterByNameWithLabel("ButtonActivation", "Active");
    }

    public void SetChecked()
    {
        _checkAnimation.gameObject.SetActive(false);
        _check.gameObject.SetActive(true);
    }

    public void ResetCheck()
    {
        _checkAnimation.gameObject.SetActive(false);
        _check.gameObject.SetActive(false);
    }

    public void SetButtonActive(bool active) => _button.interactable = active;
}
