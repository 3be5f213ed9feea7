using System.Collections;
using DG.Tweening;
using UnityEngine;
/// <summary>
/// Контроллер анимации окна выбора количества комнат в игровом процессе
/// </summary>
public class ResizeVisualController : MonoBehaviour
{
    [SerializeField]
    private TransparentWindowAndDragger _windowAndDragger;
    [SerializeField]
    private SpriteRenderer _spriteRenderer;  // Визуал окна выбора
    [SerializeField] 
    private float _showDuration; // Сколько будет показываться окно
    [SerializeField] 
    private float _animattionDuration; // Длительность анимации появления/скрытия окна и увеличения по оси Y


    private Tween _fadeTween;
    private Tween _scaleTween;
    private Tween _hoverTween;

    private bool _isHovering;
    private float _hideTime;
    private bool _isShown;
    private Coroutine _hideCoroutine;
    private Vector3 _defaultScale; // Сохраняем оригинальный масштаб

    private void Start()
    {
        _defaultScale = _spriteRenderer.transform.localScale;
        _windowAndDragger.OnMouseOverResizableChanged += AnimateMouseOver;
        _windowAndDragger.OnClickedRoom += Show;
    }

    private void OnDestroy()
    {
        _windowAndDragger.OnMouseOverResizableChanged -= AnimateMouseOver;
        _windowAndDragger.OnClickedRoom -= Show;
    }

    /// <summary>
    /// Анимация появления окна выбора комнат. Окно будет анимированно появляться и исчезать
    /// в зависимости от того, наведен ли курсор мыши на окно
    /// </summary>
    private void Show()
    {
        // A repeat call while visible only extends the hide deadline, without replaying the fade.
        if (_isShown && Time.time < _hideTime)
        {
            _hideTime = Time.time + _showDuration;
            return;
        }

        _isShown = true;
        _hideTime = Time.time + _showDuration;
        
        _fadeTween?.Kill();
        
        _fadeTween = _spriteRenderer
            .DOFade(1, _animattionDuration)
            .OnComplete(() =>
            {
                // The bounce and the hide timer start only after the fade-in finishes.
                Animate();
                
                if (_hideCoroutine != null)
                    StopCoroutine(_hideCoroutine);
                _hideCoroutine = StartCoroutine(HideAfterDelay());
            });
    }

    private IEnumerator HideAfterDelay()
    {
        // Polls _hideTime every frame so extensions made by later Show calls are honoured.
        while (Time.time < _hideTime)
        {
            yield return null;
        }
        Hide();
    }
    
    private void Hide()
    {
        _isShown = false;
        _fadeTween?.Kill();
        
        _fadeTween = _spriteRenderer
            .DOFade(0, _animattionDuration);

    }
    
    
    /// <summary>
    /// Анимация  для окна выбора комнат. Подпрыгивание на месте при появлении
    /// </summary>
    private void Animate()
    {
        _scaleTween?.Kill();
        
        // Restores the base scale before punching so repeated bounces do not accumulate scale.
        _spriteRenderer.transform.localScale = _defaultScale;
        
        _scaleTween = _spriteRenderer.transform
            .DOPunchScale(_defaultScale * 0.2f, _animattionDuration, 10, 1);
    }
    
    /// <summary>
    /// Анимация окна выбора комнат при наведении курсора.
    /// </summary>
    /// <param name="value">Наведен ли курсор на область или нет</param>
    public void AnimateMouseOver(bool value)
    {
        if (value)
        {
            Show();

            // Show runs on every hover event, but the looping pulse starts only once per hover.
            if (_isHovering)
                return;
            _isHovering = true;
            
            _hoverTween?.Kill();
            _hoverTween = _spriteRenderer.transform
                .DOScale(_defaultScale * 1.1f, _animattionDuration)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.InOutSine);
        }
        else
        {
            if (!_isHovering)
                return;
            _isHovering = false;
            
            _hoverTween?.Kill();
            // Eases back to the saved base scale instead of snapping.
            _hoverTween = _spriteRenderer.transform
                .DOScale(_defaultScale, _animattionDuration)
                .SetEase(Ease.InOutSine);
        }
    }
}
