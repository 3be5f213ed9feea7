/*
 * Animates a panel growing out of and shrinking back into a button's on-screen position. Each time
 * the object is enabled it plays Show and raises OnOpened. Show and Hide both complete any running
 * move and scale tweens, then convert the button position into the panel parent's local space.
 * Show tweens from there to the stored target position at full scale. Hide tweens back to the
 * button at zero scale and then calls its callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ShowPanelAnimation : MonoBehaviour
{
    [Header("Show Animation Settings")]
    [SerializeField] private float _showDuration = 0.5f;
    [SerializeField] private Ease _showEase = Ease.OutBack;

    [Header("Hide Animation Settings")]
    [SerializeField] private float _hideDuration = 0.4f;
    [SerializeField] private Ease _hideEase = Ease.InBack;

    public event Action OnOpened;

    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private RectTransform _transformButton;
    [SerializeField] private Camera _worldSpaceCamera;

    private Tween _moveTween;
    private Tween _scaleTween;

    private Vector2 _targetAnchoredPosition;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        Show();
        OnOpened?.Invoke();
    }

    public void Show()
    {
        // The target is recorded only at full scale, so a call made mid-animation does not store
        // an in-between position as the panel's home.
        if (_rectTransform.localScale == Vector3.one)
            _targetAnchoredPosition = _rectTransform.anchoredPosition;

        // Kill(true) jumps each old tween to its end value before the new tween starts from a
        // known state.
        _moveTween?.Kill(true);
        _scaleTween?.Kill(true);

        Vector2 buttonAnchoredPosition = GetButtonAnchoredPosition();

        _rectTransform.anchoredPosition = buttonAnchoredPosition;
        _rectTransform.localScale = Vector3.zero;

        _moveTween = _rectTransform
            .DOAnchorPos(_targetAnchoredPosition, _showDuration)
            .SetEase(_showEase);

        _scaleTween = _rectTransform
            .DOScale(1f, _showDuration)
            .SetEase(_showEase);
    }

    public void Hide(Action onHide)
    {
        if (_rectTransform.localScale == Vector3.one)
            _targetAnchoredPosition = _rectTransform.anchoredPosition;

        _moveTween?.Kill(true);
        _scaleTween?.Kill(true);

        Vector2 buttonAnchoredPosition = GetButtonAnchoredPosition();

        _moveTween = _rectTransform
            .DOAnchorPos(buttonAnchoredPosition, _hideDuration)
            .SetEase(_hideEase);

        _scaleTween = _rectTransform
            .DOScale(0f, _hideDuration)
            .SetEase(_hideEase).OnComplete(() =>
            {
                onHide?.Invoke();
            });
    }

    private Vector2 GetButtonAnchoredPosition()
    {
        // The button's world position is projected through _worldSpaceCamera. It is then mapped
        // into the parent rect with a null camera, which Unity treats as a screen-space overlay
        // canvas.
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(_worldSpaceCamera, _transformButton.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform.parent as RectTransform, screenPos, null, out Vector2 localPoint);
        return localPoint;
    }
}
