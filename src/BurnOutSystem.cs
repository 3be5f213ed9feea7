/*
 * Runs the burnout sequence that starts when the freshness system reports zero freshness. Unless
 * work is already painting at tableStart, it first waits for painting to begin. It then sets a
 * countdown and loops through wandering, burnout sleep and depression phases until the countdown
 * ends, then restores freshness and restarts the sleep and action timers. The countdown
 * (StartTimer) and the phase loop (ExecuteBurnOut) are separate async chains that share _time and
 * _isInterrupted. When the countdown ends, AbortSequence cancels the wander and depression tokens
 * so the loop exits at its next check. The burnout count is saved and loaded, and each burnout
 * lengthens the next.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class BurnOutSystem : MonoBehaviour, ISave, ILoad
{
    /// <summary>
    /// Singleton reference assigned in Awake; if several instances wake, the last one assigned is
    /// kept.
    /// </summary>
    public static BurnOutSystem Instance;

    private ActionController ActionControllerInstance => ActionController.Instance;
    private SleepActionSystem SleepActionSystem => ActionController.Instance.SleepActionSystem;
    public event Action OnBurnOut;
    public event Action OnBurnOutReadyToEnd;
    public event Action OnStartSad;
    public event Action OnStopSad;
    /// <summary>
    /// Raised once per countdown tick with the remaining seconds; the last value raised is below
    /// zero, because the loop runs while the time is still non-negative.
    /// </summary>
    public event Action<float> OnBurnoutTimeChanged;

    [SerializeField]
    private float _burnOutTotalDuration = 300;
    [SerializeField]
    private float _randomWalkDuration = 30;
    [SerializeField]
    private float _sleepDuration = 100;
    [SerializeField]
    private float _depressionDuration = 70;
    [SerializeField]
    private float _addFreshAfterBurnout = 25;
    public float AddFreshAfterBurnout => _addFreshAfterBurnout;
    /// <summary>
    /// Extra countdown seconds per earlier burnout in _counter; with 300 and 50, the third burnout
    /// (counter 2) gets 300 + 2 * 50 = 400 seconds.
    /// </summary>
    [SerializeField]
    private float _addTimeToBurnout = 50;
    /// <summary>
    /// Lower and upper bounds, in seconds, of the random pause after each wander move.
    /// </summary>
    [SerializeField]
    private float _minWaitBetweenMoves = 2f;
    [SerializeField]
    private float _maxWaitBetweenMoves = 5f;

    public bool IsReadyToEnd { get; private set; }
    /// <summary>
    /// Set at the start of each sleep phase to _sleepDuration minus the countdown left then, e.g.
    /// 100 - 250 = -150.
    /// </summary>
    public float TimeToSleepWhileBurnoutIsEnded { get; private set; }

    public float CurrentBurnoutTimeLeft => _time;

    /// <summary>
    /// Number of burnouts started; persisted through Save and Load.
    /// </summary>
    private int _counter = 0;
    private float _time;
    /// <summary>
    /// Index of the last point visited, kept so the next random pick is a different point.
    /// </summary>
    private int _lastIndex;
    private float _startSadDuration;
    private float _stopSadDuration;
    private CancellationTokenSource _cancellationTokenAllTime;
    private CancellationTokenSource _cancellationTokenRandomMove;
    private CancellationTokenSource _cancellationTokenRandomMoveDelay;
    private CancellationTokenSource _cancellationTokenSleep;
    private CancellationTokenSource _cancellationTokenDepression;
    private CancellationTokenSource _cancellationTokenWaitTillPaint;
    /// <summary>
    /// Set by AbortSequence; the phase loop checks it between phases and breaks out.
    /// </summary>
    private bool _isInterrupted;

    private void Awake()
    {
        Instance = this;
    }
    
    private void Start()
    {
        // Relies on FreshSystem.Instance having been assigned in its own Awake before this Start
        // runs.
        FreshSystem.Instance.OnBurnOut += ActivateBurnOutSequence;
    }

    private void OnDestroy()
    {
        FreshSystem.Instance.OnBurnOut -= ActivateBurnOutSequence;

        // Each cancel is wrapped separately because cancelling a disposed source throws, and one
        // failure must not skip the rest.
        try { _cancellationTokenSleep?.Cancel(); } catch (Exception) { }
        try { _cancellationTokenDepression?.Cancel(); } catch (Exception) { }
        try { _cancellationTokenRandomMoveDelay?.Cancel(); } catch (Exception) { }
        try { _cancellationTokenAllTime?.Cancel(); } catch (Exception) { }
        try { _cancellationTokenWaitTillPaint?.Cancel(); } catch (Exception) { }
    }

    /// <summary>
    /// Starts at once only while work is in progress, at tableStart and painting. Otherwise it
    /// calls SetInterruptIfPossible(false), adds 100 to the work sequence and waits for painting
    /// first.
    /// </summary>
    private async void ActivateBurnOutSequence()
    {
        if (ActionControllerInstance.WorkActionSystem.IsInProgress && ActionControllerInstance.WorkActionSystem.Phase == EWorkPhase.tableStart && ActionControllerInstance.WorkActionSystem.IsPaintingRightNow)
        {
            // _time must be set before StartTimer and ExecuteBurnOut, since both loop on it.
            CalculateBurnoutTime();
            StartTimer();
            ExecuteBurnOut();
        }
        else
        {
            ActionControllerInstance.WorkActionSystem.SetInterruptIfPossible(false);
            ActionSequenceController.Instance.AddTimeToWorkSequenceIfBurnout(100);

            _cancellationTokenWaitTillPaint = new CancellationTokenSource();
            try
            {
                // If cancelled on destroy the burnout does not start.
                await UniTask.WaitUntil(() =>
                   ActionControllerInstance.WorkActionSystem.IsPaintingRightNow, PlayerLoopTiming.Update, _cancellationTokenWaitTillPaint.Token);
            }
            catch (OperationCanceledException) { return; }
            catch (Exception) { }
            finally
            {
                _cancellationTokenWaitTillPaint?.Dispose();
            }

            // Reached once painting starts, or after a non-cancellation error in the wait, which
            // is swallowed.
            CalculateBurnoutTime();
            StartTimer();
            ExecuteBurnOut();
        }
    }

    private async void ExecuteBurnOut()
    {
        // Incremented after CalculateBurnoutTime, so this burnout's length used the previous
        // count.
        _counter++;
        OnBurnOut?.Invoke();

        // Flags are reset before any await so an abort left over from the previous burnout does
        // not end this loop at once.
        _isInterrupted = false;

        IsReadyToEnd = false;

        ActionControllerInstance.SleepActionSystem.AbortSleepTimerFromBurnOut();

        // The first wander starts only after the work abort has finished.
        await ActionControllerInstance.WorkActionSystem.AbortFromBurnOut();

        // Each pass runs wander, sleep and depression in that order; the condition re-reads _time,
        // which StartTimer decrements.
        while (_time >= 0)
        {
            _cancellationTokenRandomMove = new CancellationTokenSource();
            // Not awaited: the wander loop runs alongside the delay below and stops when the
            // finally cancels its token.
            MoveAndThinkRandomlyLoop(_cancellationTokenRandomMove.Token);

            if (_isInterrupted == true) break;

            _cancellationTokenRandomMoveDelay = new CancellationTokenSource();
            try
            {
                // Only AbortSequence cancels this delay; the empty catch lets the finally clean up
                // and the flag check below end the loop.
                await UniTask.Delay(Mathf.RoundToInt(_randomWalkDuration * 1000), false, PlayerLoopTiming.Update, _cancellationTokenRandomMoveDelay.Token);
            }
            catch (Exception) { }
            finally
            {
                _cancellationTokenRandomMoveDelay?.Dispose();
                _cancellationTokenRandomMoveDelay = null;
                _cancellationTokenRandomMove?.Cancel();
                _cancellationTokenRandomMove?.Dispose();
                _cancellationTokenRandomMove = null;
            }

            if (_isInterrupted == true) break;

            _cancellationTokenSleep = new CancellationTokenSource();
            try
            {
                TimeToSleepWhileBurnoutIsEnded = _sleepDuration - _time;
                // AbortSequence never cancels the sleep token, so a sleep phase runs to its own
                // end even after the countdown expires; only OnDestroy cancels it.
                await ActionControllerInstance.SleepActionSystem.ActivateBedSequenceBurnOut(_sleepDuration, _cancellationTokenSleep.Token);
            }
            catch (Exception) { }
            finally
            {
                _cancellationTokenSleep?.Dispose();

                // IsReadyToEnd is true only if the countdown ended, so it picks the sofa wake-up
                // over the mid-burnout wake-up.
                if (IsReadyToEnd)
                {
                    SleepActionSystem.InvokeOnSleepSofaWakeUp();
                    // These wake-up delays take no token, so nothing cuts them short.
                    await UniTask.Delay((int)(SleepActionSystem.SleepSofaWakeUpDelay * 1000f), false, PlayerLoopTiming.Update);
                }
                else
                {
                    SleepActionSystem.InvokeOnSleepWakeUpDuringBurnOut();
                    await UniTask.Delay((int)(SleepActionSystem.BurnoutWakeUpDelay * 1000f), false, PlayerLoopTiming.Update);
                }
            }

            if (_isInterrupted == true) break;

            _cancellationTokenDepression = new CancellationTokenSource();
            try
            {
                await ActionControllerInstance.SleepActionSystem.ActivateDepressionSequenceDuringBurnOut(_depressionDuration, _cancellationTokenDepression.Token);
            }
            catch (Exception) { }
            finally
            {
                _cancellationTokenDepression?.Dispose();
                _cancellationTokenDepression = null;
                // Awaited in finally so depression is ended whether it completed or was cancelled.
                await ActionControllerInstance.SleepActionSystem.EndDepression();
            }

            if (_isInterrupted == true) break;
        }

        // Reached when the countdown is below zero or after an abort break.
        FinishBurnOut();
    }

    /// <summary>
    /// Called by StartTimer once the countdown ends. It sets IsReadyToEnd before raising
    /// OnBurnOutReadyToEnd and cancels the wander and depression tokens, but not the sleep token.
    /// </summary>
    private void AbortSequence()
    {
        _isInterrupted = true;
        IsReadyToEnd = true;

        // The loop's finally blocks may already have disposed these sources, so Cancel can throw;
        // the catch keeps OnBurnOutReadyToEnd reachable.
        try
        {
            _cancellationTokenRandomMove?.Cancel();
            _cancellationTokenRandomMove?.Dispose();
            _cancellationTokenRandomMove = null;

            _cancellationTokenRandomMoveDelay?.Cancel();
            _cancellationTokenRandomMoveDelay?.Dispose();
            _cancellationTokenRandomMoveDelay = null;

            _cancellationTokenDepression?.Cancel();
            _cancellationTokenDepression?.Dispose();
            _cancellationTokenDepression = null;
        }
        catch (Exception) { }

        OnBurnOutReadyToEnd?.Invoke();
    }

    /// <summary>
    /// Counts _time down by one each second; the token is created per burnout.
    /// </summary>
    private async void StartTimer()
    {
        _cancellationTokenAllTime = new CancellationTokenSource();
        while (_time >= 0)
        {
            // Cancelled on destroy, which ends the timer without aborting the sequence.
            try { await UniTask.Delay(1000, false, PlayerLoopTiming.Update, _cancellationTokenAllTime.Token); }
            catch (OperationCanceledException) { return; }
            _time--;
            OnBurnoutTimeChanged?.Invoke(_time);
        }

        // The phase loop sees _isInterrupted at its next check rather than stopping mid-phase.
        AbortSequence();
    }

    /// <summary>
    /// Example: base 300, add 50, counter 1, cat owned gives (300 + 50) / 2 = 175 seconds.
    /// </summary>
    private void CalculateBurnoutTime()
    {
        bool isCat = FurnitureManager.Instance.HasItem(EHomeItem.Cat);

        _time = _burnOutTotalDuration + (_counter * _addTimeToBurnout);

        if (isCat == true) _time /= 2;
    }

    public void SetStartSadDuration(float duration) => _startSadDuration = duration;

    public void SetStopSadDuration(float duration) => _stopSadDuration = duration;

    /// <summary>
    /// With no points of interest the wander phase just waits out its delay without moving.
    /// </summary>
    private async void MoveAndThinkRandomlyLoop(CancellationToken token)
    {
        if (ActionControllerInstance.AnyActionSystem.PointsOfInterest.Count == 0) return;

        try
        {
            while (!token.IsCancellationRequested)
            {
                // _lastIndex is updated before moving, so the next pick avoids this point.
                int index = GetRandomPointIndexExcludingLast();
                _lastIndex = index;

                Transform target = ActionControllerInstance.AnyActionSystem.PointsOfInterest[index];

                Debugger.Instance.SetCurrentAction($"Moving to random point {index}");

                // The token stops the move as soon as the wander phase ends or is aborted.
                await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(target.position), token);

                if (token.IsCancellationRequested) break;

                // Пауза после достижения точки
                await UniTask.Delay(Mathf.RoundToInt(UnityEngine.Random.Range(_minWaitBetweenMoves, _maxWaitBetweenMoves) * 1000), false, PlayerLoopTiming.Update, token);

                if (token.IsCancellationRequested) break;
            }
        }
        catch (OperationCanceledException) { }
    }

    /// <summary>
    /// Picks uniformly among all indices except _lastIndex: with count 4 and _lastIndex 2, it picks
    /// from 0, 1 and 3. If _lastIndex is out of range, every index is a candidate.
    /// </summary>
    private int GetRandomPointIndexExcludingLast()
    {
        int count = ActionControllerInstance.AnyActionSystem.PointsOfInterest.Count;

        if (count <= 1)
            return 0; // если одна точка — выбираем её

        // формируем список всех кроме последней
        List<int> filteredIndices = new List<int>(count - 1);
        for (int i = 0; i < count; i++)
        {
            if (i != _lastIndex)
                filteredIndices.Add(i);
        }

        // случайный выбор из отфильтрованных
        return filteredIndices[UnityEngine.Random.Range(0, filteredIndices.Count)];
    }

    /// <summary>
    /// The order matters. Freshness is added first, then the burnout flag is cleared and
    /// OnBurnOutEnd raised, then the timers restart. AwakeAfterBurnOut comes last, so StartDayFresh
    /// takes the restored value.
    /// </summary>
    private void FinishBurnOut()
    {
        FreshSystem.Instance.AddFreshAfterBurnOutEnd(_addFreshAfterBurnout);
        FreshSystem.Instance.EndBurnOut();
        ActionControllerInstance.SleepActionSystem.StartNextSleepTimer();
        ActionSequenceController.Instance.AbortFromBurnOut();
        FreshSystem.Instance.AwakeAfterBurnOut();
    }

    /// <summary>
    /// Restores the burnout count, so later burnouts keep their longer countdown.
    /// </summary>
    public void Load()
    {
        _counter = SaveSystem.Data.burnoutCounter;
    }

    public void Save()
    {
        SaveSystem.Data.burnoutCounter = _counter;
    }
}
