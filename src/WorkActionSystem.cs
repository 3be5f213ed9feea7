/*
 * Runs the character's repeating work cycle as a chain of async steps: fetch a miniature at the
 * box, paint by the window, paint at the table, then photograph it and start again. The current
 * step is kept in _phase; StartWork reads it to resume mid-cycle after Load, and
 * UpdateEndAnimationTime and PlayAnimationEnd use it to choose how an interrupted step winds down.
 * Each step toggles the inherited CanInterrupt, IsInProgress and IsInterrupted flags, and
 * StartWork stops the chain once IsInterrupted is set. UpdateWorkTime derives the day's work
 * Duration from fresh.
 */
using System;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using DG.Tweening;
using UnityEngine;

public class WorkActionSystem : ActionSystem, IActionExecutable, ISave, ILoad
{
    [SerializeField] private ActionPlace _boxPlace;
    [SerializeField] private ActionPlacesParent _tablePlace;
    [SerializeField] private ActionPlace _photoPutDownMiniPlace;
    [SerializeField] private ActionPlacesParent _photoTakePhotoPlace;
    [SerializeField] private ActionPlace _windowPlace;

    /// <summary>
    /// Step delays in seconds; each stays 0 until its setter is called, except
    /// _photoTakePhotoDelay, which starts at 1.
    /// </summary>
    private float _tableSitDownDelay;
    private float _tableSitTakeBrushDelay;
    private float _tablePlaceMiniOnTableDelay;
    private float _tableStandUpDelay;
    private float _tableStandUpBurnOutDelay;
    private float _tableStandUpWithMiniDelay;
    private float _tableFinishPaintingMiniDelay;

    private float _windowBeginDelay;
    private float _windowEndDelay;
    private float _boxActionDuration;
    private float _photoPlaceMiniDelay;
    private float _photoTakePhotoDelay = 1f;
    private float _photoEndDelay;

    /// <summary>
    /// Length of the timed window painting step; SetWindowWorkDuration sets it to twice
    /// _windowWorkIdle after each box pickup.
    /// </summary>
    private TimerClass _windowActionDuration = new();
    private float _windowWorkIdle;

    /// <summary>
    /// True once the miniature has been placed on the table in the current cycle; it is saved, so a
    /// resumed table step skips placing it again, and cleared when the table step finishes.
    /// </summary>
    private bool _isPainting = false;
    private EWorkPhase _phase;
    /// <summary>
    /// A deferred interrupt request; the table and photo steps act on it at the first point where
    /// they are willing to stop, then clear it.
    /// </summary>
    private bool _interruptIfPossible;
    
    public bool IsWorkStarted { get; private set; }
    public bool IsMovingToWindow { get; private set; }
    public bool IsMovingToPhoto { get; private set; }
    public bool IsPaintingRightNow { get; private set; }
    /// <summary>
    /// When false, the next table step skips the sit-down animation once; DisableStartAnimation
    /// clears it and the table step sets it back.
    /// </summary>
    private bool _shouldWePlayStartAnimation = true;
    private MiniaturePaintSystem MiniaturePaintSystem => MiniaturePaintSystem.Instance;

    public EWorkPhase Phase => _phase;
    
    public event Action OnStartWorkAtTable;
    public event Action OnWindowStartAnimation;
    public event Action OnWindowEndAnimation;
    public event Action OnStartWorkAtWindow;
    public event Action OnFinishWorkAtWindow;
    public event Action OnStartWorkAtBox;
    public event Action OnReadyWorkAtBox;
    
    public event Action OnTableSitDown;
    public event Action OnTableTakeBrush;
    public event Action OnTableStandUp;
    public event Action OnTableStandUpBurnOut;
    public event Action OnTableStandUpWithMini;
    public event Action OnTablePlaceMiniOnTable;
    public event Action OnTableFinishPaintingMini;
    
    public event Action OnPhotoPlaceMini;
    public event Action OnPhotoTakePhoto;
    public event Action OnFinishWorkAtPhoto;
    
