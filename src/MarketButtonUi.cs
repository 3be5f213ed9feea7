/*
 * Category button in a market menu, tied to a set of EHomeItem types, that raises OnClicked with
 * itself. Hide plays a three-step slide: to a top marker, out, then inside. The mask is switched
 * on after the second step. ResetPosition undoes the mask changes, returns the button to the
 * position captured in Init and fades it back in. Load deactivates the button when
 * FurnitureManager offers nothing to buy for its types.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class MarketButtonUi : MonoBehaviour, ILoad
{
    [SerializeField]
    private EHomeItem[] _inventoryTypes;

    [SerializeField]
    private string _inventoryTitle;

    [Header("Animations speed")]
    [SerializeField]
    private float _showSpeed = 0.5f;

    [SerializeField]
    private float _hideToTopDuration = 0.5f;

    [SerializeField]
    private float _hideToOusideDuration = 0.5f;

    [SerializeField]
    private float _hideToInsideDuration = 0.5f;

    [SerializeField]
    private RectTransform _hidePosition;

    [SerializeField]
    private RectTransform _hidePositionOutside;

    [SerializeField]
    private RectTransform _hidePositionInside;

    [SerializeField]
    private Button _button;

    [SerializeField]
    private RectTransform _rectTransform;

    [Header("Mask")]
    [SerializeField]
    private Mask _outsideMask;

    [SerializeField]
    private Image _outsideMaskImage;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private HoverEventNotifier _hoverEventNotifier;

    /// <summary>
    /// Captured in Init; ResetPosition snaps back here.
    /// </summary>
    private Vector2 _defaultPosition;

    public EHomeItem[] HomeInventoryTypes => _inventoryTypes;
    public string InventoryTitle => _inventoryTitle;

    public HoverEventNotifier HoverEventNotifier => _hoverEventNotifier;

    public event Action<MarketButtonUi> OnClicked;

    public void Init()
    {
        _defaultPosition = _rectTransform.anchoredPosition;
        // The click listener is added in Init, not Awake, and removed in OnDestroy.
        _button.onClick.AddListener(ClickHandler);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveListener(ClickHandler);
    }

    public void ClickHandler()
    {
        OnClicked?.Invoke(this);
    }

    public void Show(Action onComplete)
    {

    }

    public void Hide(Action onComplete)
    {
        // It stays disabled until FadeBack, ResetPosition or SetButtonInteractable enables it
        // again.
        _button.interactable = false;

        var sequence = DOTween.Sequence();

        // Appended steps run one after another, so with defaults the whole hide takes 0.5 + 0.5 +
        // 0.5 = 1.5 s.
        sequence.Append(_rectTransform.DOAnchorPos(_hidePosition.anchoredPosition, _hideToTopDuration));

        // This OnComplete belongs to the second step. With defaults, the caller's callback runs at
        // 1.0 s, before the inside step, and only then is the mask image made opaque and the mask
        // enabled.
        sequence.Append(_rectTransform.DOAnchorPos(_hidePositionOutside.anchoredPosition, _hideToOusideDuration)
                .OnComplete(() =>
                {
                    onComplete?.Invoke();

                    _outsideMaskImage.color = new Color(1, 1, 1, 1);
                    _outsideMask.enabled = true;
                }));

        // Append returns the sequence, so this OnComplete fires when the whole sequence ends,
        // deactivating the mask image.
        sequence.Append(_rectTransform.DOAnchorPos(_hidePositionInside.anchoredPosition, _hideToInsideDuration))
            .OnComplete(() =>
            {
                _outsideMaskImage.gameObject.SetActive(false);
            });
    }

    public void Fade()
    {
        _button.interactable = false;

        // The fade lasts as long as Hide's first two steps (1.0 s with defaults), ending when Hide
        // calls its callback.
        var totalDuration = _hideToTopDuration + _hideToOusideDuration;
        _canvasGroup.DOFade(0, totalDuration);
    }

    public void FadeBack()
    {
        // Alpha is forced to 0 first, so the fade always starts from transparent.
        _canvasGroup.alpha = 0;

        _canvasGroup.DOFade(1, _showSpeed)
            .OnComplete(() => _button.interactable = true);
    }

    public void ResetPosition()
    {
        // Reverses what Hide set: the mask image becomes transparent, the mask is disabled and the
        // image object is reactivated.
        _outsideMaskImage.color = new Color(1, 1, 1, 0);
        _outsideMask.enabled = false;
        _outsideMaskImage.gameObject.SetActive(true);

        _rectTransform.anchoredPosition = _defaultPosition;

        FadeBack();
    }

    public void SetButtonInteractable(bool value)
    {
        _button.interactable = value;
    }

    public void Load()
    {
        var tempFurniture = FurnitureManager.Instance.GetAvailableItemsForPurchase(_inventoryTypes);

        // With no purchasable items the button is deactivated; nothing here reactivates it when
        // items appear later.
        if (tempFurniture.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
