/*
 * Keeps the tunable numbers for the action and freshness simulation in one asset. These cover
 * recovery and work coefficients, the base split of a day between sleep, work and TV, starting
 * freshness and money, forced-work multipliers, thinking and action time limits, and the TV
 * channel switch interval. Every value is set in the inspector and read through a matching getter,
 * and GameItemsDatabase hands the asset out via GetActionFreshConfig. The field initializers are
 * only defaults for new assets, because values saved in an existing asset replace them.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ActionRecoveryConfig", menuName = "MyGame/Action Recovery Config")]
public class SO_ActionFreshConfig : ScriptableObject
{
    [Header("Constants")] 
    [SerializeField] float _maxFreshRecoveryPerAction = 30;
    [SerializeField] float _tvFreshRecoveryCoefficient = 0.002f;
    [SerializeField] float _freshRecoveryCoefficient = 140;
    [SerializeField] float _workCoefficient_1 = 23;
    [SerializeField] float _workCoefficient_2 = 0.14f;
    [SerializeField] float _workCoefficient_3 = 2;
    [SerializeField] float _workCoefficient_4 = 50;
    [SerializeField] float _freshLimitToNotWorkAllDay = 10;
    [SerializeField] float _minWorkTimePerDay = 8;
    [SerializeField] float _actionDistribution = 500;

    [Header("Base stats")]
    [SerializeField] int _baseSleepPart = 3;
    [SerializeField] int _baseWorkPart = 6;
    [SerializeField] int _baseWatchTVPart = 6;

    [Header("Start stats")]
    [SerializeField] float _startFresh = 2;
    [SerializeField] float _maxFresh = 100;
    /// <summary>
    /// The default of 104 sits above the MaxFresh default of 100, and nothing here keeps that order
    /// if an asset changes either value.
    /// </summary>
    [SerializeField] float _maxFreshOverLimit = 104;

    [Header("Money")]
    [SerializeField] int _startMoney = 1000;
    
    [Header("Forced work")]
    [SerializeField] float _sleepForForcedWorkCoefficient = 0.3f;
    [SerializeField] float _wathcTVForForcedWorkCoefficient = 0.9f;
    [SerializeField] float _otherForForcedWorkCoefficient = 1f;
    [SerializeField] float _forcedWorkCoefficient = 0.1f;
    [SerializeField] float _debuffCoefficient = 45;

    [Header("Any")]
    [SerializeField] float _timeLimitForThink = 13;
    [SerializeField] float _maxTimeAnyAction = 25f;

    [Header("Tv channels")] 
    [SerializeField] Vector2 _rangeTvChannelChangeTime = new Vector2(5f, 15f);

    public float MaxFreshRecoveryPerAction => _maxFreshRecoveryPerAction;
    public float TvFreshRecoveryCoefficient => _tvFreshRecoveryCoefficient;
    public float FreshRecoveryCoefficient => _freshRecoveryCoefficient;
    public float WorkCoefficient_1 => _workCoefficient_1;
    public float WorkCoefficient_2 => _workCoefficient_2;
    public float WorkCoefficient_3 => _workCoefficient_3;
    public float StartFresh => _startFresh;
    public float MaxFresh => _maxFresh;
    public float MaxFreshOverLimit => _maxFreshOverLimit;
    
    public int BaseSleepPart => _baseSleepPart;
    public int BaseWorkPart => _baseWorkPart;
    public int BaseWatchTVPart => _baseWatchTVPart;
    
    public int StartMoney => _startMoney;
    
    public float SleepForForcedWorkCoefficient => _sleepForForcedWorkCoefficient;
    public float WathcTVForForcedWorkCoefficient => _wathcTVForForcedWorkCoefficient;
    public float OtherForForcedWorkCoefficient => _otherForForcedWorkCoefficient;
    public float ForcedWorkCoefficient => _forcedWorkCoefficient;
    
    public float DebuffCoefficient => _debuffCoefficient;
    
    public float FreshLimitToNotWorkAllDay => _freshLimitToNotWorkAllDay;
    public float MinWorkTimePerDay => _minWorkTimePerDay;
    public float WorkCoefficient_4 => _workCoefficient_4;
    public float ActionDistribution => _actionDistribution;

    public float TimeLimitForThink => _timeLimitForThink;
    public float MaxTimeAnyAction => _maxTimeAnyAction;

    public Vector2 RangeTvChannelChangeTime => _rangeTvChannelChangeTime;
}
