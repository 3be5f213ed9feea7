/*
 * Runs a menu of miniature buttons. Clicking one activates the menu system with that button's
 * preview, fades the title out, fades the other buttons and hides the clicked one before the
 * detail visual appears. The back button and ResetMenu both lock the buttons and hide the visual.
 * Once it is hidden, they restore button positions, deactivate the menu system and bring the title
 * back. Init sets up the visual and the menu system, button events are subscribed in Start, and
 * they are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MiniaturesUiController : PannelUiController
{
    [SerializeField]
    private MiniatureButtonUi[] _miniatureButtonsUis;
    [SerializeField]
    private MiniatureMenuVisual _miniatureMenuVisual;

    [SerializeField]
    private MiniatureMenuSystem _miniatureMenuSystem;

    [SerializeField]
    private Button _backButton;

    [Header("Title")]
    [SerializeField]
    private CanvasGroup _titleCanvasGroup;
    [SerializeField]
    private float _titelFadeDuration = 0.5f;

    public MiniatureButtonUi[] MiniatureButtonUis => _miniatureButtonsUis;

    public override void Init()
    {
        base.Init();

        _miniatureMenuVisual.Init();
        _miniatureMenuSystem.Init();
    }

    private void Start()
    {
        _backButton.onClick.AddListener(ResetHandle);

        SubscribeToAllButtons();
    }

    private void OnDestroy()
    {
        _backButton.onClick.RemoveListener(ResetHandle);

        UnsubscribeToAllButtons();
    }

    private void OnDisable()
    {
        // Disabling the panel resets it, so it reopens with the title visible and the menu system
        // inactive.
        ResetMenu();
    }

    private void SubscribeToAllButtons()
    {
        foreach (MiniatureButtonUi button in _miniatureButtonsUis)
            button.OnClicked += ShowHandle;
    }

    private void UnsubscribeToAllButtons()
    {
        foreach (MiniatureButtonUi button in _miniatureButtonsUis)
            button.OnClicked -= ShowHandle;
    }

    public void ResetHandle()
    {
        foreach (var miniatureButton in _miniatureButtonsUis)
        {
            // Buttons are locked before the hide animation so no new selection starts while it
            // plays.
            miniatureButton.SetButtonInteractable(false);
        }

        _miniatureMenuVisual.Hide(() =>
        {
            foreach (var miniatureButton in _miniatureButtonsUis)
            {
                miniatureButton.ResetPosition(false);
            }

            _miniatureMenuSystem.gameObject.SetActive(false);

            // The back path fades the title in, while ResetMenu sets it instantly and passes true
            // instead of false to Hide.
            _titleCanvasGroup.DOFade(1, _titelFadeDuration);
        }, false);
    }

    private void ShowHandle(MiniatureButtonUi miniatureButton)
    {
        _miniatureMenuSystem.gameObject.SetActive(true);
        _miniatureMenuSystem.InitializePreview(miniatureButton);

        _titleCanvasGroup.DOFade(0, _titelFadeDuration);

        foreach (MiniatureButtonUi miniatureButtonUi in _miniatureButtonsUis)
        {
            if (miniatureButtonUi == miniatureButton)
            {
                // The detail visual is shown from the clicked button's Hide callback, so it
                // appears only after that button is hidden.
                miniatureButtonUi.Hide(() => _miniatureMenuVisual.Show());
                continue;
            }

            miniatureButtonUi.Fade();
        }
    }

    public void ShowPaintThisSeleted(EMiniatureModelType miniatureModelType)
    {
        EMiniatureType groupType = GameItemsDatabase
            .Instance
            .GetMiniaturesData()
            .GetGroupType(miniatureModelType);

        foreach (var miniatureButton in _miniatureButtonsUis)
        {
            // Only buttons in the same group as the given model show the paint marker, and all
            // others clear it.
            miniatureButton.ShowSelectToPaint(miniatureButton.groupType == groupType);
        }
    }

    public void HideAllSelectToPaint()
    {
        foreach (var miniatureButton in _miniatureButtonsUis)
        {
            miniatureButton.ShowSelectToPaint(false);
        }
    }

    public override void ResetMenu()
    {
        foreach (var miniatureButton in _miniatureButtonsUis)
        {
            miniatureButton.SetButtonInteractable(false);
        }

        _miniatureMenuVisual.Hide(() =>
        {
            foreach (var miniatureButton in _miniatureButtonsUis)
            {
                miniatureButton.ResetPosition();
            }

            _miniatureMenuSystem.gameObject.SetActive(false);

            _titleCanvasGroup.alpha = 1;
        }, true);
    }
}
