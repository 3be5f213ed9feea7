/*
 * Drives a market panel made of several market buttons and a buy menu. Clicking a button turns on
 * the buy menu system with a preview for that button and fades the title out. The clicked button
 * then animates away and shows the buy menu visual, while the other buttons fade. ResetHandle (the
 * back button) and ResetMenu (run on OnDisable) reverse this: they disable the buttons, hide the
 * buy menu, and in the hide callback restore button positions, turn off the buy system and bring
 * the title back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MarketUiController : PannelUiController, ILoad
{
    [SerializeField] private float _titelFadeDuration = 0.5f;
    [SerializeField] private Transform _choosenTransform;
    [SerializeField] private MarketButtonUi[] _marketButtonUis;
    [SerializeField] private BuyMenuVisual _buyMenuVisual;
    [SerializeField] private BuyMenuSystem _buyMenuSystem;
    [SerializeField] private Button _backButton;
    [Header("Title")]
    [SerializeField] private CanvasGroup _titleCanvasGroup;

    public MarketButtonUi[] MarketButtonUis => _marketButtonUis;

    /// <summary>
    /// Initializes the base panel first, then the buy menu visual and system, then each market
    /// button.
    /// </summary>
    public override void Init()
    {
        base.Init();

        _buyMenuVisual.Init();
        _buyMenuSystem.Init();

        foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
            marketButtonUi.Init();
    }

    private void Start()
    {
        // Listeners added here are removed in OnDestroy, so while this object lives ShowHandle is
        // attached once to each button's OnClicked.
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
        ResetMenu();
    }

    private void SubscribeToAllButtons()
    {
        foreach (MarketButtonUi button in _marketButtonUis)
            button.OnClicked += ShowHandle;
    }

    private void UnsubscribeToAllButtons()
    {
        foreach (MarketButtonUi button in _marketButtonUis)
            button.OnClicked -= ShowHandle;
    }

    /// <summary>
    /// Buttons are made non-interactable before the hide starts, so they cannot be clicked while
    /// the buy menu is closing. Restoring positions, deactivating the buy system and fading the
    /// title back to 1 all happen inside the callback passed to Hide.
    /// </summary>
    public void ResetHandle()
    {
        foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
            marketButtonUi.SetButtonInteractable(false);
        
        _buyMenuVisual.Hide(() =>
        {
            foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
                marketButtonUi.ResetPosition();
            
            _buyMenuSystem.gameObject.SetActive(false);
            _titleCanvasGroup.DOFade(1, _titelFadeDuration);
        }, false);
    }

    /// <summary>
    /// Example with three buttons where the second is clicked: the second runs Hide, and its
    /// callback shows the buy menu visual; the first and third run Fade. The buy system is
    /// activated before InitializePreview receives the clicked button.
    /// </summary>
    private void ShowHandle(MarketButtonUi marketButton)
    {
        _buyMenuSystem.gameObject.SetActive(true);
        _buyMenuSystem.InitializePreview(marketButton, false);

        _titleCanvasGroup.DOFade(0, _titelFadeDuration);

        foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
        {
            if (marketButtonUi == marketButton)
            {
                marketButtonUi.Hide(() =>  _buyMenuVisual.Show());
            }
            else
            {
                marketButtonUi.Fade();
            }
        }
    }

    /// <summary>
    /// Same steps as ResetHandle, but it passes true to Hide and sets the title alpha to 1 at once
    /// instead of fading it. It runs from OnDisable, so closing the panel returns it to its
    /// starting layout.
    /// </summary>
    public override void ResetMenu()
    {
        foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
            marketButtonUi.SetButtonInteractable(false);

        _buyMenuVisual.Hide(() =>
        {
            foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
                marketButtonUi.ResetPosition();
            
            _buyMenuSystem.gameObject.SetActive(false);
            _titleCanvasGroup.alpha = 1;
        }, true);
    }

    /// <summary>
    /// Forwards Load to every market button.
    /// </summary>
    public void Load()
    {
        foreach (MarketButtonUi marketButtonUi in _marketButtonUis)
            marketButtonUi.Load();
    }
}
