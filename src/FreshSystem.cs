/*
 * Tracks the character's freshness, clamped between zero and a configured maximum, and raises a
 * burnout when it reaches zero. Each frame a formula picked by the current action gives the total
 * change since that action began, and only the difference from last frame's total is applied.
 * Switching actions restarts the curve. During burnout updates stop until BurnOutSystem calls
 * EndBurnOut and AwakeAfterBurnOut. Freshness and item rest modifiers are saved and loaded.
 */
using System;
using UnityEngine;

public class FreshSystem : MonoBehaviour, ISave, ILoad
{
    public static FreshSystem Instance;

    [SerializeField]
    private ActionController _actionController;
    [SerializeField]
    private ActionSequenceController _actionSequenceController;

    public float FreshValue { get; private set; }
    public float SumRestFromTV => PlayerStatsSystem.Instance.RestFromTV;
    private SO_ActionFreshConfig FreshConfig => GameItemsDatabase.Instance.GetActionFreshConfig();
    private float SumRestFromSleep => PlayerStatsSystem.Instance.RestFromSleep;

    public float StartDayFresh { get; private set; }

    public event Action<float> OnChangeFresh;
    public event Action OnBurnOut;
    public event Action OnBurnOutEnd;

    private EPlayerAction _previousAction;
    private float _currentStateTime = 0f;
    /// <summary>
    /// Total change the current action's formula produced last frame.
    /// </summary>
    private float _previousStateValue = 0f;
    /// <summary>
    /// Freshness captured by SetStartWorkFresh; the work formula divides by it.
    /// </summary>
    private float _startWorkFresh = 0f;
    /// <summary>
    /// Rest multipliers from coffee, fish and cat items; 1 means no effect until an item is added
    /// or loaded.
    /// </summary>
    private float _coffeRestModificator = 1;
    private float _fishRestModificator = 1;
    private float _catRestModificator = 1;

    public bool IsBurnOut { get; private set; }

    private StatsDebugger StatsDebugger => StatsDebugger.Instance;

    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        _actionController.SleepActionSystem.OnWakeUp += AwakeHandler;

        FreshValue = FreshConfig.StartFresh;
        StartDayFresh = FreshValue;
        
