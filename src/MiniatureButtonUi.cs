/*
 * A button for one miniature group. It shows the lock state, an opened-miniature counter and a
 * creativity progress bar, and refreshes whenever MiniaturesSystem reports a group or miniature
 * opened. A click raises OnClicked with this button. Hide slides it through three target positions
 * and fires its callback after the second; Fade fades it over that same time. ResetPosition undoes
 * both, snapping back to the Start position and fading in, after which the status is refreshed.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiniatureButtonUi : MonoBehaviour
{
    [SerializeField] private EMiniatureType _groupType;
    [SerializeField] private RectTransform _hidePosition;
    [SerializeField] private RectTransform _hidePositionOutside;
    [SerializeField] private RectTransform _hidePositionInside;

    [Header("Animations speed")]
    [SerializeField] private float _showSpeed = 0.5f;
    [SerializeField] private float _hideToTopDuration = 0.5f;
    [SerializeField] private float _hideToOusideDuration = 0.5f;
    [SerializeField] private float _hideToInsideDuration = 0.5f;

    [Header("Lock and counter")]
    [SerializeField] private Image _lockImage;
    [SerializeField] private TextMeshProUGUI _openedMiniaturesCounterTMP;
    [SerializeField] private Image _progressBarImage;
    [SerializeField] private TextMeshProUGUI _creativityCounterTMP;
    [SerializeField] private Image _selectedToPaintImage;

    [Header("Mask")]
    [SerializeField] private Mask _outsideMask;
    [SerializeField] private Image _outsideMaskImage;

    [SerializeField] private Button _button;
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private CanvasGroup _canvasGroup;

    /// <summary>
    /// Captured in Start from the layout position. ResetPosition returns here, so it must be
    /// recorded before any Hide moves the button.
    /// </summary>
    private Vector2 _defaultPosition;

    private SO_MiniaturesData MiniaturesData => GameItemsDatabase.Instance.GetMiniaturesData();

    public EMiniatureType groupType => _groupType;

    public event Action<MiniatureButtonUi> OnClicked;

    private void Start()
    {
        _defaultPosition = _rectTransform.anchoredPosition;
        _button.onClick.AddListener(ClickHandler);
        // These subscriptions are removed in OnDestroy. The direct UpdateStatus call shows the
        // current state before any event fires.
        MiniaturesSystem.Instance.OnGroupOpened += UpdateStatus;
        MiniaturesSystem.Instance.OnMiniatureOpened += UpdateStatus;
        UpdateStatus();
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveListener(ClickHandler);
        MiniaturesSystem.Instance.OnGroupOpened -= UpdateStatus;
        MiniaturesSystem.Instance.OnMiniatureOpened -= UpdateStatus;
    }

    /// <summary>
    /// An open group becomes interactable, shows an opened/total counter such as "3/8" and clears
    /// the creativity text. A locked group becomes non-interactable and shows overall creativity
    /// against the unlock threshold, such as "40/100". Both branches then fill the progress bar
    /// from those two values.
    /// </summary>
    private void UpdateStatus()
    {
        bool isOpen = MiniaturesSystem.Instance.IsGroupOpened(_groupType);
        _lockImage.gameObject.SetActive(!isOpen);

        int current = PlayerStatsSystem.Instance.OverallCreativity;
        int max = NeedCreativityToOpen();

        if (isOpen)
        {
            SetButtonInteractable(true);
            _lockImage.gameObject.SetActive(false);

            int openedCount = MiniaturesSystem.Instance.GetCountOfOpendMiniaturesInGroup(_groupType);
            int maxCount = MiniaturesSystem.Instance.GetMaxCountOfMiniaturesInGroup(_groupType);

            _openedMiniaturesCounterTMP.gameObject.SetActive(true);
            _openedMiniaturesCounterTMP.text = $"{openedCount}/{maxCount}";
            _creativityCounterTMP.text = "";
        }
        else
        {
            SetButtonInteractable(false);
            _openedMiniaturesCounterTMP.gameObject.SetActive(false);
            _lockImage.gameObject.SetActive(true);
            _creativityCounterTMP.text = $"{current}/{max}";
        }

        FillUpProgressBar(current, max);
    }

    /// <summary>
    /// Example: current 40 and max 100 give 0.4; current 150 gives 1.5, which the check clamps to
    /// 1. When max is 0 and current is not negative, the check also sets 1.
    /// </summary>
    void FillUpProgressBar(int current, int max)
    {
        _progressBarImage.fillAmount = (float)current / max;

        if (current >= max)
        {
            _progressBarImage.fillAmount = 1f;
        }
    }

    public int NeedCreativityToOpen()
    {
        return MiniaturesData.GetMinCreativityToUnlockGroup(_groupType);
    }

    public bool IsOpend()
    {
        return MiniaturesSystem.Instance.IsGroupOpened(_groupType); 
    }

    public void ClickHandler()
    {
        OnClicked?.Invoke(this);
    }

    public void Show(Action onComplete)
    {
    }

    /// <summary>
    /// The sequence moves the button to _hidePosition, then to _hidePositionOutside, then to
    /// _hidePositionInside. The second step's completion invokes onComplete and makes the outside
    /// mask opaque and enabled. With default durations, onComplete fires after 1 second and the
    /// whole sequence ends at 1.5 seconds.
    /// </summary>
    public void Hide(Action onComplete)
    {
        SetButtonInteractable(false);
        var sequence = DOTween.Sequence();
        sequence.Append(_rectTransform.DOAnchorPos(_hidePosition.anchoredPosition, _hideToTopDuration));
        sequence.Append(_rectTransform.DOAnchorPos(_hidePositionOutside.anchoredPosition, _hideToOusideDuration)
            .OnComplete(() =>
            {
                onComplete?.Invoke();
                _outsideMaskImage.color = new Color(1, 1, 1, 1);
                _outsideMask.enabled = true;
            }));

        sequence.Append(_rectTransform.DOAnchorPos(_hidePositionInside.anchoredPosition,_hideToInsideDuration));
    }

    public void Fade()
    {
        SetButtonInteractable(false);
        // The fade takes as long as the first two Hide steps, so the other buttons vanish by the
        // time the chosen button's callback fires.
        float time = _hideToTopDuration + _hideToOusideDuration;
        _canvasGroup.DOFade(0,time);
    }

    public void FadeBack(bool isImidietly = false)
    {
        // isImidietly gives a zero duration. UpdateStatus on completion makes open groups
        // interactable again after Hide or Fade disabled them.
        _canvasGroup.DOFade(1, isImidietly ? 0 : _showSpeed).OnComplete(UpdateStatus);
    }

    public void ResetPosition(bool isImidietly = false)
    {
        // Makes the mask image transparent and disables the mask, undoing what Hide's middle step
        // set.
        _outsideMaskImage.color = new Color(1, 1, 1, 0f);
        _outsideMask.enabled = false;
        _rectTransform.anchoredPosition = _defaultPosition;

        FadeBack(isImidietly);
    }

    public void SetButtonInteractable(bool value)
    {
        _button.interactable = value;
    }

    public void ShowSelectToPaint(bool value)
    {
        _selectedToPaintImage.enabled = value;
    }
}
