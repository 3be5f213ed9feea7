/*
 * A clickable world table with an outline sprite used for hover, tutorial blinking and a click
 * effect. All input is ignored until UnlockTable sets _isLoaded 0.5 seconds after Start. Pointer
 * events set IsMouseOver, and Update treats a left-click as a click only while the pointer is over
 * the table and _canHover is true. SetClick raises the C# event and the UnityEvent, stops
 * blinking, plays the disappear animation and asks Tutorial to finish. The outline is hidden
 * whenever a work action executes.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class TableButtonWork : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one stored.
    /// </summary>
    public static TableButtonWork Instance;

    [SerializeField] private SpriteRenderer _outline;
    [SerializeField] private UnityEvent _onClick;
    [SerializeField] private UnityEvent _onHover;

    private bool _canHover;
    private Tween _blinkTween;
    private Tween _alphaTween;

    /// <summary>
    /// The colour ResetOutline restores. It is captured in Start and captured again whenever
    /// blinking starts.
    /// </summary>
    private Color _originalColor;

    public event Action OnClicked;

    public bool IsMouseOver { get; private set; } = false;

    [Header("Animate scale")]
    [SerializeField] private bool _animateScale = true;
    [SerializeField] private float _blinkScale = 1.05f;
    [SerializeField] private float _blinkDuration = 0.5f;
    [SerializeField] private Ease _blinkEase = Ease.InOutSine;

    [Header("Animate alpha")]
    [SerializeField] private bool _animateAlpha = true;
    [SerializeField] private float _alpha = 0.3f;

    [Header("Disappear animation")]
    [SerializeField] private float _disappearScale = 1.3f;
    [SerializeField] private float _disappearDuration = 0.4f;

    private bool _isLoaded;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _originalColor = _outline.color;
        // Calls UnlockTable by name after a 0.5 second delay.
        Invoke("UnlockTable", 0.5f);

        ActionController.Instance.WorkActionSystem.OnExecuteWork += WorkActionSystem_OnExecuteWork;
    }

    private void OnDestroy()
    {
        ActionController.Instance.WorkActionSystem.OnExecuteWork -= WorkActionSystem_OnExecuteWork;
    }

    private void Update()
    {
        if (!_isLoaded) return;

        if (Input.GetMouseButtonDown(0) && IsMouseOver && _canHover)
        {
            SetClick();
        }
    }

    private void WorkActionSystem_OnExecuteWork()
    {
        _outline.gameObject.SetActive(false);
    }

    private void UnlockTable()
    {
        _isLoaded = true;
    }

    void ResetOutline()
    {
        _outline.transform.localScale = Vector3.one;
        _outline.color = _originalColor;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_isLoaded) return;

        IsMouseOver = true;

        // During the tutorial, entering stops the blink tweens but keeps the outline shown by
        // passing false.
        if (_canHover)
        {
            if (!Tutorial.Instance.IsFinished)
            {
                StopBlink(false);

            }

            ResetOutline();
            _outline.gameObject.SetActive(true);
            _onHover?.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_isLoaded) return;

        IsMouseOver = false;

        // While the tutorial is unfinished, leaving asks Tutorial to restart blinking and returns
        // before the outline is hidden, so the outline stays visible.
        if (!Tutorial.Instance.IsFinished)
        {
            Tutorial.Instance.TryStartBlink();
            return;
        }

        if (_canHover)
        {
            _outline.gameObject.SetActive(false);
        }
    }

    public void SetClick()
    {
        OnClicked?.Invoke();
        _onClick?.Invoke();

        StopBlink(false);
        PlayDisappearAnimation();
        Tutorial.Instance.TryFinishTutorial();
    }

    public void SetCanHover(bool canHover)
    {
        _canHover = canHover;

        // If the pointer is already over the table when hovering becomes allowed, the outline
        // appears without waiting for a new enter event.
        if (IsMouseOver && _canHover)
        {
            _outline.gameObject.SetActive(true);
        }
    }

    [ContextMenu("StartBlink")]
    public void StartBlink()
    {
        _outline.gameObject.SetActive(true);

        // If either tween exists, blinking is already running; the outline is still activated
        // above.
        if (_blinkTween != null || _alphaTween != null)
            return;

        _outline.gameObject.SetActive(true);
        _originalColor = _outline.color;

        if (_animateScale)
        {
            _outline.transform.localScale = Vector3.one;
            _blinkTween = _outline.transform
                .DOScale(_blinkScale, _blinkDuration)
                .SetEase(_blinkEase)
                .SetLoops(-1, LoopType.Yoyo);
        }

        if (_animateAlpha)
        {
            // Alpha starts at _alpha (0.3 by default) and yoyos to 1 over _blinkDuration, while
            // scale yoyos between 1 and _blinkScale (1.05). Both tweens loop forever because of
            // -1.
            _outline.color = new Color(_originalColor.r, _originalColor.g, _originalColor.b, _alpha);
            _alphaTween = DOTween.To(() => _outline.color.a, a =>
            {
                _outline.color = new Color(_originalColor.r, _originalColor.g, _originalColor.b, a);
            }, 1f, _blinkDuration)
                .SetEase(_blinkEase)
                .SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void HideOutline()
    {
        _outline.gameObject.SetActive(false);
    }

    /// <summary>
    /// Killing a tween leaves the outline at a mid-animation value, so ResetOutline restores scale
    /// and colour. isDisableSprite then sets visibility, and the default hides the outline.
    /// </summary>
    public void StopBlink(bool isDisableSprite = true)
    {
        if (_blinkTween != null)
        {
            _blinkTween.Kill();
            _blinkTween = null;
        }

        if (_alphaTween != null)
        {
            _alphaTween.Kill();
            _alphaTween = null;
            _outline.color = _originalColor;
        }

        ResetOutline();
        _outline.gameObject.SetActive(!isDisableSprite);
    }

    [ContextMenu("PlayDisappearAnimation")]
    public void PlayDisappearAnimation()
    {
        _outline.gameObject.SetActive(true);
        ResetOutline();

        Sequence seq = DOTween.Sequence();

        // Join runs the alpha tween in parallel with the scale, so the outline grows to 1.3 while
        // fading to 0 over 0.4 seconds by default. When done, it is reset and hidden.
        seq.Append(_outline.transform.DOScale(_disappearScale, _disappearDuration).SetEase(_blinkEase));

        seq.Join(DOTween.To(() => _outline.color.a, a =>
        {
            _outline.color = new Color(_originalColor.r, _originalColor.g, _originalColor.b, a);
        }, 0f, _disappearDuration).SetEase(_blinkEase));

        seq.OnComplete(() =>
        {
            ResetOutline();
            _outline.gameObject.SetActive(false);
        });
    }
}
