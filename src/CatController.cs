/*
 * Sends the cat on scripted walks between serialized points in response to two events. A table
 * sit-down from the work system may start the default route once it passes time, freshness and
 * remaining-paint checks and then a random roll whose odds grow with each miss. A wake-up during
 * burn-out starts the depression route with no checks or roll. Each route awaits
 * CatCharacterMovement.MoveToAsync leg by leg and raises animation events with waits from the
 * setter-supplied durations. IsInProgress stays true from start to the final sleep, so overlapping
 * triggers are ignored.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

public class CatController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by every instance, so the last one to wake wins.
    /// </summary>
    public static CatController Instance;

    public event Action OnSleepEnd;
    public event Action OnSleepStart;
    public event Action OnSleepIdle;
    public event Action OnSitRightStart;
    public event Action OnSitRightIdle;
    public event Action OnSitRightEnd;
    public event Action OnSitLeftStart;
    public event Action OnSitLeftIdle;
    public event Action OnSitLeftEnd;


    [SerializeField] private GameObject _cat;
    [Header("Cat bed")]
    [SerializeField] private Transform _bedPoint;

    [Header("Black")]
    [SerializeField] private Transform _firstBlackPoint;

    [SerializeField] private Transform _secondBlackPoint;

    [Header("Red")]
    [SerializeField] private Transform _firstRedPoint;

    [SerializeField] private Transform _secondRedPoint;
    [SerializeField] private Transform _thirdRedPoint;

    [Header("Green")]
    [SerializeField] private Transform _firstGreenPoint;

    [SerializeField] private Transform _secondGreenPoint;
    [SerializeField] private Transform _thirdGreenPoint;

    [Header("Conditions")]
    [SerializeField] private float _remainWorkTime = 30f;

    [SerializeField] private float _remainFresh = 10f;
    [SerializeField] private float _chanceToStartAction = 0.3f;
    [SerializeField] private bool _isStartAlways;
    [SerializeField] private float _sitIdleDuration = 10f;
    [SerializeField] private float _sleepIdleDurationWhileDepression = 30f;

    [SerializeField] private float _chanceIncrementPerAttempt =
        0.1f; // каждая новая попытка повышает шанс на _chanceIncrementPerAttempt

    /// <summary>
    /// Misses since the last start; reset to 0 when a walk begins.
    /// </summary>
    private int _attemptsWithoutTrigger;
    /// <summary>
    /// These three waits stay 0 until the setters at the end of the class supply them.
    /// </summary>
    private float _sitStartEndDuration;
    private float _sleepStartDuration;
    private float _sleepEndDuration;

    public bool IsInProgress { get; private set; }
    public bool IsInterrupted { get; private set; }


    private void Awake()
    {
        Instance = this;
    }


    private void Start()
    {
        // ActionController.Instance must already exist here and still exist in OnDestroy, which
        // removes the same two handlers.
        ActionController.Instance.WorkActionSystem.OnTableSitDown += TableSitDownHandler;
        ActionController.Instance.SleepActionSystem.OnSleepWakeUpDuringBurnOut += OnSleepWakeUpDuringBurnOutHandler;
    }

    private void OnDestroy()
    {
        ActionController.Instance.WorkActionSystem.OnTableSitDown -= TableSitDownHandler;
        ActionController.Instance.SleepActionSystem.OnSleepWakeUpDuringBurnOut -= OnSleepWakeUpDuringBurnOutHandler;
    }


    private void TableSitDownHandler()
    {
        // While the cat object is inactive or already walking, table sit-downs are ignored.
        if (!_cat.activeSelf || IsInProgress) return;

        // All four must hold: a current sequence exists, its time and the miniature's remaining
        // time reach _remainWorkTime, and FreshValue reaches _remainFresh.
        if (ActionSequenceController.Instance.CurrentActionSequence != null &&
            ActionSequenceController.Instance.CurrentActionSequence.time >= _remainWorkTime &&
            FreshSystem.Instance.FreshValue >= _remainFresh &&
            IsMiniatureInProgressLong())
        {
            TryStartAction();
        }
    }

    private bool IsMiniatureInProgressLong()
    {
        return MiniaturePaintSystem.Instance.CurrentMiniatureAtWork.RemainTimeToCompletePaint >= _remainWorkTime;
    }


    private void TryStartAction()
    {
        // Chance grows linearly with misses and is clamped to 1; with 0.3 and 0.1, three misses
        // give 0.6 and seven give 1.0, after which every roll succeeds because Random.Range(0f,
        // 1f) never exceeds 1.
        float currentChance = Mathf.Clamp01(_chanceToStartAction + _attemptsWithoutTrigger * _chanceIncrementPerAttempt);
        float roll = Random.Range(0f, 1f);

        // _isStartAlways skips the roll entirely.
        if (!_isStartAlways && roll > currentChance)
        {
            _attemptsWithoutTrigger++;
            return;
        }

        _attemptsWithoutTrigger = 0;

        // Started without awaiting, so this handler returns at once while the route runs on.
        MoveDefaultPath();
    }

    #region AsyncMethods

    private async void OnSleepWakeUpDuringBurnOutHandler()
    {
        // Same active and in-progress guard as the table handler, but no conditions or roll
        // follow.
        if (!_cat.activeSelf || IsInProgress) return;

        await MoveDepressionPath();
        // Started unawaited after the outbound leg completes; IsInProgress stays true until its
        // final sleep.
        MoveBackFromDepression();
    }

    private async UniTask MoveDefaultPath()
    {
        // Set before anything else so further triggers are ignored for the whole outing; the cat
        // then wakes and walks both black points before a branch is picked.
        IsInProgress = true;
        OnSleepEnd?.Invoke();

        await UniTask.WaitForSeconds(_sleepEndDuration);

        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondBlackPoint.position));

        // Even split: a roll of 0.5 or below takes the red branch, anything above takes green.
        if (Random.Range(0f, 1f) <= 0.5f)
        {
            await MoveRedPath();
            // Not awaited, so this method's task completes while the walk home continues;
            // MoveBackFromRed clears IsInProgress itself.
            MoveBackFromRed();
        }
        else
        {
            await MoveGreenPath();
            MoveBackFromGreen();
        }
    }

    private async UniTask MoveRedPath()
    {
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstRedPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondRedPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_thirdRedPoint.position));
        // The red loop ends back at the second black point, where the right-side sit plays.
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondBlackPoint.position));
        OnSitRightStart?.Invoke();

        // Each sit waits _sitStartEndDuration, _sitIdleDuration, then _sitStartEndDuration again;
        // with a 1 s start/end and the default 10 s idle it lasts 1 + 10 + 1 = 12 s.
        await UniTask.WaitForSeconds(_sitStartEndDuration);

        OnSitRightIdle?.Invoke();

        await UniTask.WaitForSeconds(_sitIdleDuration);

        OnSitRightEnd?.Invoke();

        await UniTask.WaitForSeconds(_sitStartEndDuration);
    }

    private async UniTask MoveBackFromRed()
    {
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_bedPoint.position));

        OnSleepStart?.Invoke();

        await UniTask.WaitForSeconds(_sleepStartDuration);

        OnSleepIdle?.Invoke();
        IsInProgress = false;
    }

    private async UniTask MoveGreenPath()
    {
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstGreenPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondGreenPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_thirdGreenPoint.position));

        // The left-side sit plays at the third green point, the end of this loop.
        OnSitLeftStart?.Invoke();

        await UniTask.WaitForSeconds(_sitStartEndDuration);

        OnSitLeftIdle?.Invoke();

        await UniTask.WaitForSeconds(_sitIdleDuration);

        OnSitLeftEnd?.Invoke();

        await UniTask.WaitForSeconds(_sitStartEndDuration);
    }

    /// <summary>
    /// Retraces the green points in reverse, then both black points, to the bed.
    /// </summary>
    private async UniTask MoveBackFromGreen()
    {
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondGreenPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstGreenPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_bedPoint.position));

        OnSleepStart?.Invoke();

        await UniTask.WaitForSeconds(_sleepStartDuration);

        OnSleepIdle?.Invoke();
        IsInProgress = false;
    }

    /// <summary>
    /// Opens like the default route, then walks to the second red point and sleeps there for
    /// _sleepIdleDurationWhileDepression before waking again.
    /// </summary>
    private async UniTask MoveDepressionPath()
    {
        IsInProgress = true;
        OnSleepEnd?.Invoke();

        await UniTask.WaitForSeconds(_sleepEndDuration);

        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstRedPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondRedPoint.position));

        OnSleepStart?.Invoke();

        await UniTask.WaitForSeconds(_sleepStartDuration);

        OnSleepIdle?.Invoke();

        await UniTask.WaitForSeconds(_sleepIdleDurationWhileDepression);

        OnSleepEnd?.Invoke();

        await UniTask.WaitForSeconds(_sleepEndDuration);
    }

    private async UniTask MoveBackFromDepression()
    {
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstRedPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_secondBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_firstBlackPoint.position));
        await CatCharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_bedPoint.position));

        OnSleepStart?.Invoke();

        await UniTask.WaitForSeconds(_sleepStartDuration);

        OnSleepIdle?.Invoke();
        // Only here, at the end of the return, is the depression outing over and new triggers
        // accepted.
        IsInProgress = false;
    }

    #endregion

    #region Events

    /// <summary>
    /// Called from outside to set the wait after both sit start and sit end events.
    /// </summary>
    public void SetSitStartEndDuration(float duration)
    {
        _sitStartEndDuration = duration;
    }

    public void SetSleepStartDuration(float duration)
    {
        _sleepStartDuration = duration;
    }

    public void SetSleepEndDuration(float duration)
    {
        _sleepEndDuration = duration;
    }

    #endregion
}
