/*
 * Drives a character's sleep cycle. A cancellable countdown runs for the waking part of a day,
 * then raises OnReadyToSleep unless burnout is active. When Execute is called, the character walks
 * to the active bed place, lies down, sleeps for WantedSleepDuration while CurrentSleepDuration
 * accumulates, and wakes, and WakeUp restarts the countdown. Separate burnout and depression
 * sequences take an external cancellation token and clear their flags in finally. The current
 * phase is kept in _sleepPhase so that a bed swap during sleep raises a phase-specific event.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
/// <summary>
/// Отвечает за последовательность сна. В основе есть таймер, который вызывает сon,
/// после конца сна устанавливает таймер заново.
/// </summary>
public class SleepActionSystem : ActionSystem, IActionExecutable
{
    /// <summary>
    /// Holds the bed action places; the active one supplies the walk target for both bed sequences.
    /// </summary>
    [SerializeField]
    private ActionPlacesParent _bedPlace;
    [SerializeField]
    private ActionPlace _depressionBedPlace;
    /// <summary>
    /// Countdown length before the character is ready to sleep, computed in Start by
    /// UpdateTimeToNextSleep.
    /// </summary>
    private float _timeToNextSleep;
    /// <summary>
    /// Owned source for the countdown; each StartNextSleepTimer replaces it, and Execute and
    /// AbortSleepTimerFromBurnOut cancel it.
    /// </summary>
    private CancellationTokenSource _cts;


    /// <summary>
    /// Animation delays injected through the Set*Duration methods; they stay 0 until set.
    /// </summary>
    private float _sleepSofaLayDownDelay = 0f;
    private float _sleepSofaWakeUpDelay = 0f;
    /// <summary>
    /// Set by InterruptFromWork and consumed once, after the next wake-up in
    /// ActivateBedSequenceNormal.
    /// </summary>
    private bool _isInterruptFromWork = false;

    /// <summary>
    /// _burnoutWakeUpDelay is only stored and exposed here, while EndDepression awaits
    /// _depressionEndDelay.
    /// </summary>
    private float _burnoutWakeUpDelay = 0f;
    private float _depressionEndDelay = 0f;
    private SleepPhases _sleepPhase;

    /// <summary>
    /// Target sleep length; it starts at GetDefaultSleepDuration and is shifted by
    /// ChangeSleepDuration.
    /// </summary>
    public float WantedSleepDuration { private set; get; }
    /// <summary>
    /// Elapsed time of the current sleep; it is reset to 0 when sleep begins and grown by
    /// UpdateCurrentSleepTime.
    /// </summary>
    public float CurrentSleepDuration { private set; get; }

    /// <summary>
    /// Remaining countdown seconds, reduced by each UpdateSleepTimer progress step.
    /// </summary>
    public float Timer { private set; get; }
    public bool IsReadyToSleep { private set; get; }
    public bool IsGoingToBed { private set; get; }

    public float SleepSofaWakeUpDelay { get => _sleepSofaWakeUpDelay; }
    public float BurnoutWakeUpDelay { get => _burnoutWakeUpDelay; }
    public bool IsInterruptFromWork { get => _isInterruptFromWork; }
    public bool IsInDepression { private set; get; }
    public bool IsInSleepWhileBurnOut { private set; get; }
    public SleepPhases SleepPhase { get => _sleepPhase; }
    public float TimeToNextSleep { get => _timeToNextSleep; }

    public event Action OnSleepSofaLayDown;
    public event Action OnSleepSofaWakeUp;
    public event Action OnSleepWakeUpDuringBurnOut;
    public event Action OnWakeUp;
    public event Action OnReadyToSleep;
    public event Action OnWakeUpForInterrupting;

    public event Action OnSleepSofaIdle;
    public event Action OnStartSleep;
    public event Action OnFinishSleep;

    public event Action OnStartSleepInBurnOut;
    public event Action OnDepressionEnd;
    public event Action OnDepressionIdle;

    public event Action OnStartSleepWhileChangeItem;
    public event Action OnEndSleepWhileChangeItem;
    public event Action OnEndSleepWithDepressionWhileChangeItem;

    /// <summary>
    /// The one-frame wait lets this frame's Start calls finish before the save is loaded, and
    /// WakeUp then starts the first countdown.
    /// </summary>
    private async void Start()
    {
        FurnitureManager.Instance.OnAddCurrentItem += HandleAddItem;

        WantedSleepDuration = GetDefaultSleepDuration();
        CurrentSleepDuration = WantedSleepDuration;
        UpdateTimeToNextSleep();

        await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
        SaveSystem.Instance.Load();
        WakeUp();
    }
    private void OnDestroy()
    {
        FurnitureManager.Instance.OnAddCurrentItem -= HandleAddItem;
    }
    /// <summary>
    /// Reacts only to bed replacements while a sleep phase is set; the idle phase has no matching
    /// branch, so a swap during idle sleep raises nothing.
    /// </summary>
    private void HandleAddItem(EHomeItem homeItem, int level)
    {
        if (homeItem != EHomeItem.Bed)
        {
            return;
        }
        if (_sleepPhase == SleepPhases.none)
        {
            return;
        }
        if (_sleepPhase == SleepPhases.start)
        {
            OnStartSleepWhileChangeItem?.Invoke();
        }
        if (_sleepPhase == SleepPhases.end)
        {
            OnEndSleepWhileChangeItem?.Invoke();
        }
        if (_sleepPhase == SleepPhases.endDepression)
        {
            OnEndSleepWithDepressionWhileChangeItem?.Invoke();
        }
    }

    /// <summary>
    /// Because this is async void, callers cannot await it; if the countdown is cancelled, it logs
    /// a warning and never signals readiness.
    /// </summary>
    public async void StartNextSleepTimer()
    {
        // 1. Отмена старого таймера, если он есть
        _cts?.Cancel();
        // The old source is disposed after being cancelled because the field is about to be
        // overwritten.
        _cts?.Dispose(); // Важно освободить старый

        // 2. Создание нового токена
        _cts = new CancellationTokenSource();
        IsReadyToSleep = false;
        Timer = _timeToNextSleep;

        // 3. Запуск таймера с прогрессом
        try
        {
            await WaitForSecondsAsync(_timeToNextSleep, UpdateSleepTimer, _cts.Token);
        }
        catch (OperationCanceledException)
        {
            Debug.LogWarning("Sleep timer was cancelled!");
            return;
        }


        try
        {
            // Readiness also waits until FinalSystem reports it is no longer in progress; this
            // wait takes no token.
            await UniTask.WaitUntil(() => !FinalSystem.Instance.IsInPgrogress);
            // Under burnout the countdown ends silently and IsReadyToSleep stays false.
            if (!FreshSystem.Instance.IsBurnOut)
            {
                IsReadyToSleep = true;
                OnReadyToSleep?.Invoke();
            }
        }
        catch (OperationCanceledException)
        {
            Debug.LogWarning("Sleep with burn out");
            return;
        }
    }

    /// <summary>
    /// Receives the elapsed seconds of each progress step and mirrors the remaining time to the
    /// stats debugger.
    /// </summary>
    private void UpdateSleepTimer(float time)
    {
        Timer -= time;
        StatsDebugger.Instance.timeToFellSleep = Timer;
    }
    private void UpdateTimeToNextSleep()
    {
        int dayparts = GameItemsDatabase.Instance.GetActionFreshConfig().BaseSleepPart;
        float dayLength = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
        // With a 600 s day and BaseSleepPart 4, the default sleep is 150 s and this countdown is
        // 600 - 150 = 450 s, so one countdown plus one default sleep fills a day.
        _timeToNextSleep = dayLength - dayLength / dayparts;
    }


    /// <summary>
    /// IsInterrupted is checked on entry, after the walk, and after lying down; once the character
    /// is on the bed, an interrupt still leads through the wake-up steps.
    /// </summary>
    private async UniTask ActivateBedSequenceNormal()
    {
        IsGoingToBed = true;
        if (IsInterrupted)
        {
            return;
        }
        HideObjectsForAnimations.Instance.ShowTable(true);
        Debugger.Instance.SetCurrentAction("Bed-sleep sequence started: moving to bed.");

        // The target is the grid cell of whichever bed place is active at call time.
        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_bedPlace.GetActiveActionPlace().ActionPosition));
        HideObjectsForAnimations.Instance.ShowTable(true);
        if (IsInterrupted)
        {
            return;
        }

        Debugger.Instance.SetCurrentAction("Arrived at bed. Begin sleep phase.");
        //Лечь
        OnSleepSofaLayDown?.Invoke();
        _sleepPhase = SleepPhases.start;
        await WaitForSecondsAsync(_sleepSofaLayDownDelay);

        // Идет сон
        IsGoingToBed = false;
        IsInProgress = true;
        OnStartSleep?.Invoke();
        // Reset so that progress for this sleep counts from zero.
        CurrentSleepDuration = 0;
        // An interrupt during the lay-down wait skips the idle sleep and goes straight to waking.
        if (!IsInterrupted)
        {
            OnSleepSofaIdle?.Invoke();
            _sleepPhase = SleepPhases.idle;
            // Progress from this wait is added to CurrentSleepDuration through
            // UpdateCurrentSleepTime.
            await WaitWithTimerAsyncWithInterrupt(WantedSleepDuration, "Playing sleep animation", UpdateCurrentSleepTime);
        }

        //Проснулся после сна
        OnSleepSofaWakeUp?.Invoke();
        _sleepPhase = SleepPhases.end;
        await WaitForSecondsAsync(_sleepSofaWakeUpDelay);

        //Действия после пробуждения
        WakeUp();
        IsInProgress = false;
        // A work interrupt raises its own event once, and the flag is then cleared for the next
        // sleep.
        if (_isInterruptFromWork)
        {
            OnWakeUpForInterrupting?.Invoke();
            _isInterruptFromWork = false;
        }
        _sleepPhase = SleepPhases.none;
    }
    /// <summary>
    /// Cancelling the token stops the walk or the waits, logs, and skips the wake-up events and the
    /// countdown restart; both flags are cleared on every exit.
    /// </summary>
    public async UniTask ActivateBedSequenceBurnOut(float sleepDuration, CancellationToken token)
    {
        try
        {
            Debugger.Instance.SetCurrentAction("Bed-sleep burnout sequence started: moving to bed.");

            await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_bedPlace.GetActiveActionPlace().ActionPosition), token);

            Debugger.Instance.SetCurrentAction("Arrived at bed. Begin sleep phase.");
            IsInDepression = true;
            IsInSleepWhileBurnOut = true;

            //Лечь
            OnSleepSofaLayDown?.Invoke();
            _sleepPhase = SleepPhases.start;
            await WaitForSecondsAsync(_sleepSofaLayDownDelay, token: token);


            // Идет сон
            OnSleepSofaIdle?.Invoke();
            _sleepPhase = SleepPhases.idle;
            // The sleep length comes from the caller, not from WantedSleepDuration.
            await WaitForSecondsAsync(sleepDuration, token: token);


        }
        catch (OperationCanceledException)
        {
            Debug.Log("Close the game");
        }
        finally
        {
            IsInDepression = false;
            IsInSleepWhileBurnOut = false;
        }
    }
    /// <summary>
    /// Waits the depression time minus both sofa delays before the end animation; for example, 20 s
    /// with a 2 s lay-down and a 3 s wake-up waits 15 s.
    /// </summary>
    public async UniTask ActivateDepressionSequenceDuringBurnOut(float depressionDuration, CancellationToken token)
    {
        try
        {
            IsInDepression = true;
            OnDepressionIdle?.Invoke();
            await WaitForSecondsAsync(depressionDuration - _sleepSofaLayDownDelay - _sleepSofaWakeUpDelay, token: token);
            await EndDepression();
            Debugger.Instance.SetCurrentAction("Do nothing");
        }
        catch (OperationCanceledException)
        {
            // Cancellation ends silently, and the finally block still clears IsInDepression.
            return;
        }
        finally
        {
            IsInDepression = false;
        }
    }

    /// <summary>
    /// Setting the endDepression phase makes a bed swap during this animation raise
    /// OnEndSleepWithDepressionWhileChangeItem.
    /// </summary>
    public async UniTask EndDepression()
    {
        OnDepressionEnd?.Invoke();
        _sleepPhase = SleepPhases.endDepression;
        await WaitForSecondsAsync(_depressionEndDelay);
    }
    private void UpdateCurrentSleepTime(float time)
    {
        CurrentSleepDuration += time;
    }
    /// <summary>
    /// Shared end of every normal sleep and of Start; it signals listeners and starts a fresh
    /// countdown, which cancels any running one.
    /// </summary>
    private void WakeUp()
    {
        _sleepPhase = SleepPhases.none;
        OnWakeUp?.Invoke();
        OnFinishSleep?.Invoke();
        IsGoingToBed = false;
        StartNextSleepTimer();
    }

    // Действия при входе в State
    public async void Execute()
    {
        // The countdown is cancelled here but disposed later by StartNextSleepTimer; clearing
        // IsInterrupted first keeps an earlier interrupt from ending this sequence.
        HideObjectsForAnimations.Instance.ShowTable(true);
        _sleepPhase = SleepPhases.none;
        _cts?.Cancel();
        IsInterrupted = false;
        IsGoingToBed = true;
        await ActivateBedSequenceNormal();
    }
    /// <summary>
    /// The default sleep is one BaseSleepPart-th of a day, for example 600 / 4 = 150 s; the
    /// division is done in float.
    /// </summary>
    public float GetDefaultSleepDuration()
    {
        int dayparts = GameItemsDatabase.Instance.GetActionFreshConfig().BaseSleepPart;
        return GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds / dayparts;
    }
    /// <summary>
    /// Adds a signed delta rather than assigning, with no clamp applied.
    /// </summary>
    public void ChangeSleepDuration(float value)
    {
        WantedSleepDuration += value;
        StatsDebugger.Instance.lengthSleep = WantedSleepDuration;
    }
    public void SetSofaSleepLayDownDuration(float duration)
    {
        _sleepSofaLayDownDelay = duration;
    }
    public void SetSofaSleepWakeUpDuration(float duration)
    {
        _sleepSofaWakeUpDelay = duration;
    }

    public void SetSofaSleepWakeUpDuringBurnOutDuration(float duration)
    {
        _burnoutWakeUpDelay = duration;
    }
    public void SetEndDepressionDuration(float duration)
    {
        _depressionEndDelay = duration;
    }
    /// <summary>
    /// Raises OnFinishSleep at once but leaves any running bed sequence going; the flag is acted on
    /// after that sequence wakes.
    /// </summary>
    public void InterruptFromWork()
    {
        _isInterruptFromWork = true;
        OnFinishSleep?.Invoke();
        IsGoingToBed = false;
    }
    /// <summary>
    /// Cancels the countdown, so the running timer logs and returns; the null field makes later
    /// null-conditional calls skip it.
    /// </summary>
    public void AbortSleepTimerFromBurnOut()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
    }
    /// <summary>
    /// Lets outside code play the wake-up and mark the end phase, as the normal sequence does
    /// itself.
    /// </summary>
    public void InvokeOnSleepSofaWakeUp()
    {
        OnSleepSofaWakeUp?.Invoke();
        _sleepPhase = SleepPhases.end;
    }
    /// <summary>
    /// Marks the endDepression phase so a bed swap raises the depression-specific event.
    /// </summary>
    public void InvokeOnSleepWakeUpDuringBurnOut()
    {
        OnSleepWakeUpDuringBurnOut?.Invoke();
        _sleepPhase = SleepPhases.endDepression;
    }
}




/// <summary>
/// Wraps a mutable time value in a reference type.
/// </summary>
public class TimerClass
{
    public float time;
}
