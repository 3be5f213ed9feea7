/*
 * Shows a tooltip with the creativity cost while the pointer is over a miniature button that is
 * still closed, and hides the lock icon while the tooltip is up. Entering pops the tooltip from a
 * small scale past full size and back. Exiting shrinks it, switches it off, and shows the lock
 * again only if the button is still closed. Both handlers share one tween field, so each new hover
 * cancels the animation before it.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MiniatureButtonCreativityTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private MiniatureButtonUi _miniatureButtonUi;

    [SerializeField] private Transform _tooltip;

    [SerializeField] private Transform _lock;

    [SerializeField] private TextMeshProUGUI _creativityAmountToOpen;

    [Header("Tooltip Animation Settings")]
    [SerializeField] private float _startScale = 0.3f;
    [SerializeField] private float _overScale = 1.1f;
    [SerializeField] private float _finalScale = 1.0f;
    [SerializeField] private float _appearDuration = 0.2f;
    [SerializeField] private float _shrinkDuration = 0.15f; 
    [SerializeField] private Ease _appearEase = Ease.OutBack;
    [SerializeField] private Ease _shrinkEase = Ease.InBack;
    
    private Tween _currentTween;
    
    private void Awake()
    {
        Button = GetComponent<Button>();
        _tooltip.gameObject.SetActive(false);
        _tooltip.localScale = Vector3.one * _startScale;
    }

    private void Start()
    {
        // Read once at start; if the cost changes later, the text is not updated.
        _creativityAmountToOpen.text = _miniatureButtonUi.NeedCreativityToOpen().ToString();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_miniatureButtonUi.IsOpend())
        {
            return;
        }

        OnPointerEnterSound?.Invoke();
        _lock.gameObject.SetActive(false);
        
        // Killing a pending shrink also drops its completion callback, so that callback cannot
        // switch off the tooltip just shown or bring the lock back.
        _currentTween?.Kill();
        _tooltip.gameObject.SetActive(true);
        _tooltip.localScale = Vector3.one * _startScale;
        // With the defaults the scale goes from 0.3 to 1.1 over 0.2 s, then settles to 1.0 over
        // 0.1 s.
        _currentTween = _tooltip.DOScale(_overScale, _appearDuration)
            .SetEase(_appearEase)
            .OnComplete(() =>
            {
                _tooltip.DOScale(_finalScale, _appearDuration / 2f)
                    .SetEase(_appearEase);
            });
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // A button that opened while hovered still hides its tooltip, and keeps its lock hidden.
        if (_miniatureButtonUi.IsOpend() && !_tooltip.gameObject.activeSelf)
        {
            return;
        }
        
        _currentTween?.Kill();
        _currentTween = _tooltip.DOScale(_startScale, _shrinkDuration)
            .SetEase(_shrinkEase)
            .OnComplete(() =>
            {
                _tooltip.gameObject.SetActive(false);
                _lock.gameObject.SetActive(!_miniatureButtonUi.IsOpend());
            });
    }

    public Button Button { get; private set; }

    public event Action OnPointerEnterSound;
}
