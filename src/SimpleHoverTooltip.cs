/*
 * Pops a tooltip in when the pointer enters and shrinks it away when the pointer leaves, with no
 * conditions. It also raises events so other code can play a sound or react to showing and hiding.
 * A single stored tween is killed before each new animation, so quick in-and-out hovering never
 * stacks animations.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleHoverTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private Transform _tooltip;
    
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
        _tooltip.gameObject.SetActive(false);
        _tooltip.localScale = Vector3.one * _startScale;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnterShow?.Invoke();
        OnPointerEnterSound?.Invoke();
        
        // Killing a shrink that is still running also drops its completion callback, which would
        // otherwise switch off the tooltip just shown.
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
        OnPointerExitShow?.Invoke();
        
        _currentTween?.Kill();
        _currentTween = _tooltip.DOScale(_startScale, _shrinkDuration)
            .SetEase(_shrinkEase)
            .OnComplete(() =>
            {
                _tooltip.gameObject.SetActive(false);
            });
    }

    public event Action OnPointerEnterSound;
    public event Action OnPointerEnterShow;
    public event Action OnPointerExitShow;
}
