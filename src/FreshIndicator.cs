/*
 * Shows a mood sprite chosen from configured freshness ranges and publishes the matching mood
 * phase. When freshness moves into another range, it cross-fades from the shown sprite to the new
 * one. It is driven by FreshSystem's OnChangeFresh event.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class FreshIndicator : MonoBehaviour
{
    public MoodPhase CurrentMoodPhase { get; private set; }
    
    public event Action<MoodPhase> OnMoodChanged;

    [SerializeField]
    private SpriteRenderer _current;
    [SerializeField]
    private SpriteRenderer _next;
    /// <summary>
    /// Ranges are half-open, from x inclusive to y exclusive, checked in array order; the first
    /// match wins.
    /// </summary>
    [SerializeField]
    private Condition[] _conditions;

    [SerializeField]
    private float _animationDuration = 0.5f;

    private readonly Color WhiteFullAlpha = new Color(1f, 1f, 1f, 1f);
    private readonly Color WhiteZeroAlpha = new Color(1f, 1f, 1f, 0f);

    private Tween _currentFadeTween;
    private Tween _nextFadeTween;

    private Vector2 _currentRange;
    private bool _hasCurrentRange = false;

    private void Start()
    {
        FreshSystem.Instance.OnChangeFresh += ChangeConditionHandler;
    }

    private void OnDestroy()
    {
        FreshSystem.Instance.OnChangeFresh -= ChangeConditionHandler;
    }

    private void ChangeConditionHandler(float freshValue)
    {
        // The lookup, and so OnMoodChanged, runs only when the value leaves the cached range or no
        // range is cached yet.
        if (_hasCurrentRange && IsInCurrentRange(freshValue))
        {
            return;
        }

        Condition condition = GetConditionByValue(freshValue);

        _currentRange = condition.range;
        _hasCurrentRange = true;

        Sprite sprite = condition.sprite;

        // Finishing the old tweens first runs their completion, so _current holds the last sprite
        // before it is compared and the new fade starts.
        _currentFadeTween?.Kill(true);
        _nextFadeTween?.Kill(true);

        // A missing sprite or an unchanged sprite leaves the display as is, although the range
        // cache has already moved.
        if (sprite == null || _current.sprite == sprite)
        {
            return;
        }

        _next.sprite = sprite;
        _next.color = WhiteZeroAlpha;

        _nextFadeTween = _next.DOFade(1, _animationDuration);

        _currentFadeTween = _current.DOFade(0, _animationDuration).OnComplete(
            () =>
            {
                // After the fade, the new sprite moves to _current at full alpha and _next is
                // hidden again for the next change.
                _current.sprite = _next.sprite;
                _current.color = WhiteFullAlpha;
                _next.color = WhiteZeroAlpha;
            }
        );
    }

    private bool IsInCurrentRange(float value)
    {
        return value >= _currentRange.x && value < _currentRange.y;
    }

    private Condition GetConditionByValue(float value)
    {
        foreach(Condition condition in _conditions)
        {
            if (value >= condition.range.x && value < condition.range.y)
            {
                CurrentMoodPhase = condition.moodPhase;
                OnMoodChanged?.Invoke(CurrentMoodPhase);

                return condition;
            }
        }

        // A value outside every configured range throws here.
        throw new Exception($"Cant find sprite for condifiton: {value}");
    }
}
