/*
 * Loads the three saved volumes (100 when absent) into their sliders and into SoundManager. After
 * that, it saves and forwards every slider change. Show and Hide fade the panel's CanvasGroup and
 * toggle its raycast blocking.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SoundSettingsController : PannelUiController
{
    [SerializeField] SoundSliderController _sfx;
    [SerializeField] SoundSliderController _music;
    [SerializeField] SoundSliderController _interface;
    [SerializeField] float _showAnimationDuration = 0.5f;
    [SerializeField] CanvasGroup _canvasGroup;
    [SerializeField] PannelUiController[] _controls;

    /// <summary>
    /// These strings equal SoundManager's SfxKey, MusicKey and InterfaceKey, so both classes share
    /// the stored values.
    /// </summary>
    const string _sfxVolumeKey = "SfxVolume";
    const string _musicVolumeKey = "MusicVolume";
    const string _interfaceVolumeKey = "InterfaceVolume";

    public override void Init()
    {
        base.Init();

        foreach (PannelUiController control in _controls) 
            control.Init();

        // Here an unsaved key defaults to 100, while SoundManager's getters fall back to 0.
        var sfxValue = PlayerPrefs.GetFloat(_sfxVolumeKey, 100f);
        var musicVolume = PlayerPrefs.GetFloat(_musicVolumeKey, 100f);
        var interfaceVolume = PlayerPrefs.GetFloat(_interfaceVolumeKey, 100f);

        // Setting a slider's value fires its change event. Handlers are attached only afterwards,
        // so this load is not saved back.
        _sfx.SetLoadedValue(sfxValue);
        _music.SetLoadedValue(musicVolume);
        _interface.SetLoadedValue(interfaceVolume);

        // Needs SoundManager.Instance already set by its Awake. The buses are updated explicitly
        // because the slider handlers aren't attached yet.
        SoundManager.Instance.ChangeSfxVolume(sfxValue);
        SoundManager.Instance.ChangeMusicVolume(musicVolume);
        SoundManager.Instance.ChangeInterfaceVolume(interfaceVolume);

        _sfx.OnValueChanged += SfxValueChangedHandler;
        _music.OnValueChanged += MusicValueChangedHandler;
        _interface.OnValueChanged += InterfaceValueChangedHandler;
    }

    private void OnDestroy()
    {
        _sfx.OnValueChanged -= SfxValueChangedHandler;
        _music.OnValueChanged -= MusicValueChangedHandler;
        _interface.OnValueChanged -= InterfaceValueChangedHandler;
    }

    void SfxValueChangedHandler(float value)
    {
        // Save flushes to disk right away, and SoundManager's setter then writes the same value to
        // the same key again.
        PlayerPrefs.SetFloat(_sfxVolumeKey, value);
        PlayerPrefs.Save();
        SoundManager.Instance.ChangeSfxVolume(value);
    }

    void MusicValueChangedHandler(float value)
    {
        PlayerPrefs.SetFloat(_musicVolumeKey, value);
        PlayerPrefs.Save();
        SoundManager.Instance.ChangeMusicVolume(value);
    }

    void InterfaceValueChangedHandler(float value)
    {
        PlayerPrefs.SetFloat(_interfaceVolumeKey, value);
        PlayerPrefs.Save();
        SoundManager.Instance.ChangeInterfaceVolume(value);
    }

    public void Show()
    {
        _canvasGroup.DOFade(1, _showAnimationDuration);
        // Raycast blocking flips at once while the fade is still running. The panel takes clicks
        // from the start of fade-in and stops at the start of fade-out.
        _canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        _canvasGroup.DOFade(0, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = false;
    }
}
