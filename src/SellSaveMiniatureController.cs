/*
 * Shows a sell-or-save panel with a countdown when the paint system reports a finished miniature.
 * Start records the panel scale and the buttons' positions and scales, collapses the panel to
 * zero, subscribes to paint system events, and wires each button to both its action and the hide
 * animation. For a kevil model the sell button is hidden so only save remains. A click or a kevil
 * autosave shrinks the panel away. An auto-sell stops the timer, slides both buttons to a central
 * point, grows then shrinks the panel, and restores the buttons. Buttons are locked during every
 * animation and unlocked when it completes.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;

public class SellSaveMiniatureController : MonoBehaviour
{
    [SerializeField]
    private Image _panel;
    [SerializeField]
    private TextMeshProUGUI _timer;
    [SerializeField]
    private Button _sellButton;
    [SerializeField]
    private Button _saveButton;

    [SerializeField]
    private float _scaleTo = 1.3f;
    [SerializeField]
    private float _showAnimationDuartion = 0.5f;
    [SerializeField]
    private float _hideClickAnimationDuartion = 1;
    [SerializeField]
    private Ease _hideAfterSellOfSaveEasing = Ease.OutBounce;

    [Header("Animation")]
    [SerializeField]
    private RectTransform _centralPosition;
    [SerializeField]
    private float _buttonsMoveToCenterDuration = 0.5f;
    [SerializeField]
    private float _scaleToBigForAutoSellDuration = 0.5f;
    [SerializeField]
    private float _hideAutoSellAnimationDuartion = 0.3f;
    /// <summary>
    /// Captured in Start so the auto-sell sequence can restore the buttons after moving them.
    /// </summary>
    private Vector3 _originalPanelScale;
    private Vector3 _originalSellButtonPosition;
    private Vector3 _originalSellButtonScale;
    private Vector3 _originalSaveButtonPosition;
    private Vector3 _originalSaveButtonScale;
    private RectTransform _sellButtonRect;
    private RectTransform _saveButtonRect;

    private Coroutine _timerCoroutine;

    private void Start()
    {
        _originalPanelScale = _panel.rectTransform.localScale;
        // The panel starts collapsed and is only shown by ShowPanelHandler.
        _panel.rectTransform.localScale = Vector3.zero;

        _sellButtonRect = _sellButton.GetComponent<RectTransform>();
        _originalSellButtonPosition = _sellButtonRect.anchoredPosition;
        _originalSellButtonScale = _sellButtonRect.localScale;

        _saveButtonRect = _saveButton.GetComponent<RectTransform>();
        _originalSaveButtonPosition = _saveButtonRect.anchoredPosition;
        _originalSaveButtonScale = _saveButtonRect.localScale;

        MiniaturePaintSystem.Instance.OnMiniatureReadyToSellOrSave += ShowPanelHandler;
        MiniaturePaintSystem.Instance.OnMiniatureAutoSold += AutoSellHandler;
        MiniaturePaintSystem.Instance.OnKevilAutoSave += OnMiniatureSoldOrSavedHandler;

        _sellButton.onClick.AddListener(SellMiniatureWithClick);
        _sellButton.onClick.AddListener(OnMiniatureSoldOrSavedHandler);
        _saveButton.onClick.AddListener(MiniaturePaintSystem.Instance.SaveMiniature);
        _saveButton.onClick.AddListener(OnMiniatureSoldOrSavedHandler);
    }

    private void OnDestroy()
    {
        _sellButton.onClick.RemoveListener(SellMiniatureWithClick);
        _sellButton.onClick.RemoveListener(OnMiniatureSoldOrSavedHandler);
        // A new delegate for the same instance method equals the one added in Start, so this
        // removal matches it.
        _saveButton.onClick.RemoveListener(MiniaturePaintSystem.Instance.SaveMiniature);
        _saveButton.onClick.RemoveListener(OnMiniatureSoldOrSavedHandler);

        MiniaturePaintSystem.Instance.OnMiniatureReadyToSellOrSave -= ShowPanelHandler;
        MiniaturePaintSystem.Instance.OnMiniatureAutoSold -= AutoSellHandler;
        MiniaturePaintSystem.Instance.OnKevilAutoSave -= OnMiniatureSoldOrSavedHandler;
    }

    private void SellMiniatureWithClick()
    {
        MiniaturePaintSystem.Instance.SellMiniature(false, false);
    }

    private void StartTimer(int timer)
    {
        // Stopping the previous countdown keeps two coroutines from writing the text at once.
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }

        _timerCoroutine = StartCoroutine(TimerCountdown(timer));
    }

    /// <summary>
    /// Example: 125 shows 02:05, then 02:04 a second later, and so on until 00:00 after the loop
    /// ends. A value of 0 or less shows 00:00 at once.
    /// </summary>
    private IEnumerator TimerCountdown(int time)
    {
        while(time > 0)
        {
            int minutes = time / 60;
            int seconds = time % 60;

            _timer.text = $"{minutes:00}:{seconds:00}";

            // WaitForSeconds uses scaled time, so the countdown follows Time.timeScale.
            yield return new WaitForSeconds(1);

            time--;
        }

        _timer.text = "00:00";
    }

    private void ForceStopTimer()
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }

        _timer.text = "00:00";
    }

    private void ShowPanelHandler(int timer, bool isAlreadyInCollection)
    {
        if (isAlreadyInCollection)
        {
            return;
        }

        // With no ready miniature the ?. yields null, which is not kevil, so the regular branch
        // runs.
        if (MiniaturePaintSystem.Instance.CurrentReadyMiniature?.MiniatureModelType == EMiniatureModelType.kevil)
        {
            SetButtonsInteractable(false);

            StartTimer(timer);

            _sellButton.gameObject.SetActive(false);

            // Reset to zero so the pop-in always starts from nothing, even if the panel was still
            // showing.
            _panel.rectTransform.localScale = Vector3.zero;

            _panel.rectTransform.DOScale(_originalPanelScale, _showAnimationDuartion)
                .SetEase(Ease.OutBack)
                .OnComplete(() =>
            {
                SetButtonsInteractable(true);
            });

            return;
        }

        SetButtonsInteractable(false);

        StartTimer(timer);

        // Shown again after a kevil model hid it.
        _sellButton.gameObject.SetActive(true);

        _panel.rectTransform.localScale = Vector3.zero;

        _panel.rectTransform.DOScale(_originalPanelScale, _showAnimationDuartion)
            .SetEase(Ease.OutBack)
            .OnComplete(() =>
        {
            SetButtonsInteractable(true);
        });
    }

    private void OnMiniatureSoldOrSavedHandler()
    {
        SetButtonsInteractable(false);

        // The hide uses the serialized easing, by default OutBounce, over
        // _hideClickAnimationDuartion.
        _panel.rectTransform.DOScale(Vector3.zero, _hideClickAnimationDuartion)
            .SetEase(_hideAfterSellOfSaveEasing)
            .OnComplete(() =>
            {
                SetButtonsInteractable(true);
            });
    }

    private void AutoSellHandler(bool isAlreadyInCollection = false)
    {
        if (isAlreadyInCollection)
        {
            return;
        }

        SetButtonsInteractable(false);

        ForceStopTimer();

        // Joined tweens at the start of the sequence run together, and each Append waits for
        // everything before it. With the defaults this is a 0.5 s move, a 0.5 s grow to 1.3 and a
        // 0.3 s shrink, 1.3 s in all.
        Sequence mySequence = DOTween.Sequence();

        mySequence.Join(_sellButtonRect.DOAnchorPos(_centralPosition.anchoredPosition, _buttonsMoveToCenterDuration).SetEase(Ease.Linear));
        mySequence.Join(_saveButtonRect.DOAnchorPos(_centralPosition.anchoredPosition, _buttonsMoveToCenterDuration).SetEase(Ease.Linear));

        mySequence.Append(_panel.rectTransform.DOScale(_scaleTo, _scaleToBigForAutoSellDuration).SetEase(Ease.Linear));
        mySequence.Append(_panel.rectTransform.DOScale(Vector3.zero, _hideAutoSellAnimationDuartion).SetEase(Ease.Linear));


        mySequence.OnComplete(() =>
        {
            // The buttons' scales are restored along with their positions, although the sequence
            // tweens only the positions.
            _sellButtonRect.anchoredPosition = _originalSellButtonPosition;
            _sellButtonRect.localScale = _originalSellButtonScale;

            _saveButtonRect.anchoredPosition = _originalSaveButtonPosition;
            _saveButtonRect.localScale = _originalSaveButtonScale;

            SetButtonsInteractable(true);
        });
    }

    private void SetButtonsInteractable(bool interactable)
    {
        _sellButton.interactable = interactable;
        _saveButton.interactable = interactable;
    }
}
