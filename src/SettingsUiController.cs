/*
 * Runs a two-tab settings panel. Init sets up the game and sound sub-panels, wires each tab button
 * to its handler, then opens the game tab. Each handler shows one sub-panel and hides the other.
 * It also tweens both buttons at once, moving the chosen button to its hide anchor and the other
 * to its show anchor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUiController : PannelUiController
{
    [Header("Game")]
    [SerializeField] GameSettingsController _game;
    [SerializeField] Button _gameButton;
    [SerializeField] RectTransform _gameButtonHidePosition;
    [SerializeField] RectTransform _gameButtonShowPosition;

    [Header("Sound")]
    [SerializeField] SoundSettingsController _sound;
    [SerializeField] Button _soundButton;
    [SerializeField] RectTransform _soundButtonHidePosition;
    [SerializeField] RectTransform _soundButtonShowPosition;

    [SerializeField] float _animationDuration = 0.3f;

    /// <summary>
    /// These are cached in Init and tweened by both handlers, so Init must run before either button
    /// is clicked.
    /// </summary>
    RectTransform _gameButtonRectTransform;
    RectTransform _soundButtonRectTransform;

    public override void Init()
    {
        base.Init();

        _game.Init();
        _sound.Init();

        _gameButtonRectTransform = _gameButton.GetComponent<RectTransform>();
        _soundButtonRectTransform = _soundButton.GetComponent<RectTransform>();

        _gameButton.onClick.AddListener(ShowGamePanel); 
        _soundButton.onClick.AddListener(ShowSoundPanel);

        // This is called last so the cached RectTransforms already exist, and the panel opens with
        // the game tab selected.
        ShowGamePanel();
    }

    private void OnDestroy()
    {
        _gameButton.onClick.RemoveListener(ShowGamePanel);
        _soundButton.onClick.RemoveListener(ShowSoundPanel);
    }

    void ShowGamePanel()
    {
        _game.Show();
        // Only anchoredPosition is read from the marker transforms, so they serve as position
        // presets. Both tweens share one duration and ease, so the two buttons move together.
        _gameButtonRectTransform.DOAnchorPos(_gameButtonHidePosition.anchoredPosition, _animationDuration).SetEase(Ease.InCirc);

        _sound.Hide();
        _soundButtonRectTransform.DOAnchorPos(_soundButtonShowPosition.anchoredPosition, _animationDuration).SetEase(Ease.InCirc);
    }

    void ShowSoundPanel()
    {
        _sound.Show();
        _soundButtonRectTransform.DOAnchorPos(_soundButtonHidePosition.anchoredPosition, _animationDuration).SetEase(Ease.InCirc);

        _game.Hide();
        _gameButtonRectTransform.DOAnchorPos(_gameButtonShowPosition.anchoredPosition, _animationDuration).SetEase(Ease.InCirc);
    }
}