        FurnitureManager.Instance.OnAddCurrentItem += AddCurrentItemHandler;
    }

    private void OnDestroy()
    {
        _actionController.SleepActionSystem.OnWakeUp -= AwakeHandler;
        FurnitureManager.Instance.OnAddCurrentItem -= AddCurrentItemHandler;
    }

    private void Update()
    {
        // Neither freshness changes nor cheat keys work during burnout.
        if (IsBurnOut == true) return;

        UpdateFreshValue();

        // With cheats on, J removes 5 freshness and H adds 5.
        if (StatsDebugger.UseCheats == true)
        {
            if (Input.GetKeyDown(KeyCode.J))
            {
                AddFresh(-5);
            }

            if (Input.GetKeyDown(KeyCode.H))
            {
                AddFresh(5);
            }
        }
    }

    private void AddCurrentItemHandler(EHomeItem type, int level)
    {
        if (type == EHomeItem.Coffee)
            _coffeRestModificator = GameItemsDatabase.Instance.GetRest(type, level);

        if (type == EHomeItem.Fish)
            _fishRestModificator = GameItemsDatabase.Instance.GetRest(type, level);

        if (type == EHomeItem.Cat)
            _catRestModificator = GameItemsDatabase.Instance.GetRest(type, level);
    }

    private void AwakeHandler()
    {
        if (IsBurnOut == true) return;

        // The debuff is checked only when the actual sleep exceeded the wanted duration by more
        // than 0.01.
        if (FloatComparer.IsLessThan(_actionController.SleepActionSystem.WantedSleepDuration, _actionController.SleepActionSystem.CurrentSleepDuration, 0.01f))
            ActivateDebuff();

        CheckIfBurnOut();

        // Reset after any penalty; the sleep and other recovery formulas read StartDayFresh.
        StartDayFresh = FreshValue;

        if (IsBurnOut == true) return;

        // Action times are not recalculated when the penalty caused a burnout.
        _actionController.CalculateActionTimeForAllActivities();
    }

    public void AwakeAfterBurnOut()
    {
        StartDayFresh = FreshValue;

        _actionController.CalculateActionTimeForAllActivities();
    }

    private void UpdateFreshValue()
    {
        // While paused, time in the action does not accumulate and freshness is frozen.
        if (_actionSequenceController.IsPaused == true) return;

        EPlayerAction currentAction = _actionController.GetCurrentActiveAction();

        if (currentAction != _previousAction)
        {
            _currentStateTime = 0f; 
            _previousStateValue = 0f;
            _previousAction = currentAction;
        }

        // Formula totals of 2.0 then 2.3 add 0.3. Clamped amounts are lost because the stored
        // total still advances.
        _currentStateTime += Time.deltaTime;

        // Get the total change from the state's progression formula.
        float totalChangeFromState = GetCurrentTotal(currentAction);

        
        // Calculate the change in this single frame by finding the difference
        // between the new total and the previous total.
        float changeThisFrame = totalChangeFromState - _previousStateValue;

        // Update the previous state value for the next frame.
        _previousStateValue = totalChangeFromState;

        // Apply the change directly to the player's energy.
        AddFresh(changeThisFrame);

        // At zero this raises OnBurnOut; Update then returns early, so it fires once per burnout.
        CheckIfBurnOut();

        // Still raised in the burnout frame, carrying 0.
        OnChangeFresh?.Invoke(FreshValue);

        if (currentAction == EPlayerAction.any)
        {
            StatsDebugger.Instance.freshAny += changeThisFrame;
        }

        if (currentAction == EPlayerAction.sleep)
        {
            StatsDebugger.Instance.freshSleep += changeThisFrame;
        }

        if (currentAction == EPlayerAction.work)
        {
            StatsDebugger.Instance.freshWork += changeThisFrame;
        }

        if (currentAction == EPlayerAction.watchTv)
        {
            StatsDebugger.Instance.freshwatchTV += changeThisFrame;
        }
    }

    private void CheckIfBurnOut()
    {
        IsBurnOut = FreshValue <= 0;

        if (IsBurnOut == true)
        {
            FreshValue = 0;

            OnBurnOut?.Invoke();
        }
    }

    private float GetCurrentTotal(EPlayerAction currentAction)
    {
        switch (currentAction)
        {
            case EPlayerAction.sleep:
                // Sleep recovery uses three times the rest-from-sleep stat; unlisted actions
                // change nothing.
                return CalculateSleepFreshRecovery(_currentStateTime, SumRestFromSleep * 3);
            case EPlayerAction.work:
                return CalculateWorkFreshDecrease(_currentStateTime, _startWorkFresh);
            case EPlayerAction.watchTv:
                return CalculateTVFreshRecovery(_currentStateTime, SumRestFromTV);
            case EPlayerAction.any:
                return CalculateOtherActionsFreshRecovery(_currentStateTime);
            default:
                return 0;
        }
    }

    private float CalculateTVFreshRecovery(float time, float sumRestStats)
    {
        // Approaches MaxFreshRecoveryPerAction exponentially; when coefficient times time times
        // rest reaches 1, about 63% of it has been gained.
        return FreshConfig.MaxFreshRecoveryPerAction * (1 - Mathf.Exp(-FreshConfig.TvFreshRecoveryCoefficient * time * sumRestStats));
    }

    public float CalculateWorkFreshDecrease(float time, float initialFreshness)
    {
        // Zero at time zero; the exponent's rate scales with the sleepless-work modifier and with
        // WorkCoefficient_3 divided by the starting freshness.
        return -FreshConfig.WorkCoefficient_1 * Mathf.Exp(_actionSequenceController.TimeWithoutSleepWhileWorkModifier * FreshConfig.WorkCoefficient_2 * time * (FreshConfig.WorkCoefficient_3 / initialFreshness)) + FreshConfig.WorkCoefficient_1;
    }

    private float CalculateSleepFreshRecovery(float duration, float rest)
    {
        // Linear in time; with a coefficient of 200 and StartDayFresh 60, the divisor is 200 - 40
        // = 160.
        return duration * rest / (FreshConfig.FreshRecoveryCoefficient - (100 - StartDayFresh));
    }

    private float CalculateOtherActionsFreshRecovery(float duration)
    {
        // Each item multiplier divides the divisor, so a multiplier of 2 doubles this recovery
        // rate.
        return duration / ((FreshConfig.FreshRecoveryCoefficient - (100 - StartDayFresh)) / _coffeRestModificator / _fishRestModificator / _catRestModificator);
    }

    private void AddFresh(float value)
    {
        // Keeps freshness within 0 and MaxFreshOverLimit, whatever the input.
        FreshValue = Mathf.Clamp(FreshValue + value, 0, FreshConfig.MaxFreshOverLimit);
    }

    public void ActivateDebuff()
    {
        float dayLength = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
        float sleepDuration = _actionController.SleepActionSystem.CurrentSleepDuration;
        float coefficient = FreshConfig.DebuffCoefficient;

        // Расчет штрафа, если время сна меньше одной трети продолжительности дня
        if (sleepDuration < dayLength / 3f)
        {
            // For a 900-second day, 200 seconds of sleep and coefficient 10: (300 - 200) / 10 =
            // 10, and 10 to the 1.2 is about 15.85 freshness removed.
            float penalty = Mathf.Pow((dayLength / 3f - sleepDuration) / coefficient , 1.2f);
            AddFresh(-penalty);
        }
    }

    public void AddFreshAfterBurnOutEnd(float value)
    {
        AddFresh(value);
    }

    public void EndBurnOut()
    {
        IsBurnOut = false;
        
        OnBurnOutEnd?.Invoke();
    }

    /// <summary>
    /// Stores the current freshness as the work formula's initial freshness.
    /// </summary>
    public void SetStartWorkFresh()
    {
        _startWorkFresh = FreshValue;
    }

    public void Save()
    {
        SaveSystem.Data.fresh = FreshValue;

        SaveSystem.Data.coffeRestModificator = _coffeRestModificator;
        SaveSystem.Data.fishRestModificator = _fishRestModificator;
        SaveSystem.Data.catRestModificator = _catRestModificator;
    }

    public void Load()
    {
        FreshValue = SaveSystem.Data.fresh;

        _coffeRestModificator = SaveSystem.Data.coffeRestModificator;
        _fishRestModificator = SaveSystem.Data.fishRestModificator;
        _catRestModificator = SaveSystem.Data.catRestModificator;

        // Raised so listeners such as FreshIndicator show the loaded value.
        OnChangeFresh?.Invoke(FreshValue);
    }
}
