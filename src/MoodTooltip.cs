/*
 * Shows a hover tooltip only while the mood tracked by the indicator is lazy or burnout, and
 * enables the text object for that phase on each hover. It listens for mood changes from Start
 * until destroy. When the mood leaves those two phases, the tooltip is switched off at once. The
 * enter and exit animations share one tween field, so a new hover cancels the one before it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoodTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private FreshIndicator _freshIndicator;
    
    [SerializeField] private Transform _tooltip;
    
    [Header("Tooltip Animation Settings")]
    [SerializeField] private float _startScale = 0.3f;
    [SerializeField] private float _overScale = 1.1f;
    [SerializeField] private float _finalScale = 1.0f;
    [SerializeField] private float _appearDuration = 0.2f;
    [SerializeField] private float _shrinkDuration = 0.15f; 
    [SerializeField] private Ease _appearEase = Ease.OutBack;
    [SerializeField] private Ease _shrinkEase = Ease.InBack;
    
    [SerializeField] private GameObject _lazy;
    [SerializeField] private GameObject _burnout;
    
    private Tween _currentTween;
    
    private void Awake()
    {
        _tooltip.gameObject.SetActive(false);
        _tooltip.localScale = Vector3.one * _startScale;
    }
    
    private void Start()
    {
        _freshIndicator.OnMoodChanged += MoodChangedHandler;
    }
    
    private void OnDestroy()
    {
        _freshIndicator.OnMoodChanged -= MoodChangedHandler;
    }

    /// <summary>
    /// Hides instantly, with no shrink, when the mood moves to any other phase, so an open tooltip
    /// never describes a mood that no longer applies.
    /// </summary>
    private void MoodChangedHandler(MoodPhase moodPhase)
    {
        if (IsInBurnOutOrLazyMood() == false)
        {
            _tooltip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enables the child for the current phase and disables the other one; in any other phase both
    /// are left as they were.
    /// </summary>
    private void UpdateText()
    {
        if (_freshIndicator.CurrentMoodPhase == MoodPhase.lazy)
        {
            _lazy.SetActive(true);
            _burnout.SetActive(false);
            
            return;
        }

        if (_freshIndicator.CurrentMoodPhase == MoodPhase.burnout)
        {
            _burnout.SetActive(true);
            _lazy.SetActive(false);
        }
    }

    private bool IsInBurnOutOrLazyMood()
    {
        return _freshIndicator.CurrentMoodPhase == MoodPhase.burnout || _freshIndicator.CurrentMoodPhase == MoodPhase.lazy;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsInBurnOutOrLazyMood() == false)
        {
            return;
        }
        
        OnPointerEnterSound?.Invoke();
        // Refreshed on every enter and exit because the phase can change between hovers.
        UpdateText();
        
        // Killing a pending shrink also stops its callback from switching off the tooltip that is
        // about to show.
        _currentTween?.Kill();
        _tooltip.gameObject.SetActive(true);
        _tooltip.localScale = Vector3.one * _startScale;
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
        // Outside those moods there is nothing to describe, so the tooltip is switched off without
        // animation.
        if (IsInBurnOutOrLazyMood() == false)
        {
            _tooltip.gameObject.SetActive(false);
            return;
        }
        
        UpdateText();
        
        _currentTween?.Kill();
        _currentTween = _tooltip.DOScale(_startScale, _shrinkDuration)
            .SetEase(_shrinkEase)
            .OnComplete(() =>
            {
                _tooltip.gameObject.SetActive(false);
            });
    }

    public event Action OnPointerEnterSound;
}
