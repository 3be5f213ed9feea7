/*
 * Plays a landing effect for a furniture sprite when it appears: the sprite drops from above,
 * squashes on impact and springs back, and a dust animation starts shortly after. Awake records
 * the sprite's resting position, scale and height. Start then chooses, by item type and the
 * current activity state, either that full sequence or dust only. PlayDrop builds the DOTween
 * sequence and plays a sound through FMOD.
 */
using System.Collections;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class SpriteDropAndSquash : MonoBehaviour
{
    [SerializeField] private bool _playOnStart = true;
    [SerializeField] private float _dustDelay = 0.1f;

    [Header("Drop Settings")]
    [SerializeField] private float dropHeight = 0.5f;
    [SerializeField] private float dropDuration = 0.25f;

    [Header("Squash & Stretch")]
    [SerializeField, Min(1f)] private float widenX = 1.2f;
    [SerializeField, Min(1f)] private float widenZ = 1.2f;
    /// <summary>
    /// Fraction of the start Y scale kept at impact; 0.7 shortens the sprite to 70%.
    /// </summary>
    [SerializeField, Range(0f,1f)] private float squashY = 0.7f;
    [SerializeField] private float squashDur = 0.1f;
    [SerializeField] private float restoreDur = 0.3f;

    private Vector3 _startPos, _startScale;
    private float _spriteLocalHeight;
    private Animator _dustAnimator;
    [SerializeField] private EHomeItem _homeItem;
    [SerializeField] private SpriteRenderer _spriteRanderer;
    [SerializeField] private GameObject _dustGameObject;

    private void Awake()
    {
        _startPos   = _spriteRanderer.transform.localPosition;
        _startScale = _spriteRanderer.transform.localScale;

        // Height in local units before the transform's scale is applied; PlayDrop uses it to keep
        // the sprite's base in place during the squash.
        _spriteLocalHeight = _spriteRanderer.sprite.bounds.size.y; // (sizePixels / PPU)
        _dustAnimator = _dustGameObject.GetComponent<Animator>();
    }

    private void Start()
    {
        if (!_playOnStart)
        {
            return;
        }

        // TV and Armchair share the TV-watching check, Bed uses the sleep check and Photo the
        // photo check; every other item always gets the drop.
        switch (_homeItem)
        {
            case EHomeItem.TV:
                PlayCustomAnimationForTvWatch();
                break;
            case EHomeItem.Armchair:
                PlayCustomAnimationForTvWatch();
                break;
            case EHomeItem.Bed:
                PlayCustomAnimationForSleep();
                break;
            case EHomeItem.Photo:
                PlayCustomAnimationForPhoto();
                break;
            default:
                PlayDefaultAnimation();
                break;
        }
    }

    private void PlayCustomAnimationForPhoto()
    {
        // When the matching activity is running, only the dust plays and the sprite stays put.
        if (ActionController.Instance.WorkActionSystem.Phase == EWorkPhase.photoInProgress && _homeItem == EHomeItem.Photo)
        {
            StartDust();
            return;
        }

        PlayDefaultAnimation();
    }

    private void PlayCustomAnimationForTvWatch()
    {
        if (ActionController.Instance.WatchTVActionSystem.IsInProgress)
        {
            if (_homeItem == EHomeItem.Armchair || _homeItem == EHomeItem.TV)
            {
                StartDust();
                return;
            }
        }

        PlayDefaultAnimation();
    }

    private void PlayCustomAnimationForSleep()
    {
        // Sleep also counts while the sleep system reports depression.
        if (ActionController.Instance.SleepActionSystem.IsInProgress || ActionController.Instance.SleepActionSystem.IsInDepression)
        {
            if (_homeItem == EHomeItem.Bed)
            {
                StartDust();
                return;
            }
        }
        
        PlayDefaultAnimation();
    }

    private void PlayDefaultAnimation()
    {
        PlayDrop();
        StartCoroutine(DelayStartDust());
    }
    
    IEnumerator DelayStartDust()
    {
        // A realtime wait, so a changed Time.timeScale does not stretch the delay.
        yield return new WaitForSecondsRealtime(_dustDelay);
        _dustGameObject.SetActive(true);
    }
    
    [ContextMenu("StartDust")]
    public void StartDust()
    {
        // Activating an already active object has no effect, so the Dust state is restarted from
        // its beginning on layer 0.
        if (_dustGameObject.activeSelf)
        {
            _dustAnimator.Play("Dust", 0, 0);
            return;
        }
        
        // Enabling the object lets its Animator begin playing.
        _dustGameObject.SetActive(true);
    }

    [ContextMenu("Play Drop")]
    private void PlayDrop()
    {
        RuntimeManager.PlayOneShot("event:/Object_Dust_Drop_Squash");

        // Сброс трансформа и запуск
        _spriteRanderer.transform.DOKill(true);
        // DOKill(true) just above completes any running tweens first, so a replay starts from the
        // recorded rest pose rather than a half-finished one. The position is then raised by
        // dropHeight.
        _spriteRanderer.transform.localPosition = _startPos + Vector3.up * dropHeight;
        _spriteRanderer.transform.localScale = _startScale;

        float scaledHeight = _spriteLocalHeight * _startScale.y;
        // A negative shift that lowers the sprite by half the height it loses, keeping its bottom
        // edge on the ground if the pivot is centered. For example, height 1, Y scale 1 and
        // squashY 0.7 give (0.7 - 1) * 0.5 = -0.15.
        float pivotShiftY = (_spriteLocalHeight * (_startScale.y * squashY) - scaledHeight) * 0.5f;

        var seq = DOTween.Sequence();

        // 1. Падение (важен InQuad — ускоренный вход в удар)
        seq.Append(_spriteRanderer.transform.DOLocalMoveY(_startPos.y, dropDuration).SetEase(Ease.InQuad));

        // 2. Приземление: мгновенный сквош + одновременная компенсация по Y
        seq.Append(_spriteRanderer.transform.DOScale(new Vector3(_startScale.x * widenX, _startScale.y * squashY, _startScale.z * widenZ), squashDur).SetEase(Ease.Linear));
        // Join runs this move together with the scale step, so the height loss and the downward
        // shift happen at the same time.
        seq.Join(_spriteRanderer.transform.DOLocalMoveY(_startPos.y + pivotShiftY, squashDur).SetEase(Ease.Linear));

        // 3. Возврат к «рожа в норма»: эластичный выход
        seq.Append(_spriteRanderer.transform.DOScale(_startScale, restoreDur).SetEase(Ease.OutElastic));
        // Scale and position return with the same elastic ease, so the base stays aligned while
        // the sprite bounces.
        seq.Join(_spriteRanderer.transform.DOLocalMoveY(_startPos.y, restoreDur).SetEase(Ease.OutElastic));
    }
}