    public event Action OnExecuteWork; 
    
    
    /// <summary>
    /// Interruptible only while walking to the box; once there it commits, waits
    /// _boxActionDuration, picks up a new miniature, sizes the window step and ends in boxFinished.
    /// </summary>
    private async UniTask ActivateBoxSequence()
    {
        OnReadyWorkAtBox?.Invoke();
        CanInterrupt = true;

        _phase = EWorkPhase.boxStart;
        UpdateEndAnimationTime();
        
        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_boxPlace.ActionPosition));

        // Stopping here leaves _phase at boxStart, so the next StartWork begins again at the box.
        if (IsInterrupted) return;
        IsInProgress = true;
        CanInterrupt = false;

        OnStartWorkAtBox?.Invoke();
        await WaitForSecondsAsync(_boxActionDuration);
        MiniaturePaintSystem.PickUpNewMiniature();
        SetWindowWorkDuration();
        _phase = EWorkPhase.boxFinished;
        UpdateEndAnimationTime();
    }
    

    /// <summary>
    /// Not interruptible at any point: walks to the window, plays the start animation, paints for
    /// _windowActionDuration, plays the end animation and marks windowFinished.
    /// </summary>
    private async UniTask ActivateWindowSequence()
    {
        CanInterrupt = false;
        IsMovingToWindow = true;
        IsInProgress = true;
        _phase = EWorkPhase.windowStart;
        UpdateEndAnimationTime();

        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_windowPlace.ActionPosition));

        OnWindowStartAnimation?.Invoke();
        await WaitForSecondsAsync(_windowBeginDelay);

        OnStartWorkAtWindow?.Invoke();
        // PaintAtWindow is the per-step callback; it forwards a time value to
        // MiniaturePaintSystem.Paint.
        await WaitWithTimerAsyncForWorkWithInterrupt(_windowActionDuration, PaintAtWindow);

        OnFinishWorkAtWindow?.Invoke();
        OnWindowEndAnimation?.Invoke();

        await WaitForSecondsAsync(_windowEndDelay);
        
        _phase = EWorkPhase.windowFinished;
        UpdateEndAnimationTime();
    }
    
    /// <summary>
    /// Walks to the active table place and places the miniature if not yet done. It then honours a
    /// pending or existing interrupt, or sits down, takes the brush and paints until the work wait
    /// ends. Finishing plays the finish and stand-up-with-miniature animations and marks
    /// tableFinished.
    /// </summary>
    private async UniTask ActivateTableSequence()
    {
        CanInterrupt = false;
        IsInProgress = true;
        // Set here and cleared only by ResetAfterFinal.
        IsWorkStarted = true;
        _phase = EWorkPhase.tableStart;
        UpdateEndAnimationTime();
        
        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_tablePlace.GetActiveActionPlace().ActionPosition));
        
        IsMovingToWindow = false;

        if (_isPainting == false)
        {
            _isPainting = true;
        
            // The table object is hidden while the placing animation plays, then shown again along
            // with both miniature objects.
            HideObjectsForAnimations.Instance.ShowTable(false);
            OnTablePlaceMiniOnTable?.Invoke();
            
            await WaitForSecondsAsync(_tablePlaceMiniOnTableDelay);
            
            HideObjectsForAnimations.Instance.ShowTable(true);
            HideObjectsForAnimations.Instance.ShowUnfinishedMini(true);
            HideObjectsForAnimations.Instance.ShowFinishedMini(true);
        }

        // Arrival and placement are the point where an interrupt is accepted; a deferred request
        // becomes a real interrupt here and zeroes the work sequence time.
        CanInterrupt = true;
        if (_interruptIfPossible)
        {
            _interruptIfPossible = false;
            IsInterrupted = true;
            IsInProgress = false;
            ActionSequenceController.Instance.SetCurrentSequenceTime(EPlayerAction.work, 0);
            HideObjectsForAnimations.Instance.ShowTable(true);
            return;
        }
        
        // Leaves _phase at tableStart so StartWork resumes at the table; _isPainting stays true,
        // so the miniature is not placed again.
        if (IsInterrupted)
        {
            HideObjectsForAnimations.Instance.ShowTable(true);
            return;
        }
        
        CanInterrupt = false;

        if (_shouldWePlayStartAnimation)
        {
            OnTableSitDown?.Invoke();
            await WaitForSecondsAsync(_tableSitDownDelay);
        }

        _shouldWePlayStartAnimation = true;

        if (IsInterrupted)
        {
            HideObjectsForAnimations.Instance.ShowTable(true);
            return;
        }

        OnTableTakeBrush?.Invoke();
        await WaitForSecondsAsync(_tableSitTakeBrushDelay);

        // Painting is the interruptible part of the table step; PaintAtTable clears CanInterrupt
        // again near completion.
        IsInProgress = true;
        CanInterrupt = true;
        IsPaintingRightNow = true;

        OnStartWorkAtTable?.Invoke();
        await WaitWithTimerAsyncForWorkOnTableWithInterrupt("Playing work-table idle animation", PaintAtTable);
        IsPaintingRightNow = false;

        // An interrupt during painting leaves _phase at tableStart, so PlayAnimationEnd plays the
        // stand-up animation and the next run resumes at the table.
        if (IsInterrupted)
        {
            return;
        }
        
        // From here until tableFinished the step cannot be interrupted.
        CanInterrupt = false;

        OnTableFinishPaintingMini?.Invoke();
        await WaitForSecondsAsync(_tableFinishPaintingMiniDelay);
        
        OnTableStandUpWithMini?.Invoke();
        await WaitForSecondsAsync(_tableStandUpWithMiniDelay);
        
        
        HideObjectsForAnimations.Instance.ShowTable(true);

        _phase = EWorkPhase.tableFinished;
        _isPainting = false;
        UpdateEndAnimationTime();
    }
    /// <summary>
    /// Walks to the put-down place, plays the placing animation, walks to the active photo place
    /// and takes the photo. Only the final end delay runs with CanInterrupt set. After it, the
    /// phase returns to none and the cycle restarts unless an interrupt is set or pending.
    /// </summary>
    private async UniTask ActivatePhotoSequence()
    {
        IsMovingToPhoto = true;
        IsInProgress = true;
        _phase = EWorkPhase.photoStart;
        UpdateEndAnimationTime();

        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance
            .WorldToGrid(_photoPutDownMiniPlace.ActionPosition));
        Debugger.Instance.SetCurrentAction("Arrived at photo. Begin photo phase.");

        OnPhotoPlaceMini?.Invoke();
        IsMovingToPhoto = false;

        await WaitForSecondsAsync(_photoPlaceMiniDelay);
        
        await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance
            .WorldToGrid(_photoTakePhotoPlace.GetActiveActionPlace().ActionPosition));

        _phase = EWorkPhase.photoInProgress;
        OnPhotoTakePhoto?.Invoke();

        await WaitForSecondsAsync(_photoTakePhotoDelay);
        HideObjectsForAnimations.Instance.ShowPhotoCamera(true);

        _phase = EWorkPhase.photoFinished;
        CanInterrupt = true;
        await WaitForSecondsAsync(_photoEndDelay);
        
        // Phase none sends the next StartWork back to the box.
        _phase = EWorkPhase.none;
        UpdateEndAnimationTime();

        OnFinishWorkAtPhoto?.Invoke();

        if (IsInterrupted == true)
            return;
        if (_interruptIfPossible)
        {
            _interruptIfPossible = false;
            IsInterrupted = true;
            IsInProgress = false;
            ActionSequenceController.Instance.SetCurrentSequenceTime(EPlayerAction.work, 0);
            return;
        }
        
        // StartWork is async void, so this launches a new, independent chain for the next cycle
        // rather than being awaited.
        StartWork();
    }

    /// <summary>
    /// Scales the base time by (fresh / max fresh)^0.7: base 300, max 100 and fresh 50 give 300 ×
    /// 0.5^0.7 ≈ 185 s, and fresh 0 gives 0.
    /// </summary>
    private float GetWorkTimeBelowMaxFresh(float startDayFresh)
    {
        float freshExponent = 0.7f;
        float currentMaxFresh = GameItemsDatabase.Instance.GetActionFreshConfig().MaxFresh;
        float baseWorkTime = GetBaseWorkTimeForDay();
        return Mathf.Clamp((Mathf.Pow(startDayFresh, freshExponent)) / ((Mathf.Pow(currentMaxFresh, freshExponent))/baseWorkTime), 0, float.MaxValue);
    }
    
    /// <summary>
    /// Removes 7.5 s per fresh point above the maximum, clamped at 0: base 300, max 100 and fresh
    /// 110 give 300 − 75 = 225 s.
    /// </summary>
    private float GetWorkTimeAboveMaxFresh(float startDayFresh)
    {
        float actionFreshReduction = 7.5f;
        float currentMaxFresh = GameItemsDatabase.Instance.GetActionFreshConfig().MaxFresh;

        return Mathf.Clamp(GetBaseWorkTimeForDay() - (startDayFresh - currentMaxFresh) * actionFreshReduction, 0, float.MaxValue);
    }
    
    private void SetWindowWorkDuration()
    {
        _windowActionDuration.time = _windowWorkIdle * 2;
    }

    /// <summary>
    /// Resumes the cycle from _phase. None or boxStart run box, window, table and photo;
    /// windowFinished or tableStart run table then photo; boxFinished, tableFinished or
    /// photoFinished start a full cycle from the box. IsInterrupted is checked between steps.
    /// </summary>
    private async void StartWork()
    { 
        if (_phase == EWorkPhase.none || _phase == EWorkPhase.boxStart)
        {
            await ActivateBoxSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivateWindowSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivateTableSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivatePhotoSequence();
            return;
        }

        if (_phase == EWorkPhase.windowFinished || _phase == EWorkPhase.tableStart)
        {
            await ActivateTableSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivatePhotoSequence();
            return;
        }

        if (_phase == EWorkPhase.photoFinished || _phase == EWorkPhase.tableFinished || _phase == EWorkPhase.boxFinished)
        {
            await ActivateBoxSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivateWindowSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivateTableSequence();
            if (IsInterrupted == true)
                return;
            
            await ActivatePhotoSequence();
        }
    }

    private void PaintAtWindow(float time)
    {
        MiniaturePaintSystem.Paint(time);
    }
    
    /// <summary>
    /// Once the current miniature is at least 95% ready, the table step can no longer be
    /// interrupted, so painting runs to the end.
    /// </summary>
    private void PaintAtTable(float time)
    {
        if (MiniaturePaintSystem.CurrentMiniatureAtWork != null &&
            MiniaturePaintSystem.CurrentMiniatureAtWork.ReadyPercent >= 95f)
        {
            CanInterrupt = false;
        }
        MiniaturePaintSystem.Paint(time);
    }

    /// <summary>
    /// EndAnimationTime is the stand-up delay while at the table and 1 s for every other phase.
    /// </summary>
    private void UpdateEndAnimationTime()
    {
        switch (_phase)
        {
            case EWorkPhase.windowStart:
                EndAnimationTime = 1f;
                return;

            case EWorkPhase.tableStart:
                EndAnimationTime = _tableStandUpDelay;
                return;
            
            default:
                EndAnimationTime = 1f;
                return;
        }
    }
    
    /// <summary>
    /// Only takes effect during tableStart; the next table step then skips the sit-down animation.
    /// </summary>
    public override void DisableStartAnimation()
    {
        if (_phase == EWorkPhase.tableStart)
            _shouldWePlayStartAnimation = false;
    }

    public float GetAddedTimeToSequenceIfCantInterrupr()
    {
        return 1f;
    }
    
    private async UniTask PlayStandUpAnimation()
    {
        OnTableStandUp?.Invoke();
        
        await WaitForSecondsAsync(_tableStandUpDelay);
        
        HideObjectsForAnimations.Instance.ShowTable(true);
    }
    
    /// <summary>
    /// Runs at most once per Execute, guarded by IsEndAnimationInProgress, which Execute clears.
    /// Window start plays the window end animation, tableStart plays the stand-up animation, and
    /// the other listed phases need no closing animation.
    /// </summary>
    public override async UniTask PlayAnimationEnd()
    {
        if (IsEndAnimationInProgress == false)
        {
            IsEndAnimationInProgress = true;
            
            switch (_phase)
            {
                case EWorkPhase.none:
                case EWorkPhase.boxStart:
                case EWorkPhase.boxFinished:
                case EWorkPhase.tableFinished:
                case EWorkPhase.photoStart:
                case EWorkPhase.photoFinished:
                    return;
                
                case EWorkPhase.windowStart:
                    OnWindowEndAnimation?.Invoke();
                    return;
                
                case EWorkPhase.tableStart:
                    await PlayStandUpAnimation();
                    return;
            }
        }
    }
    
    /// <summary>
    /// IsStarted is set again only by Execute.
    /// </summary>
    public override void Interrupt()
    {
        base.Interrupt();
        IsPaintingRightNow = false;
        IsStarted = false;
    }

    /// <summary>
    /// Records the start fresh, drops any deferred interrupt and clears the interrupt and
    /// end-animation flags before StartWork, because every step checks IsInterrupted; OnExecuteWork
    /// fires once StartWork reaches its first await.
    /// </summary>
    public async void Execute()
    {
        IsStarted = true;
        FreshSystem.Instance.SetStartWorkFresh();
        SetInterruptIfPossible(false);
        
        IsEndAnimationInProgress = false;
        IsInterrupted = false;
        
        StartWork();
        OnExecuteWork?.Invoke();
    }

    /// <summary>
    /// A 1200 s day with BaseWorkPart 4 gives 300 s.
    /// </summary>
    public float GetBaseWorkTimeForDay()
    {
        int baseWorkPart = GameItemsDatabase.Instance.GetActionFreshConfig().BaseWorkPart;
        return GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds/baseWorkPart;
    }

    /// <summary>
    /// Sets Duration from the day's starting fresh compared with MaxFresh using a 0.01 tolerance:
    /// below uses the power curve, above uses the linear reduction, and equal uses the base time. A
    /// result at or below MinWorkTimePerDay becomes 0, for example 40 s against a 60 s minimum.
    /// </summary>
    public void UpdateWorkTime()
    {
        float startDayFresh = FreshSystem.Instance.StartDayFresh;
        float currentMaxFresh = GameItemsDatabase.Instance.GetActionFreshConfig().MaxFresh;
        float minWorkPerDay = GameItemsDatabase.Instance.GetActionFreshConfig().MinWorkTimePerDay;
        if (FloatComparer.IsLessThan(startDayFresh, currentMaxFresh, 0.01f))
        {
            Duration = GetWorkTimeBelowMaxFresh(startDayFresh); 
        }
        else if (FloatComparer.IsGreaterThan(startDayFresh, currentMaxFresh, 0.01f))
        {
            Duration = GetWorkTimeAboveMaxFresh(startDayFresh);
        }
        else if (FloatComparer.IsApproximatelyEquals(startDayFresh, currentMaxFresh, 0.01f))
        {
            Duration = GetBaseWorkTimeForDay();
        }
        
        if (Duration <= minWorkPerDay)
            Duration = 0f;
    }

    public void SetInterruptIfPossible(bool value)
    {
        _interruptIfPossible = value;
    }
    
    public void SetWindowStartDuration(float duration)
    {
        _windowBeginDelay = duration;
    }
    
    /// <summary>
    /// Read when the box step ends, via SetWindowWorkDuration, so a change affects the next window
    /// step.
    /// </summary>
    public void SetWindowIdleDuration(float duration)
    {
        _windowWorkIdle = duration;
    }
    
    public void SetWindowEndDuration(float duration)
    {
        _windowEndDelay = duration;
    }

    public void SetBoxDuration(float duration)
    {
        _boxActionDuration = duration;
    }
    
    public void SetTableSitDownDuration(float duration)
    {
        _tableSitDownDelay = duration;
    }
    
    public void SetTableStandUpDuration(float duration)
    {
        _tableStandUpDelay = duration;
    }
    public void SetTableStandUpBurnOutDuration(float duration)
    {
        _tableStandUpBurnOutDelay = duration;
    }
    
    public void SetTableTakeBrushDuration(float duration)
    {
        _tableSitTakeBrushDelay = duration;
    }
    
    public void SetTablePlaceMiniOnTableDuration(float duration)
    {
        _tablePlaceMiniOnTableDelay = duration;
    }
    
    public void SetTableStandUpWithMiniDuration(float duration)
    {
        _tableStandUpWithMiniDelay = duration;
    }
    
    public void SetTableFinishPaintingMiniDuration(float duration)
    {
        _tableFinishPaintingMiniDelay = duration;
    }
    
    public void SetPhotoPutDownMiniDuration(float duration)
    {
        _photoPlaceMiniDelay = duration;
    }
    
    public void SetPhotoTakePhotoDuration(float duration)
    {
        _photoTakePhotoDelay = duration;
    }

    /// <summary>
    /// Interrupts the run, plays the burn-out stand-up animation, and shows the table again once
    /// its delay has passed.
    /// </summary>
    public async UniTask AbortFromBurnOut()
    {
        Interrupt();
        OnTableStandUpBurnOut?.Invoke();
        await WaitForSecondsAsync(_tableStandUpBurnOutDelay);
        HideObjectsForAnimations.Instance.ShowTable(true);
    }
    
    /// <summary>
    /// Returns to the start of the cycle: phase none and every progress flag cleared, followed by a
    /// normal Interrupt.
    /// </summary>
    public void ResetAfterFinal()
    {
        CanInterrupt = true;
        _phase = EWorkPhase.none;
        _isPainting = false;
        IsWorkStarted = false;
        IsMovingToPhoto = false;
        IsMovingToWindow = false;
        Interrupt();
    }

    /// <summary>
    /// Persists the step, the sit-down flag and the placed-miniature flag, so Load followed by
    /// Execute resumes mid-cycle.
    /// </summary>
    public void Save()
    {
        SaveSystem.Data.paintPhase = _phase;
        SaveSystem.Data.shouldWePlayStartAnimationForPaint = _shouldWePlayStartAnimation;
        SaveSystem.Data.isPainting = _isPainting;
    }

    public void Load()
    {
        _phase = SaveSystem.Data.paintPhase;
        _shouldWePlayStartAnimation = SaveSystem.Data.shouldWePlayStartAnimationForPaint;
        _isPainting = SaveSystem.Data.isPainting;
    }
}
