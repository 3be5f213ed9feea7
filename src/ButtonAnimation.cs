/*
 * Scales the object up while the pointer hovers over it and back down when it leaves, and can also
 * play a pop-in bounce from a shrunken size. Hover changes come from a HoverEventNotifier event
 * that is subscribed in Start and removed in OnDestroy. Both animations store their tween in one
 * shared field, so a new animation always ends the previous one first.
 */
using DG.Tweening;
using UnityEngine;

public class ButtonAnimation : MonoBehaviour
{

    [Header("Animation Settings")]
    [SerializeField] private float _hoverScale = 1.5f;
    [SerializeField] private float _duration = .2f;
    [SerializeField] private Ease _ease = Ease.OutBack;
    [SerializeField] private HoverEventNotifier _hoverEventNotifier;

    /// <summary>
    /// Resting scale captured in Awake; the hover-out and bounce animations both return to it.
    /// </summary>
    private Vector3 _defaultScale;
    /// <summary>
    /// Tween currently driving the scale, either from hover or from the bounce, so the next
    /// animation can end it.
    /// </summary>
    private Tween _currentTween;

    private void Awake()
    {
        // Read in Awake, before any tween has run, so it holds the scale the object was placed
        // with.
        _defaultScale = transform.localScale;
    }

    private void Start()
    {
        _hoverEventNotifier.OnHoverChanged += Animate;
    }

    private void OnDestroy()
    {
        _hoverEventNotifier.OnHoverChanged -= Animate;
    }

    private void Animate(bool isMouseOver)
    {
        if (_currentTween != null)
        {
            // Kill(true) first jumps the old tween to its end value, so the new tween starts from
            // a settled scale rather than a half-finished one.
            _currentTween.Kill(true);
        }

        var targetScale = isMouseOver ? new Vector3(_hoverScale, _hoverScale, _hoverScale) : _defaultScale;

        _currentTween = transform.DOScale(targetScale, _duration)
                                 .SetEase(_ease);
    }

    public void BounceApperance() 
    {
        if (_currentTween != null)
        {
            _currentTween.Kill(true);
        }

        // The bounce starts at 30% of the resting scale, overshoots to 110% over the full
        // duration, then settles back over 80% of it. With a duration of 0.2 that is 0.2 s and
        // then 0.16 s.
        transform.localScale = _defaultScale * 0.3f;

        _currentTween = DOTween.Sequence()
            .Append(transform.DOScale(_defaultScale * 1.1f, _duration).SetEase(_ease))
            .Append(transform.DOScale(_defaultScale, _duration * 0.8f).SetEase(_ease));
    }
}
