/*
 * Drives a character's free-time behaviour in one of two modes, chosen when Execute runs. If the
 * current sequence's time is at or below the think limit, the character wanders between points of
 * interest. Otherwise it draws one activity place from a shuffled deck, walks there and runs that
 * activity's start and idle phases. Activities and the suitcase can chain into the same wander
 * loop once their time runs long. Interrupt, PlayAnimationEnd and PlayEndAnimationIfInterrupted
 * end whichever phase is active through the shared flags _isActivePhase, IsThinking and
 * _currentAction. Load and Save persist whether the smoke and suitcase places have been removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnyActionSystem : ActionSystem, IActionExecutable, ILoad, ISave
{
    [Header("Random movement")]
    [SerializeField] private List<Transform> _pointsOfInterest = new List<Transform>();
    [SerializeField] private float _minWaitBetweenMoves = 2f;
    [SerializeField] private float _maxWaitBetweenMoves = 5f;
    [SerializeField] private float _thinkDebugTime = 5f;
    
    [SerializeField] private List<AnyActionPlace> _places = new List<AnyActionPlace>();
    /// <summary>
    /// Index of the last visited point of interest; -1 means none yet, so the first pick can be any
    /// point.
    /// </summary>
    private int _lastIndex = -1;
    public List<Transform> PointsOfInterest => _pointsOfInterest;
    public bool IsThinking { get; private set; }
    public bool IsFinishedSuitcase { get; private set; }
    public bool IsSmoking { get; private set; }
    /// <summary>
    /// Phase events raised at the start, idle or end of each activity; handlers are invoked with
    /// null-propagation, so having no subscribers is allowed.
    /// </summary>
    public event Action OnStartThink;
    public event Action OnStopThink;
    public event Action OnChipsStart;
    public event Action OnChipsIdle;
    public event Action OnChipsInterrupt;
    public event Action OnChipsEnd;
    public event Action OnCoffeStart;
    public event Action OnCoffeIdle;
    public event Action OnCoffeEnd;
    public event Action OnPushupsStart;
    public event Action OnPushupsIdle;
    public event Action OnPushupsEnd;
    public event Action OnPlantStart;
    public event Action OnPlantIdle;
    public event Action OnPlantEnd;
    public event Action OnReadStart;
    public event Action OnReadIdle;
    public event Action OnReadEnd;
    public event Action OnSmokeStart;
    public event Action OnSmokeIdle;
    public event Action OnSmokeEnd;
    public event Action OnWarmupIdle;
    public event Action OnWarmupEnd;
    public event Action OnLookAtKevil;
    public event Action OnSuitcaseStart;
    /// <summary>
    /// Draw pile of places: each draw removes its entry, so no place repeats until the pile empties
    /// and Execute rebuilds it from _places.
    /// </summary>
    private List<AnyActionPlace> _actionsDeck = new List<AnyActionPlace>();
    // Durations configuration
    private float _startThinkDuration;
    private float _chipsStartDuration;
    private float _chipsEatDuration;
    private float _chipsChewIdleDuration;
    private float _chipsEndDuration;
    private float _coffeStartDuration;
    private float _coffeDrinkDuration;
    private float _coffeIdleDuration;
    private float _coffeEndDuration;
    private float _pushupsStartDuration;
    private float _pushupsIdleDuration;
    private float _pushupsEndDuration;
    private float _plantStartDuration;
    private float _plantIdleDuration;
    private float _plantEndDuration;
    private float _readStartDuration;
    private float _readNextPageDuration;
    private float _readIdleDuration;
    private float _readEndDuration;
    private float _smokeStartDuration;
    private float _smokeSmokeDuration;
    private float _smokeIdleDuration;
    private float _smokeEndDuration;
    private float _warmupIdleDuration;
    private float _warmupEndDuration;
    private float _openSuitcaseDuration;
    private AnyActionPlace _currentAction;
    // Is also able work when current sequence is think
    private bool _isThinkAfterAction = false;
    /// <summary>
    /// Two separate sources, one for the wander loop started by Execute and one for the loop
    /// started after an activity, so Interrupt can cancel either one.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSourceThink;
    private CancellationTokenSource _cancellationTokenSourceThinkAfterAction;
    /// <summary>
    /// True only after the character has arrived at the place and its phase has begun, which lets
    /// the end-animation methods ignore a character that is still walking.
    /// </summary>
    private bool _isActivePhase;
    private bool IsEndingAnimation;
    private bool _isNoMoreSmoke;
    private bool _isNoMoreSuitcase;

    private async UniTask MoveAndThinkRandomlyLoop(CancellationToken token)
    {
        // With no points of interest the loop returns before IsInProgress is ever set.
        if (_pointsOfInterest.Count == 0)
            return;

        IsInProgress = true;
        try
        {
            while (!IsInterrupted && !token.IsCancellationRequested)
            {
                // choose next by non repeating random
                int next = GetRandomPointIndexExcludingLast();
                _lastIndex = next;

                var target = _pointsOfInterest[next];

                // do the movement
                await CharacterMovement.Instance.MoveToAsync(
                    TilemapPathfinding.Instance.WorldToGrid(target.position));

                // if interrupted by arrival to action or by disable, abort
                if (IsInterrupted || token.IsCancellationRequested)
                    break;

                // start think once at the beginning of the "idle" phase
                if (!IsThinking)
                {
                    OnStartThink?.Invoke();
                    await WaitWithTimerAsyncWithInterrupt(_startThinkDuration, null, null, token);
                    if (token.IsCancellationRequested) break;

                    AnimatorController.Instance.AllowToMove();
                    IsThinking = true;
                }

                // wait before the next movement
                float wait = UnityEngine.Random.Range(_minWaitBetweenMoves, _maxWaitBetweenMoves);
                await WaitWithTimerAsyncWithInterrupt(wait, null, null, token);
                if (token.IsCancellationRequested) break;

                // if debug mode
                if (ActionSequenceController.Instance.CurrentActionSequence?.time <= _thinkDebugTime)
                {
                    await WaitWithTimerAsyncWithInterrupt(_thinkDebugTime, null, null, token);
                }
            }
        }
        catch (System.OperationCanceledException)
        {
            Debug.Log("MoveAndThinkRandomlyLoop canceled by token.");
        }
        finally
        {
            IsInProgress = false;
            Debugger.Instance.SetCurrentAction("Random movement interrupted");
        }
    }

    /// <summary>
    /// All activity methods follow one pattern: walk to the place, stop if interrupted on the way,
    /// mark the active phase, play the start phase as unbreakable, then raise the idle event and
    /// schedule a possible hand-over to thinking.
    /// </summary>
    private async UniTask Chips(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        // The start wait runs with the unbreakable flag set; it is cleared straight after, before
        // the interruption check, so it is never left set.
        IsInUnbreakableAnimationState = true;
        
        OnChipsStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_chipsStartDuration);
        IsInUnbreakableAnimationState = false;

        if (IsInterrupted) return;
        
        OnChipsInterrupt?.Invoke();
        
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask Coffe(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        IsInUnbreakableAnimationState = true;
        
        OnCoffeStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_coffeStartDuration);
        IsInUnbreakableAnimationState = false;
        if (IsInterrupted) return;
        
        OnCoffeIdle?.Invoke();
        
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask Plant(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        IsInUnbreakableAnimationState = true;
        
        OnPlantStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_plantStartDuration);
        IsInUnbreakableAnimationState = false;
        if (IsInterrupted) return;
        
        OnPlantIdle?.Invoke();
        
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask Pushups(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        IsInUnbreakableAnimationState = true;
        
        OnPushupsStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_pushupsStartDuration);
        IsInUnbreakableAnimationState = false;
        if (IsInterrupted) return;
        
        OnPushupsIdle?.Invoke();
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask Read(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        IsInUnbreakableAnimationState = true;
        
        OnReadStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_readStartDuration);
        IsInUnbreakableAnimationState = false;
        if (IsInterrupted) return;
        
        OnReadIdle?.Invoke();
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask Smoke(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        
        _isActivePhase = true;
        IsInUnbreakableAnimationState = true;
        // IsSmoking is cleared again by Interrupt and by the hand-over to thinking.
        IsSmoking = true;
        OnSmokeStart?.Invoke();
        await WaitWithTimerAsyncWithInterrupt(_smokeStartDuration);
        IsInUnbreakableAnimationState = false;
        if (IsInterrupted) return;
        
        OnSmokeIdle?.Invoke();
        InsertThinkActionIfTimeIsTooMuch();
    }

    /// <summary>
    /// Warmup and LookAtKevil have no start phase: after arrival they go straight to their idle
    /// event without the unbreakable flag.
    /// </summary>
    private async UniTask Warmup(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        
        OnWarmupIdle?.Invoke();
        
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask LookAtKevil(Vector3 position)
    {
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        OnLookAtKevil?.Invoke();
        
        InsertThinkActionIfTimeIsTooMuch();
    }

    private async UniTask GoToSuitcase(Vector3 position)
    {
        // Cleared before the walk so the flag reports completion only for this visit.
        IsFinishedSuitcase = false;
        IsInProgress = true;
        await CharacterMovement.Instance.MoveToAsync(
            TilemapPathfinding.Instance.WorldToGrid(position));
        if (IsInterrupted) return;
        _isActivePhase = true;
        OnSuitcaseStart?.Invoke();
        // The opening wait uses a plain UniTask delay rather than the interruptible timer used by
        // the other activities.
        await UniTask.WaitForSeconds(_openSuitcaseDuration);
        IsFinishedSuitcase = true;

        // After opening, the character starts wandering and thinking whenever the current sequence
        // still has time left.
        if (IsAddThinkAfterSuitcase())
        {
            if (IsInterrupted) return;
            
            _currentAction = null;
            _isThinkAfterAction = true;
            // Sets EndAnimationTime to the think duration so a later end animation waits as long
            // as thinking takes to start.
            UpdateEndAnimationTime(_startThinkDuration, EAnyType.think);

            _cancellationTokenSourceThinkAfterAction = new CancellationTokenSource();
            MoveAndThinkRandomlyLoop(_cancellationTokenSourceThinkAfterAction.Token);
        }
    }

    private int GetRandomPointIndexExcludingLast()
    {
        int count = _pointsOfInterest.Count;
        // With zero or one point the index is always 0, so the loop keeps revisiting the single
        // point.
        if (count <= 1) return 0;

        // Example: count 4 and _lastIndex 2 give the candidates {0, 1, 3}, and the integer
        // Random.Range(0, 3) picks one of them uniformly.
        var list = new List<int>(count - 1);
        for (int i = 0; i < count; i++)
            if (i != _lastIndex) list.Add(i);

        return list[Random.Range(0, list.Count)];
    }

    private void UpdateDeck()
    {
        _actionsDeck.Clear();
        
        // Only places whose GameObject is active in the hierarchy join the deck, so a disabled
        // place is skipped until the next rebuild.
        _actionsDeck = _places.Where(place => place.gameObject.activeInHierarchy).ToList();
    }
    
    private AnyActionPlace GetAction()
    {
        // Integer Random.Range excludes its upper bound, so the index is always inside the deck.
        var nextIndex = Random.Range(0, _actionsDeck.Count);
        var action = _actionsDeck[nextIndex];
        
        // A destroyed Unity object compares equal to null, so a stale entry triggers a full
        // rebuild and a second draw from the fresh deck.
        if (action == null)
        {
            Debug.LogError("Any action == null, значит надо обновить список!");
            UpdateDeck();
            nextIndex = Random.Range(0, _actionsDeck.Count);
            action = _actionsDeck[nextIndex];
        }
        _actionsDeck.RemoveAt(nextIndex);

        return action;
    }

    /// <summary>
    /// True once the current sequence has lasted at least MaxTimeAnyAction; only then does an
    /// activity hand over to thinking.
    /// </summary>
    private bool IsAddThinkAfterAction()
    {
        var actionSequenceTime = ActionSequenceController.Instance.CurrentActionSequence.time;

        var maxTimeAnyAction = GameItemsDatabase.Instance.GetActionFreshConfig().MaxTimeAnyAction;

        return actionSequenceTime >= maxTimeAnyAction;
    }

    /// <summary>
    /// Any positive remaining sequence time makes the suitcase visit continue into the wander loop.
    /// </summary>
    private bool IsAddThinkAfterSuitcase()
    {
        var actionSequenceTime = ActionSequenceController.Instance.CurrentActionSequence.time;

        return actionSequenceTime > 0;
    }
    
    // Too complex variant
    private float GetTimeForActionIfIsOverLimit()
    {
        var actionSequenceTime = ActionSequenceController.Instance.CurrentActionSequence.time;
        // Время до которого не начинает действовать сложная функция для подсчета времени
        var maxTimeAnyAction = GameItemsDatabase.Instance.GetActionFreshConfig().MaxTimeAnyAction;
        // Время в которое игрок думает перед сном
        var timeLimitForThink = GameItemsDatabase.Instance.GetActionFreshConfig().TimeLimitForThink;
        
        // Функция, которая показывает, за сколько еще игрок должен подумать про сон
        var result = actionSequenceTime - (Mathf.Log(actionSequenceTime - maxTimeAnyAction + 1) + timeLimitForThink);
        
        // Дополнительное время для того, чтобы игрок думал про сон немного дольше в случае действия «горшок с цветком» и «беседа с кевилом», чтобы нарисовать игроку диалог
        if (_currentAction?.Type == EAnyType.plant || _currentAction?.Type == EAnyType.kevil)
        {
            // Continuing the example, a plant or kevil place subtracts 100 / 3 ≈ 33.33, leaving
            // about 42.56 seconds, so the think phase that follows is longer.
            result -= actionSequenceTime / 3;
        }
        
        return result;
    }
    
    /// <summary>
    /// Returns at once when the sequence is too short; otherwise lets the activity run for the
    /// computed time, ends it, waits the end animation and starts wandering.
    /// </summary>
    private async void InsertThinkActionIfTimeIsTooMuch()
    {
        if (IsAddThinkAfterAction() == false) return;

        float actionNeedTime = GetTimeForActionIfIsOverLimit();

        await WaitWithTimerAsyncWithInterrupt(actionNeedTime);
        if (IsInterrupted) return;

        IsSmoking = false;
        // The end animation is started without being awaited; the following wait on
        // EndAnimationTime covers its length instead.
        PlayAnimationEnd();
        // Cleared before the wait so the next end-animation call finds no activity type to end.
        _currentAction = null;

        await WaitWithTimerAsyncWithInterrupt(EndAnimationTime);
        _isThinkAfterAction = true;
        
        UpdateEndAnimationTime(_startThinkDuration, EAnyType.think);

        // A fresh token source is created for each hand-over so Interrupt can cancel this
        // particular loop.
        _cancellationTokenSourceThinkAfterAction = new CancellationTokenSource();
        MoveAndThinkRandomlyLoop(_cancellationTokenSourceThinkAfterAction.Token);
    }
    
    /// <summary>
    /// Resets the per-run flags before branching, so a previous run's interruption or active phase
    /// does not carry over.
    /// </summary>
    public async void Execute()
    {
        HideObjectsForAnimations.Instance.ShowTable(true);
        IsInUnbreakableAnimationState = false;
        _isActivePhase = false;
        IsInterrupted = false;
        IsEndingAnimation = false;

        var sequenceTime = ActionSequenceController.Instance.CurrentActionSequence.time;
        var timeLimitForThink = GameItemsDatabase.Instance.GetActionFreshConfig().TimeLimitForThink;
        
        // Example: with TimeLimitForThink 20, a sequence of 15 seconds only wanders and thinks,
        // while a sequence of 60 seconds draws an activity.
        if (sequenceTime <= timeLimitForThink)
        {
            _cancellationTokenSourceThink = new CancellationTokenSource();
            MoveAndThinkRandomlyLoop(_cancellationTokenSourceThink.Token);
        }
        else
        {
            // The deck is rebuilt only when empty; a deck reduced by RemoveAllAtionsButSuitcase
            // stays that way until it runs out.
            if (_actionsDeck.Count == 0)
            {
                UpdateDeck();
            }
            _currentAction = GetAction();
      
            StartAction(_currentAction);
        }
    }

    /// <summary>
    /// EndAnimationTime is set before the activity starts so an interruption during the walk
    /// already has the right end length; suitcase and kevil leave the previous value in place.
    /// </summary>
    private async void StartAction(AnyActionPlace anyActionPlace)
    {
        switch (anyActionPlace.Type)
        {
            case EAnyType.chips:
                UpdateEndAnimationTime(_chipsEndDuration, anyActionPlace.Type);
                await Chips(anyActionPlace.transform.position);
                break;
            case EAnyType.coffe:
                UpdateEndAnimationTime(_coffeEndDuration, anyActionPlace.Type);
                await Coffe(anyActionPlace.transform.position);
                break;
            case EAnyType.plant:
                UpdateEndAnimationTime(_plantEndDuration, anyActionPlace.Type);
                await Plant(anyActionPlace.transform.position);
                break;
            case EAnyType.pushups:
                UpdateEndAnimationTime(_pushupsEndDuration, anyActionPlace.Type);
                await Pushups(anyActionPlace.transform.position);
                break;
            case EAnyType.read:
                UpdateEndAnimationTime(_readEndDuration, anyActionPlace.Type);
                await Read(anyActionPlace.transform.position);
                break;
            case EAnyType.smoke:
                UpdateEndAnimationTime(_smokeEndDuration, anyActionPlace.Type);
                await Smoke(anyActionPlace.transform.position);
                break;
            case EAnyType.warmup:
                UpdateEndAnimationTime(_warmupEndDuration, anyActionPlace.Type);
                await Warmup(anyActionPlace.transform.position);
                break;
            case EAnyType.suitcase:
                await GoToSuitcase(anyActionPlace.transform.position);
                break;
            case EAnyType.kevil:
                await LookAtKevil(anyActionPlace.transform.position);
                break;
            default:
                UpdateEndAnimationTime(_thinkDebugTime, anyActionPlace.Type);
                Debug.LogError("default:");
                break;
        }
    }

    /// <summary>
    /// The type argument is not read; only the time is stored.
    /// </summary>
    private void UpdateEndAnimationTime(float time, EAnyType type)
    {
        EndAnimationTime = time;
    }

    public override void Interrupt()
    {
        // If is any action now 
        // And if is also time to start another think after action
        if ((ActionSequenceController.Instance.CurrentActionSequence?.actionType == EPlayerAction.any || _isThinkAfterAction) 
            && ActionSequenceController.Instance.NextActionSequence is { actionType: EPlayerAction.any } 
            && ActionSequenceController.Instance.NextActionSequence?.time <= GameItemsDatabase.Instance.GetActionFreshConfig().TimeLimitForThink)
        {
            IsThinking = true;
        }
        else
        {
            IsThinking = false;
        }

        base.Interrupt();
        _currentAction = null;
        _isThinkAfterAction = false;
        
        // Cancelling both token sources stops whichever wander loop is running; the null checks
        // cover loops that were never started.
        _cancellationTokenSourceThink?.Cancel();
        _cancellationTokenSourceThinkAfterAction?.Cancel();
        IsSmoking = false;
    }

    /// <summary>
    /// Example: day 1200 and BaseSleepPart 4 reserve 300 for sleep; work 400, TV 200 and remove 100
    /// leave 1200 - 400 - 200 - 300 - 100 = 200. The clamp turns a negative remainder into 0 and
    /// caps the result at the day length.
    /// </summary>
    public void UpdateAnyTime(float workTime, float watchTvTime, float removeTime)
    {
        float day = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
        float basePart = GameItemsDatabase.Instance.GetActionFreshConfig().BaseSleepPart;
        
        float result = day / basePart;
        
        Duration = Mathf.Clamp(day - workTime - watchTvTime - result - removeTime, 0f, day);
    }
    
    public override async UniTask PlayAnimationEnd()
    {
        IsEndingAnimation = true;

        var currentSequence = ActionSequenceController.Instance.CurrentActionSequence;
        var nextSequence = ActionSequenceController.Instance.NextActionSequence;

        // When this and the next sequence are both free time and the next is think-only, no end
        // event is raised, but the wait on EndAnimationTime still runs so the think flow carries
        // on.
        if (currentSequence?.actionType == EPlayerAction.any
            && nextSequence is { actionType: EPlayerAction.any }
            && nextSequence?.time <= GameItemsDatabase.Instance.GetActionFreshConfig().TimeLimitForThink)
        {
        }
        else if (IsThinking)
        {
            // Thinking ends through its own event and returns without waiting, leaving
            // IsEndingAnimation set.
            OnStopThink?.Invoke();
            return;
        }
        else if (_isActivePhase)
        {
            // The end event is chosen from the drawn place's type; suitcase and kevil have no end
            // event but still wait EndAnimationTime.
            switch (_currentAction?.Type)
            {
                case EAnyType.chips:
                    OnChipsEnd?.Invoke();
                    break;
                case EAnyType.coffe:
                    OnCoffeEnd?.Invoke();
                    break;
                case EAnyType.plant:
                    OnPlantEnd?.Invoke();
                    break;
                case EAnyType.pushups:
                    OnPushupsEnd?.Invoke();
                    break;
                case EAnyType.read:
                    OnReadEnd?.Invoke();
                    break;
                case EAnyType.smoke:
                    OnSmokeEnd?.Invoke();
                    break;
                case EAnyType.warmup:
                    OnWarmupEnd?.Invoke();
                    break;
                case EAnyType.suitcase:
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Nothing has started yet, either still walking or idle, so there is no end to play
            // and no wait.
            return;
        }

        await WaitForSecondsAsync(EndAnimationTime);
        
        IsEndingAnimation = false;
    }

    public override async UniTask PlayEndAnimationIfInterrupted()
    {
        // Skips when an ending is already playing, when no run is in progress, or when the
        // character has not reached its place yet.
        if (IsEndingAnimation) return;
        if (IsInProgress == false) return;
        if (_isActivePhase == false) return;
        
        if (IsThinking)
        {
            OnStopThink?.Invoke();
            return;
        }
        else 
        {
            switch (_currentAction?.Type)
            {
                case EAnyType.chips:
                    OnChipsEnd?.Invoke();
                    break;
                case EAnyType.coffe:
                    OnCoffeEnd?.Invoke();
                    break;
                case EAnyType.plant:
                    OnPlantEnd?.Invoke();
                    break;
                case EAnyType.pushups:
                    OnPushupsEnd?.Invoke();
                    break;
                case EAnyType.read:
                    OnReadEnd?.Invoke();
                    break;
                case EAnyType.smoke:
                    OnSmokeEnd?.Invoke();
                    break;
                case EAnyType.warmup:
                    OnWarmupEnd?.Invoke();
                    break;
                case EAnyType.suitcase:
                    break;
                default:
                    break;
            }
        }

        // Unlike PlayAnimationEnd, this does not touch IsEndingAnimation.
        await WaitForSecondsAsync(EndAnimationTime);
    }
    
    /// <summary>
    /// Also seeds EndAnimationTime, so the think start length is the end length until an activity
    /// overrides it.
    /// </summary>
    public void SetStartThinkDuration(float length)
    {
        _startThinkDuration = length;
        EndAnimationTime = length;
    }
    
    public void SetChipsStartDuration(float length) => 
        _chipsStartDuration = length;
    
    public void SetChipsEatDuration(float length) => 
        _chipsEatDuration = length;
    
    public void SetChipsChewIdleDuration(float length) =>
        _chipsChewIdleDuration = length;
    
    public void SetChipsEndDuration(float length) => 
        _chipsEndDuration = length;
    
    public void SetCoffeStartDuration(float length) => 
        _coffeStartDuration = length;
    
    public void SetCoffeDrinkDuration(float length) => 
        _coffeDrinkDuration = length;
    
    public void SetCoffeIdleDuration(float length) => 
        _coffeIdleDuration = length;
    
    public void SetCoffeEndDuration(float length) => 
        _coffeEndDuration = length;
    
    public void SetPushupsStartDuration(float length) => 
        _pushupsStartDuration = length;
    
    public void SetPushupsIdleDuration(float length) => 
        _pushupsIdleDuration = length;

    public void SetPushupsEndDuration(float length) => 
        _pushupsEndDuration = length;

    public void SetPlantStartDuration(float length) => 
        _plantStartDuration = length;

    public void SetPlantIdleDuration(float length) => 
        _plantIdleDuration = length;
 
    public void SetPlantEndDuration(float length) => 
        _plantEndDuration = length;
 
    public void SetReadStartDuration(float length) => 
        _readStartDuration = length;

    public void SetReadNextPageDuration(float length) => 
        _readNextPageDuration = length;

    public void SetReadIdleDuration(float length) => 
        _readIdleDuration = length;

    public void SetReadEndDuration(float length) => 
        _readEndDuration = length;

    public void SetSmokeStartDuration(float length) => 
        _smokeStartDuration = length;
    
    public void SetSmokeSmokeDuration(float length) => 
        _smokeSmokeDuration = length;
   
    public void SetSmokeIdleDuration(float length) => 
        _smokeIdleDuration = length;
  
    public void SetSmokeEndDuration(float length) => 
        _smokeEndDuration = length;
 
    public void SetWarmupIdleDuration(float length) => 
        _warmupIdleDuration = length;

    public void SetWarmupEndDuration(float length) => 
        _warmupEndDuration = length;

    public void SetSuitcaseDuration(float length) => 
        _openSuitcaseDuration = length;
    
    /// <summary>
    /// Replaces the deck with every suitcase place, whether active or not, so the next draw is the
    /// suitcase.
    /// </summary>
    public void RemoveAllAtionsButSuitcase()
    {
        _actionsDeck.Clear();
        _actionsDeck = _places.Where(place => place.Type == EAnyType.suitcase).ToList();
    }

    /// <summary>
    /// Both loops run backwards so RemoveAt does not shift indices that are still to be checked.
    /// </summary>
    public void RemoveSuitcase()
    {
        for (int i = _actionsDeck.Count - 1; i >= 0; i--)
        {
            if (_actionsDeck[i].Type == EAnyType.suitcase)
            {
                _actionsDeck.RemoveAt(i);
            }
        }
        
        // Removing from _places as well keeps UpdateDeck from adding the suitcase back on later
        // rebuilds.
        for (int i = _places.Count - 1; i >= 0; i--)
        {
            if (_places[i].Type == EAnyType.suitcase)
            {
                _places.RemoveAt(i);
            }
        }

        // The flag is written by Save, so the removal is repeated by Load on the next session.
        _isNoMoreSuitcase = true;
    }

    public void Load()
    {
        // The suitcase flag is read only when the DataV2 block exists; otherwise it keeps its
        // current value.
        if (SaveSystem.DataV2 != null)
        {
            _isNoMoreSuitcase = SaveSystem.DataV2.isNoMoreSuitcase;
            if (_isNoMoreSuitcase)
            {
                RemoveSuitcase();
            }
        }

        _isNoMoreSmoke = SaveSystem.Data.isNoMoreSmoke;
        if (_isNoMoreSmoke)
        {
            RemoveSmoke();
        }
    }

    public void RemoveSmoke()
    {
        for (int i = _actionsDeck.Count - 1; i >= 0; i--)
        {
            if (_actionsDeck[i].Type == EAnyType.smoke)
            {
                _actionsDeck.RemoveAt(i);
            }
        }
        
        for (int i = _places.Count - 1; i >= 0; i--)
        {
            if (_places[i].Type == EAnyType.smoke)
            {
                _places.RemoveAt(i);
            }
        }

        _isNoMoreSmoke = true;
    }

    /// <summary>
    /// Writes both removal flags back so Load can repeat the removals.
    /// </summary>
    public void Save()
    {
        SaveSystem.Data.isNoMoreSmoke = _isNoMoreSmoke;
        SaveSystem.DataV2.isNoMoreSuitcase = _isNoMoreSuitcase;
    }
}
