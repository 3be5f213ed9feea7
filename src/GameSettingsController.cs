/*
 * Settings panel. Init initialises each child control and wires the exit button to quit, and
 * OnDestroy removes that listener. Show and Hide fade the canvas group and switch raycast blocking
 * at once, so a hiding panel stops taking clicks while it is still fading.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsController : PannelUiController {
    [SerializeField] private PannelUiController[] _controls;
    [SerializeField] private Button               _exitGameButton;
    [SerializeField] private CanvasGroup          _canvasGroup;
    [SerializeField] private float _showAnimationDuration = 0.5f;


    public override void Init() {
        base.Init();
        _exitGameButton.onClick.AddListener(QuitTheGame);

        foreach (var control in _controls) {
            control.Init();
        }
    }

    private void OnDestroy() {
        _exitGameButton.onClick.RemoveListener(QuitTheGame);
    }

    public void Show() {
        _canvasGroup.DOFade(1, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = true;
    }

    public void Hide() {
        _canvasGroup.DOFade(0, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = false;
    }

    private void QuitTheGame() {
        // Unity ignores Application.Quit inside the editor, so this only closes a built player.
        Application.Quit();
    }
}
