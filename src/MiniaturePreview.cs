/*
 * UI preview tile for one miniature or one group. It has an image with a sprite and a title, a
 * canvas-group alpha toggle, an optional sparks object, a mask switch that plays an opening sound
 * when the mask is turned off, and a looping DOTween shake of the icon. Awake stores the icon's
 * starting anchored position so that stopping the shake can ease it back there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MiniaturePreview : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private Image _sparks;
    [SerializeField] private CanvasGroup _canvasGroup;
    [Header("Shake Animation Settings")]
    [SerializeField] private bool _isShake;
    [SerializeField] private float _shakeDuration = 0.5f;
    [SerializeField] private float _shakeStrength = 10f;
    [SerializeField] private float _shakeDistance = 0.5f;
    [SerializeField] private int _vibrato = 10;
    [SerializeField] private float _fadeOutDuration = 0.3f;

    private Tween _shakeTween;
    private Vector2 _originalAnchoredPos;

    /// <summary>
    /// Which of ModelType or GroupType is set depends on the Init method called; the other keeps
    /// its previous value.
    /// </summary>
    public EMiniatureModelType ModelType { get; private set; }
    public EMiniatureType GroupType { get; private set; }
    public string Title { get; private set; }
    public RectTransform IconRectTransform { get; private set; }

    private void Awake()
    {
        IconRectTransform = _image.GetComponent<RectTransform>();
        _originalAnchoredPos = IconRectTransform.anchoredPosition;
    }

    public void InitModelPreview(Sprite sprite, EMiniatureModelType modelType, string title)
    {
        _image.sprite = sprite;
        ModelType = modelType;
        Title = title;
    }

    public void InitGroupPreview(Sprite sprite, EMiniatureType groupType, string title)
    {
        _image.sprite = sprite;
        GroupType = groupType;
        Title = title;
    }

    public void Hide()
    {
        _canvasGroup.alpha = 0;   
    }
    
    public void Show()
    {
        _canvasGroup.alpha = 1;
    }

    public void DisableMask()
    {
        _image.maskable = false;
        FMODUnity.RuntimeManager.PlayOneShot("event:/An_Miniature_opening");
    }
    
    public void EnableMask() => _image.maskable = true;
        
    public void ActivateSparks(bool value) => _sparks?.gameObject.SetActive(value);

    /// <summary>
    /// A start request is ignored while a shake tween is active, so repeated calls do not stack
    /// loops. Stopping kills the loop and eases the icon back to the stored position over
    /// _fadeOutDuration. The shake uses _shakeDistance on both axes, randomness 90, no snapping and
    /// fade-out on.
    /// </summary>
    public void ActivateShakeEffect(bool value)
    {
        if (value)
        {
            if (_shakeTween != null && _shakeTween.IsActive())
                return;
            
            // SetLoops(-1) is applied to the wrapping sequence, so the shake repeats until the
            // tween is killed.
            _shakeTween = DOTween.Sequence().Append(IconRectTransform.DOShakeAnchorPos(_shakeDuration, 
                new Vector2(_shakeDistance, _shakeDistance), _vibrato, 90, false, true)).SetLoops(-1, LoopType.Restart);
            return;
        }

        if (_shakeTween != null)
        {
            _shakeTween.Kill();
            _shakeTween = null;
            IconRectTransform.DOAnchorPos(_originalAnchoredPos, _fadeOutDuration).SetEase(Ease.OutQuad);
        }
    }

    private void StartShake()
    {
        _shakeTween?.Kill();
        _shakeTween = IconRectTransform
            .DOShakeAnchorPos(_shakeDuration, new Vector2(_shakeDistance, _shakeDistance), _vibrato, 90, false, true)
            .SetLoops(-1, LoopType.Restart);
    }
    
    [ContextMenu("Restart")]
    public void RestartShake()
    {
        if (_shakeTween != null && _shakeTween.IsActive())
            _shakeTween.Kill();

        StartShake();
    }
}
