/*
 * Animates a purchase panel in and out with DOTween. Init reads each element's laid-out position
 * and decides how to use it. For the back button and the arrows, that position becomes the hidden
 * spot. For the purchase button and the preview, it becomes the visible spot, and both are then
 * moved to their hidden markers; the price text is made transparent. Show tweens the elements and
 * the canvas group in, and Hide tweens them out, calling the caller's callback when the preview
 * slide ends. The arrow buttons scroll a move panel by a fixed offset, and every tween uses rect
 * references that Init stores.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BuyMenuVisual : UiIniter
{
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private RectTransform _purchaseButtonRectTransform;

    [SerializeField]
    private RectTransform _purchaseButtonHiddenPosition;

    [Header("Arrows")]
    [SerializeField]
    private Button _leftArrowButton;

    [SerializeField]
    private RectTransform _leftArrowShowPosition;

    [SerializeField]
    private Button _rightArrowButton;

    [SerializeField]
    private RectTransform _rightArrowShowPosition;

    private RectTransform _leftArrowButtonRect;

    /// <summary>
    /// X taken from the arrow's laid-out position in Init; hiding slides the arrow back here.
    /// </summary>
    private float _leftArrowButtonHideRectX;

    private RectTransform _rightArrowButtonRect;

    private float _rightArrowButtonHideRectX;

    [Header("Back button")]
    [SerializeField]
    private Button _backButton;

    [SerializeField]
    private float _backButtonAnimationDuration = 0.5f;

    [SerializeField]
    private RectTransform _backButtonShowPosition;

    /// <summary>
    /// Only this X is kept, so hiding restores X while Y stays wherever the show tween left it.
    /// </summary>
    private float _backButtonHidePositionX;

    private RectTransform _backButtonRectTransform;

    [SerializeField]
    private float _animationDuration = 0.5f;

    [Space]
    [SerializeField]
    private RectTransform _previewTransform;

    [SerializeField]
    private RectTransform _previewHiddenPosition;

    [SerializeField]
    private TMPro.TextMeshProUGUI _price;

    [Header("Движение")]
    [SerializeField]
    private RectTransform _movePanel;

    /// <summary>
    /// Distance the move panel shifts per arrow press or per index step.
    /// </summary>
    [SerializeField]
    private float _moveOffset = 130;

    /// <summary>
    /// Both are captured in Init before the elements are moved to their hidden markers, so they
    /// hold the layout positions.
    /// </summary>
    private Vector2 _purchaseButtonVisiblePosition;
    private Vector2 _previewVisiblePosition;

    public override void Init()
    {
        base.Init();

        _backButtonRectTransform = _backButton.GetComponent<RectTransform>();
        // The back button's starting X counts as its hidden position, so it must be laid out
        // off-screen.
        _backButtonHidePositionX = _backButtonRectTransform.anchoredPosition.x;

        InitializeArrowButtons();
        InitializePurchaseButton();
        InitializePreview();
        InitializePrice();
    }

    private void Start()
    {
        _leftArrowButton.onClick.AddListener(PressLeftArrow);
        _rightArrowButton.onClick.AddListener(PressRightArrow);

        // The canvas starts fully transparent; Show fades it to 1.
        _canvasGroup.alpha = 0;
    }

    private void OnDestroy()
    {
        _leftArrowButton.onClick.RemoveListener(PressLeftArrow);
        _rightArrowButton.onClick.RemoveListener(PressRightArrow);
    }

    private void InitializePurchaseButton()
    {
        // Read before overwriting; swapping these two lines would store the hidden spot as the
        // visible one.
        _purchaseButtonVisiblePosition = _purchaseButtonRectTransform.anchoredPosition;
        _purchaseButtonRectTransform.anchoredPosition = _purchaseButtonHiddenPosition.anchoredPosition;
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
        if (_price != null)
        {
            // Color is a struct, so it is copied, changed and assigned back; writing the alpha in
            // place would not reach the text.
            Color priceColor = _price.color;
            priceColor.a = 0.0f;
            _price.color = priceColor;
        }
    }

    private void ShowBackButton()
    {
        // The button only becomes clickable once it has fully arrived.
        _backButtonRectTransform.DOAnchorPos(_backButtonShowPosition.anchoredPosition, _backButtonAnimationDuration)
            .OnComplete(() => _backButton.interactable = true);
    }

    private void HideBackButton()
    {
        // Disabled at once, before the slide, so it can't be pressed while leaving.
        _backButton.interactable = false;
        _backButtonRectTransform.DOAnchorPosX(_backButtonHidePositionX, _backButtonAnimationDuration);
    }

    private void ShowPurchaseButton()
    {
        // DOKill(true) first completes any running tween, so an interrupted hide snaps to hidden
        // before the show tween starts.
        _purchaseButtonRectTransform.DOKill(true);
        _purchaseButtonRectTransform.DOAnchorPos(_purchaseButtonVisiblePosition, _animationDuration);
    }

    private void HidePurchaseButton()
    {
        _purchaseButtonRectTransform.DOKill(true);
        _purchaseButtonRectTransform.DOAnchorPos(_purchaseButtonHiddenPosition.anchoredPosition, _animationDuration);
    }

    private void ShowArrowButtons()
    {
    }

    private void HideArrowButtons()
    {
        // Both arrows slide back to the X values recorded in Init and turn non-interactable when
        // the slide ends.
        ShowLeftArrow(false);
        ShowRightArrow(false);
    }

    private void ShowPreview(bool isImidiate = false)
    {
        // Any scroll in progress is stopped where it is, then the panel snaps to x = 0, so the
        // preview always opens at the start.
        _movePanel.DOKill();
        ResetMovePanelPosition(true, 0);
        // Show passes true, so the preview jumps to its visible spot through a zero-length tween.
        _previewTransform.DOAnchorPos(_previewVisiblePosition, isImidiate ? 0 : _animationDuration);
    }

    private void HidePreview(System.Action onComplete)
    {
        // Hide's callback is tied to this tween, so it fires after _animationDuration even when
        // the canvas fade is immediate.
        _previewTransform.DOAnchorPos(_previewHiddenPosition.anchoredPosition, _animationDuration)
            .OnComplete(() => onComplete?.Invoke());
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

    public void Show()
    {
        ShowBackButton();
        ShowPurchaseButton();
        ShowArrowButtons();
        ShowPreview(true);
        ShowPrice();

        _canvasGroup.DOFade(1, _animationDuration);
    }

    public void Hide(System.Action OnComplete, bool isImidietly = false)
    {
        HideBackButton();
        HidePurchaseButton();
        HideArrowButtons();
        HidePreview(OnComplete);
        HidePrice();

        // isImidietly only affects the canvas fade; every other element still animates.
        _canvasGroup.DOFade(0, isImidietly ? 0 : _animationDuration);
    }

    public void ResetMovePanelPosition(bool isDefault = true, int index = 0)
    {
        if (isDefault == true)
        {
            // With isDefault true the index is ignored.
            _movePanel.anchoredPosition = new Vector2(0, 0);
        }
        else
        {
            // Example: index 2 with the default offset 130 gives x = -260.
            var targetPosition = 0.0f - _moveOffset * index;
            _movePanel.anchoredPosition = new Vector2(targetPosition, 0);
        }
    }

    public void PressLeftArrow()
    {
        // Completing any in-flight scroll first means the new target is measured from the finished
        // position. From x = -260, a press moves to -130.
        _movePanel.DOKill(true);

        // Only this arrow is locked during the scroll; it is re-enabled when the tween ends.
        _leftArrowButton.interactable = false;

        var newPosition = _movePanel.anchoredPosition.x + _moveOffset;
        _movePanel.DOAnchorPosX(newPosition, _animationDuration)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => _leftArrowButton.interactable = true);
    }

    public void PressRightArrow()
    {
        _movePanel.DOKill(true);

        _rightArrowButton.interactable = false;

        // The right arrow steps the opposite way: from x = 0 to -130 with the default offset.
        var newPosition = _movePanel.anchoredPosition.x - _moveOffset;
        _movePanel.DOAnchorPosX(newPosition, _animationDuration)
            .SetEase(Ease.OutQuad)
            .OnComplete(() => _rightArrowButton.interactable = true);
    }

    public void ShowLeftArrow(bool value)
    {
        if (value == true)
        {
            // Only X is tweened toward the show marker; the arrow becomes clickable once it
            // arrives.
            _leftArrowButtonRect.DOAnchorPosX(_leftArrowShowPosition.anchoredPosition.x, _animationDuration)
                .OnComplete(() => _leftArrowButton.interactable = true);
        }
        else
        {
            // The arrow stays clickable until the slide back finishes.
            _leftArrowButtonRect.DOAnchorPosX(_leftArrowButtonHideRectX, _animationDuration)
                .OnComplete(() => _leftArrowButton.interactable = false);
        }
    }

    public void ShowRightArrow(bool value)
    {
        if (value == true)
        {
            _rightArrowButtonRect.DOAnchorPosX(_rightArrowShowPosition.anchoredPosition.x, _animationDuration)
                .OnComplete(() => _rightArrowButton.interactable = true);
        }
        else
        {
            _rightArrowButtonRect.DOAnchorPosX(_rightArrowButtonHideRectX, _animationDuration)
                .OnComplete(() => _rightArrowButton.interactable = false);
        }
    }
}
