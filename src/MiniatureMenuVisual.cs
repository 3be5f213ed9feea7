/*
 * Drives the animated UI of a miniature menu with DOTween: buttons, arrows, back button and
 * preview slide between a visible position and a hidden anchor, the price and canvas groups fade,
 * and two preview strips shift by fixed steps. Init must run first. It caches rect transforms,
 * takes each element's authored position as its visible or hidden spot, parks the rest off-screen,
 * and leaves the whole canvas transparent and click-through. Show and Hide are the entry points,
 * and Show picks the buy or paint-this panel from whether MiniaturesSystem reports the current
 * miniature as opened. Arrow presses shift both strips one step, either jumping or sliding
 * depending on IsShowImidiatly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MiniatureMenuVisual : UiIniter
{
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _paintThisButton;
    /// <summary>
    /// Shared hidden target for both the buy and the paint-this buttons: both are parked here in
    /// Init and slide back here whenever they are hidden.
    /// </summary>
    [SerializeField] private RectTransform _buyButtonHiddenPosition;
    [Header("Arrows")]
    [SerializeField] private Button _leftArrowButton;
    [SerializeField] private RectTransform _leftArrowShowPosition;
    [SerializeField] private Button _rightArrowButton;
    [SerializeField] private RectTransform _rightArrowShowPosition;
    /// <summary>
    /// The two hide X values are read from the arrows' authored layout in InitializeArrowButtons,
    /// so the scene position counts as hidden and only the show X comes from a separate anchor.
    /// </summary>
    private RectTransform _leftArrowButtonRect;
    private float _leftArrowButtonHideRectX;
    private RectTransform _rightArrowButtonRect;
    private float _rightArrowButtonHideRectX;
    [Header("Back button")]
    [SerializeField] private Button _backButton;
    [SerializeField] private RectTransform _backButtonShowPosition;
    [SerializeField] private float _backButtonAnimationDuration = 0.5f;
    /// <summary>
    /// Read from the back button's authored X in Init; HideBackButton slides only X back to it.
    /// </summary>
    private float _backButtonHidePositionX;
    private RectTransform _backButtonRectTransform;

    [Space]
    [SerializeField] private RectTransform _previewTransform;
    [SerializeField] private RectTransform _previewHiddenPosition;
    [SerializeField] private MiniaturesStatsVisual _statsVisual;
    [SerializeField] private TMPro.TextMeshProUGUI _price;
    /// <summary>
    /// Duration used by most slides and fades here, including the arrow show slide, which doubles
    /// it on the first show.
    /// </summary>
    [SerializeField] private float _animationDuration = 0.5f;

    [Header("Движение")]
    [SerializeField] private RectTransform _movePanel;
    [SerializeField] private RectTransform _buyMovePanel;
    /// <summary>
    /// Per-miniature step of the preview strip; the box strip uses _boxMoveOffset, so index 3 puts
    /// them at -390 and -480 with the defaults.
    /// </summary>
    [SerializeField] private float _moveOffset = 130f;
    [SerializeField] private float _boxMoveOffset = 160f;

    [Header("Панели покупки и кнопки для красоточек")]
    [SerializeField] private CanvasGroup _buyCanvasGroup;
    [SerializeField] private CanvasGroup _paintThisCanvasGroup;
    [SerializeField] private Image _goodsBackground;
    [SerializeField] private CanvasGroup _statsCanvasGroup;
    [SerializeField] private float _buyCloseAnimationDuration = 1.5f;
    [SerializeField] private float _scale = 4;
    /// <summary>
    /// Switched on only during the animated buy-panel hide and off again when its fade callback
    /// runs.
    /// </summary>
    [SerializeField] private GameObject _animatorHolder;
    [SerializeField] private Ease _easeForBox = Ease.OutBounce;
    [SerializeField] private Ease _easeForAlpha = Ease.OutCubic;
    [SerializeField] private CanvasGroup _canvasGroup;

    /// <summary>
    /// Captured once in Init from the authored layout; later layout changes do not update these
    /// targets.
    /// </summary>
    private Vector2 _buyButtonVisiblePosition;
    private Vector2 _paintThisButtonVisiblePosition;
    private Vector2 _previewVisiblePosition;

    private RectTransform _buyButtonRectTransform;
    private RectTransform _paintThisButtonRectTransform;

    private MiniatureMenuSystem _miniatureMenuSystem;
    private HoverEventNotifier _buyButtonHoverEventNotifier;

    public override void Init()
    {
        base.Init();

        // MiniatureMenuSystem must sit on the same GameObject; current and previous miniature,
        // InitIndex and the box previews all come from it.
        _miniatureMenuSystem = GetComponent<MiniatureMenuSystem>();

        _buyButtonRectTransform = _buyButton.GetComponent<RectTransform>();
        _paintThisButtonRectTransform = _paintThisButton.GetComponent<RectTransform>();

        _backButtonRectTransform = _backButton.GetComponent<RectTransform>();
        _backButtonHidePositionX = _backButtonRectTransform.anchoredPosition.x;

        // Start subscribes to this notifier, so Init must have run before Start or the
        // subscription dereferences null.
        _buyButtonHoverEventNotifier = _buyButton.GetComponent<HoverEventNotifier>();

        // The rect fields are cached above first because each of these helpers reads them.
        InitializeArrowButtons();
        InitializePurchaseButton();
        InitializePreview();
        InitializePrice();

        // The menu starts invisible and ignores clicks until Show fades it in and turns raycasts
        // back on.
        _canvasGroup.alpha = 0;
        _canvasGroup.blocksRaycasts = false;
    }

    private void Start()
    {
        _buyButtonHoverEventNotifier.OnHoverChanged += HandleShakeBuyButton;
    }

    private void OnDestroy()
    {
        // Matches the subscription in Start so the notifier holds no handler once this component
        // is destroyed.
        _buyButtonHoverEventNotifier.OnHoverChanged -= HandleShakeBuyButton;
    }

    #region BUTTONS
    private void InitializePurchaseButton()
    {
        // The visible position is read before the button is moved; swapping these two lines would
        // record the hidden spot as visible.
        _buyButtonVisiblePosition = _buyButtonRectTransform.anchoredPosition;
        _buyButtonRectTransform.anchoredPosition = _buyButtonHiddenPosition.anchoredPosition;

        _paintThisButtonVisiblePosition = _paintThisButtonRectTransform.anchoredPosition;
        _paintThisButtonRectTransform.anchoredPosition = _buyButtonHiddenPosition.anchoredPosition;
    }

    private void InitializePreview()
    {
        _previewVisiblePosition = _previewTransform.anchoredPosition;
        _previewTransform.anchoredPosition = _previewHiddenPosition.anchoredPosition;
    }

    private void InitializeArrowButtons()
    {
        _leftArrowButtonRect = _leftArrowButton.GetComponent<RectTransform>();
        _rightArrowButtonRect = _rightArrowButton.GetComponent<RectTransform>();

        _leftArrowButtonHideRectX = _leftArrowButtonRect.anchoredPosition.x;
        _rightArrowButtonHideRectX = _rightArrowButtonRect.anchoredPosition.x;
    }

    private void InitializePrice()
    {
        // The price label is optional; when it is null every price fade is skipped.
        if (_price != null)
        {
            Color color = _price.color;
            color.a = 0;
            _price.color = color;
        }
    }
    #endregion

    #region  BACK BUTTON
    private void ShowBackButton()
    {
        // The button stays non-interactable until the slide finishes, so it cannot be pressed
        // mid-move.
        _backButtonRectTransform
            .DOAnchorPos(_backButtonShowPosition.anchoredPosition, _backButtonAnimationDuration)
            .OnComplete(() => _backButton.interactable = true);
    }

    private void HideBackButton()
    {
        // Disabled at once, before the slide out starts.
        _backButton.interactable = false;

        _backButtonRectTransform
            .DOAnchorPosX(_backButtonHidePositionX, _backButtonAnimationDuration);
    }
    #endregion

    #region BUY BUTTON
    private void ShowBuyButton(bool isImidiate = false)
    {
        // Killing with complete set to true jumps any running tween to its end first, so the new
        // move starts from a settled position instead of fighting an older tween.
        DOTween.Kill(_buyButtonRectTransform, true);

        if (isImidiate)
        {
            _buyButtonRectTransform.anchoredPosition = _buyButtonVisiblePosition;
        }
        else
        {
            _buyButtonRectTransform.DOAnchorPos(_buyButtonVisiblePosition, _animationDuration);
        }
    }

    private void HideBuyButton(bool isImidiate = false)
    {
        DOTween.Kill(_buyButtonRectTransform, true);

        if (isImidiate)
        {
            _buyButtonRectTransform.anchoredPosition = _buyButtonHiddenPosition.anchoredPosition;
        }
        else
        {
            _buyButtonRectTransform.DOAnchorPos(_buyButtonHiddenPosition.anchoredPosition, _animationDuration);
        }
    }

    /// <summary>
    /// Snaps the paint-this button away with no tween; together with the guard in
    /// ShowPaintThisButton it stays hidden afterwards.
    /// </summary>
    public void HidePaintThisButtonInCaseOfFinal() {
        HidePaintThisButton(true);
    }
    #endregion

    #region PAINT THIS
    private void ShowPaintThisButton(bool isImidiate = false)
    {
        // Once the final's second part is completed, this button is never shown again, neither
        // instantly nor animated.
        if (FinalSystem.Instance.IsFinalSecondPartCompleted)
        {
            return;
        }
        DOTween.Kill(_paintThisButtonRectTransform, true);

        if (isImidiate)
        {
            _paintThisButtonRectTransform.anchoredPosition = _paintThisButtonVisiblePosition;
        }
        else
        {
            _paintThisButtonRectTransform.DOAnchorPos(_paintThisButtonVisiblePosition, _animationDuration);
        }
    }

    private void HidePaintThisButton(bool isImidiate = false)
    {
        DOTween.Kill(_paintThisButtonRectTransform, true);

        if (isImidiate)
        {
            _paintThisButtonRectTransform.anchoredPosition = _buyButtonHiddenPosition.anchoredPosition;
        }
        else
        {
            _paintThisButtonRectTransform.DOAnchorPos(_buyButtonHiddenPosition.anchoredPosition, _animationDuration);
        }
    }
    #endregion

    private void HideArrowButtons()
    {
        // Both arrows become non-interactable at once and come back only through a later
        // ShowLeftArrow or ShowRightArrow with true.
        ShowLeftArrow(false);
        ShowRightArrow(false);
    }

    #region PREVIEW
    private void ShowPreview(bool isImidiate = false)
    {
        // These kills do not complete the tweens, so the strips stop where they are and the reset
        // below then snaps them.
        DOTween.Kill(_movePanel);
        DOTween.Kill(_buyMovePanel);
        // InitIndex 0 takes the default branch and puts both strips at the origin; InitIndex 2
        // puts them at -260 and -320 with the default offsets.
        ResetMovePanelPosition(_miniatureMenuSystem.InitIndex == 0, _miniatureMenuSystem.InitIndex);
        // A zero duration still goes through a tween, so the move lands on the next tween update,
        // not on this line.
        _previewTransform.DOAnchorPos(_previewVisiblePosition, isImidiate ? 0 : _animationDuration);
    }

    private void HidePreview(System.Action onComplete)
    {
        // The target is the preview's current position, so it does not move; the tween only delays
        // onComplete by _animationDuration.
        _previewTransform.DOAnchorPos(_previewTransform.anchoredPosition, _animationDuration).OnComplete(() => onComplete?.Invoke());
    }

    private void ShowPrice()
    {
        if (_price != null)
        {
            _price.DOFade(1, _animationDuration);
        }
    }

    private void HidePrice()
    {
        if (_price != null)
        {
            _price.DOFade(0, _animationDuration);
        }
    }

    public void UpdateViewPanels()
    {
        // An opened miniature shows the paint-this panel and hides the buy panel instantly, which
        // skips the box shake and sparks of the animated hide; otherwise the reverse.
        if (MiniaturesSystem.Instance.IsMiniatureOpended(_miniatureMenuSystem.CurrentShownMiniature))
        {
            ShowPaintThisPanel();
            HideBuyPanel(true);
        }
        else
        {
            ShowBuyPanel();
            HidePaintThisPanel(true);
        }
    }

    /// <summary>
    /// Returns true when the shown panel changes kind, bought to unbought or the reverse, so the
    /// strip jumps instead of sliding under a panel swap. It also returns true when the previous
    /// miniature is none, as before any was shown. Two miniatures in the same state return false and animate.
    /// </summary>
    private bool IsShowImidiatly()
    {
        if (_miniatureMenuSystem.PreviousShownMiniature == EMiniatureModelType.none)
        {
            return true;
        }

        bool isPreviousOpended = MiniaturesSystem.Instance.IsMiniatureOpended(_miniatureMenuSystem.PreviousShownMiniature);
        bool isCurrentOpended = MiniaturesSystem.Instance.IsMiniatureOpended(_miniatureMenuSystem.CurrentShownMiniature);

        if (isPreviousOpended && isCurrentOpended)
        {
            return false;
        }
        if (!isPreviousOpended && !isCurrentOpended)
        {
            return false;
        }
        if (!isPreviousOpended && isCurrentOpended)
        {
            return true;
        }
        if (isPreviousOpended && !isCurrentOpended)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region COMMON
    public void Show()
    {
        ShowBackButton();
        UpdateViewPanels();
        // Runs after UpdateViewPanels; the preview jumps into place and the strips reset to
        // InitIndex, while buttons and canvas still slide or fade.
        ShowPreview(true);
        ShowPrice();
        _canvasGroup.DOFade(1, _animationDuration);
        // Raycasts are enabled right away, while the alpha is still fading in.
        _canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// OnComplete goes to HidePreview and fires after _animationDuration even when isImidietly is
    /// true; that flag only affects the canvas fade.
    /// </summary>
    public void Hide(System.Action OnComplete, bool isImidietly = false)
    {
        HideBackButton();
        HideBuyButton();
        HidePaintThisButton();
        HideArrowButtons();
        HidePreview(OnComplete);
        HidePrice();
        _canvasGroup.DOFade(0, isImidietly ? 0f : _animationDuration);
        _canvasGroup.blocksRaycasts = false;
    }
    #endregion

    #region MOVE_PANELS
    /// <summary>
    /// An index of 0 with isDefault false gives the same origin as the default branch.
    /// </summary>
    public void ResetMovePanelPosition(bool isDefault = true, int index = 0)
    {
        if (isDefault)
        {
            _movePanel.anchoredPosition = new Vector2(0, 0);
            _buyMovePanel.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            float newPosition = 0 - _moveOffset * index;
            float newBoxPosition = 0 - _boxMoveOffset * index;
            _movePanel.anchoredPosition = new Vector2(newPosition, 0);
            _buyMovePanel.anchoredPosition = new Vector2(newBoxPosition, 0);
        }
    }

    public void PressLeftArrow()
    {
        // Completing pending tweens first makes the next target start from the settled position,
        // so quick repeated presses each add one whole step.
        DOTween.Kill(_movePanel, true);
        DOTween.Kill(_buyMovePanel, true);
        // Re-enabled only by a later ShowLeftArrow(true) once its slide completes.
        _leftArrowButton.interactable = false;

        // Left shifts both strips right by one step, so a strip at -260 moves to -130.
        float newValue = _movePanel.anchoredPosition.x + _moveOffset;
        float newBoxValue = _buyMovePanel.anchoredPosition.x + _boxMoveOffset;

        // The choice reads the previous and current shown miniature, so it depends on
        // MiniatureMenuSystem having already recorded the new pair.
        if (IsShowImidiatly())
        {
            _movePanel.anchoredPosition = new Vector2(newValue, _movePanel.anchoredPosition.y);
            _buyMovePanel.anchoredPosition = new Vector2(newBoxValue, _buyMovePanel.anchoredPosition.y);

        }
        else
        {
            _movePanel.DOAnchorPosX(newValue, _animationDuration).SetEase(Ease.OutQuad);
            _buyMovePanel.DOAnchorPosX(newBoxValue, _animationDuration).SetEase(Ease.OutQuad);
        }
    }

    public void PressRightArrow()
    {
        DOTween.Kill(_movePanel, true);
        DOTween.Kill(_buyMovePanel, true);
        _rightArrowButton.interactable = false;

        // Mirror of PressLeftArrow: the strips move left, so -130 becomes -260.
        float newValue = _movePanel.anchoredPosition.x - _moveOffset;
        float newBoxValue = _buyMovePanel.anchoredPosition.x - _boxMoveOffset;

        if (IsShowImidiatly())
        {
            _movePanel.anchoredPosition = new Vector2(newValue, _movePanel.anchoredPosition.y);
            _buyMovePanel.anchoredPosition = new Vector2(newBoxValue, _buyMovePanel.anchoredPosition.y);
        }
        else
        {
            _movePanel.DOAnchorPosX(newValue, _animationDuration).SetEase(Ease.OutQuad);
            _buyMovePanel.DOAnchorPosX(newBoxValue, _animationDuration).SetEase(Ease.OutQuad);
        }
    }

    public void ShowLeftArrow(bool value, bool isFirst = false)
    {
        if (value)
        {
            // The first show takes twice as long, 1 second with the default duration.
            float multiplier = isFirst ? 2f : 1f;
            _leftArrowButton.interactable = false;
            _leftArrowButtonRect.DOAnchorPosX(_leftArrowShowPosition.anchoredPosition.x, _animationDuration * multiplier)
                .OnComplete(() => _leftArrowButton.interactable = true);
        }
        else
        {
            _leftArrowButton.interactable = false;
            _leftArrowButtonRect.DOAnchorPosX(_leftArrowButtonHideRectX, _animationDuration);
        }
    }

    public void ShowRightArrow(bool value, bool isFirst = false)
    {
        if (value)
        {
            float multiplier = isFirst ? 2f : 1f;
            _rightArrowButton.interactable = false;
            _rightArrowButtonRect.DOAnchorPosX(_rightArrowShowPosition.anchoredPosition.x, _animationDuration * multiplier)
                .OnComplete(() => _rightArrowButton.interactable = true);
        }
        else
        {
            _rightArrowButton.interactable = false;
            _rightArrowButtonRect.DOAnchorPosX(_rightArrowButtonHideRectX, _animationDuration);
        }
    }
    #endregion

    #region PANELS
    public void ShowBuyPanel(bool isImidietly = false)
    {
        if (isImidietly)
        {
            // In both branches the stats group is hidden outright, since stats belong to the
            // paint-this panel.
            _buyCanvasGroup.alpha = 1;
            ShowBuyButton(true);
            _statsCanvasGroup.alpha = 0;
            _buyCanvasGroup.gameObject.SetActive(true);
        }
        else
        {
            // A fixed 0.5 second fade, independent of _animationDuration.
            _buyCanvasGroup.DOFade(1, 0.5f);
            ShowBuyButton();
            _statsCanvasGroup.alpha = 0;
            _buyCanvasGroup.gameObject.SetActive(true);
        }
    }

    public void HideBuyPanel(bool isImidietly = false, System.Action onComplete = null)
    {
        if (isImidietly)
        {
            _buyCanvasGroup.alpha = 0;
            HideBuyButton(true);
            _buyCanvasGroup.gameObject.SetActive(false);
            // In the instant path the callback runs synchronously, before this method returns.
            onComplete?.Invoke();
        }
        else
        {
            HideBuyButton();

            _animatorHolder.SetActive(true);

            // The index from GetIndexOfCurrentMiniature must be valid for CurrentBoxesPreviews.
            var miniatureBoxPreview = _miniatureMenuSystem.CurrentBoxesPreviews[_miniatureMenuSystem.GetIndexOfCurrentMiniature()];
            // The mask stays off, with sparks on, until the alpha fade callback below restores
            // both.
            miniatureBoxPreview.DisableMask();
            miniatureBoxPreview.ActivateSparks(true);

            // Shakes the box icon with strength 20, vibrato 50 and randomness 90 over
            // _buyCloseAnimationDuration; only when the shake ends does onComplete run and the buy
            // panel deactivate.
            miniatureBoxPreview.IconRectTransform.DOShakePosition(_buyCloseAnimationDuration, 20, 50, 90, false, true)
                .OnComplete(() =>
                {
                    onComplete?.Invoke();
                    _buyCanvasGroup.gameObject.SetActive(false);
                });

            // This 1.183 second fade to full alpha is shorter than the default 1.5 second shake,
            // so with default values mask, holder and sparks are restored before the panel turns
            // off.
            _buyCanvasGroup.DOFade(1, 1.183f).SetEase(_easeForAlpha)
                .OnComplete(() =>
                {
                    miniatureBoxPreview.EnableMask();
                    _animatorHolder.SetActive(false);
                    miniatureBoxPreview.ActivateSparks(false);
                });

        }
    }

    public void ShowPaintThisPanel(bool isImidietly = false)
    {
        if (isImidietly)
        {
            _paintThisCanvasGroup.alpha = 1;
            // With the final completed, the panel and stats still appear but the button stays
            // hidden.
            ShowPaintThisButton(true);
            _statsCanvasGroup.alpha = 1;
            _goodsBackground.gameObject.SetActive(true);
        }
        else
        {
            _paintThisCanvasGroup.DOFade(1, 0.5f);
            ShowPaintThisButton();
            _statsCanvasGroup.DOFade(1, 0.5f);
            _goodsBackground.gameObject.SetActive(true);
        }
    }

    public void HidePaintThisPanel(bool isImidietly = false)
    {
        if (isImidietly)
        {
            // Both branches clear the alphas and background instantly; they differ only in whether
            // the button slides or snaps away.
            _paintThisCanvasGroup.alpha = 0;
            HidePaintThisButton(true);
            _statsCanvasGroup.alpha = 0;
            _goodsBackground.gameObject.SetActive(false);
        }
        else
        {
            //Этот код нужен более не менее ровного перехода в покупку следующей фигурки
            _paintThisCanvasGroup.alpha = 0;
            HidePaintThisButton();
            _statsCanvasGroup.alpha = 0;
            _goodsBackground.gameObject.SetActive(false);
        }
    }

    #endregion

    private void HandleShakeBuyButton(bool value)
    {
        // The index is looked up when the hover event fires, so the shake always goes to the box
        // of the miniature shown at that moment.
        _miniatureMenuSystem.CurrentBoxesPreviews[_miniatureMenuSystem.GetIndexOfCurrentMiniature()].ActivateShakeEffect(value);
    }
}
