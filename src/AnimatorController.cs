/*
 * Drives the character's Animator from two directions. Start pushes clip durations from the
 * animation timing data into the work, TV, sleep, any-action and burnout systems, then subscribes
 * one handler to each of their events. Every handler clears _canMove and starts an action
 * animation, either directly on the Animator, through a trigger, or through a mixer singleton.
 * Many handlers then raise this class's own matching event. Update picks a walk or idle state each
 * frame from path direction and mood flags, and OnDestroy removes the same subscriptions Start
 * added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class AnimatorController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so a second instance in the scene silently replaces the first as the
    /// reachable one.
    /// </summary>
    public static AnimatorController Instance;

    /// <summary>
    /// All direct Play, CrossFade, HasState and SetTrigger calls here target layer 0 of this
    /// Animator.
    /// </summary>
    [SerializeField] private Animator _animator;

    /// <summary>
    /// Used only to start the work-table idle loop; other idle loops go through their own mixer
    /// singletons.
    /// </summary>
    [SerializeField] private AnimationMixer _mixer;

    /// <summary>
    /// These accessors look the singletons up again on every use instead of caching them, so Start
    /// and OnDestroy both require ActionController, GameItemsDatabase and BurnOutSystem instances
    /// to exist when they run.
    /// </summary>
    private WatchTVActionSystem WatchTVActionSystem => ActionController.Instance.WatchTVActionSystem;
    private WorkActionSystem WorkActionSystem => ActionController.Instance.WorkActionSystem;
    private SleepActionSystem SleepActionSystem => ActionController.Instance.SleepActionSystem;
    private AnyActionSystem AnyActionSystem => ActionController.Instance.AnyActionSystem;
    private AnimationTimingData AnimationsData => GameItemsDatabase.Instance.AnimationTimingData;
    private BurnOutSystem BurnOutSystemInstance => BurnOutSystem.Instance;

    /// <summary>
    /// Supplies IsMoving, CurrentPath and CurrentPathIndex; while it or the animator is unassigned,
    /// Update does nothing.
    /// </summary>
    [SerializeField] private CharacterMovement _movement;

    /// <summary>
    /// The public events below are raised only after the handler has already started the matching
    /// animation, so listeners observe the new state.
    /// </summary>
    public event Action OnStartThink;
    public event Action OnStopThink;
    
    public event Action OnStartChips;
    public event Action OnStopChips;

    public event Action OnStartBurnOut;
    public event Action OnStopBurnOut;

    public event Action OnStartWorkWindow;
    public event Action OnStopWorkWindow;
    public event Action OnStartWorkTable;
    public event Action OnStopWorkTable;
    public event Action OnStartWorkBox;
    
    public event Action OnStopWorkBox;
    public event Action OnStartSmoke;
    
    public event Action OnStopSmoke;
    public event Action OnStartPushup;

    public event Action OnStopPushup;
    public event Action OnStartWarmUp;
    public event Action OnStopWarmUp;
    
    public event Action OnStartRead;

    public event Action OnStopRead;
    public event Action OnStartCoffe;

    public event Action OnStopCoffe;
    
    public event Action OnStartSleep;
    public event Action OnStopSleep;
    public event Action OnStartPlant;
    public event Action OnStopPlant;

    public event Action OnSuitcase;
    
    public event Action OnLookAtKevil;

    /// <summary>
    /// Direction index on a keypad-like grid: 1, 2 and 3 have negative y, 4 and 6 have zero y, 7, 8
    /// and 9 have positive y, with x growing left to right; 5 is never produced. It is appended to
    /// state prefixes, so the default 2 yields "Idle_2".
    /// </summary>
    private int _lastDirection = 2;
    /// <summary>
    /// Name of the locomotion state Update last started; comparing against it stops the same clip
    /// from being restarted every frame.
    /// </summary>
    private string _currentTrigger;
    /// <summary>
    /// Gate for Update: true after the character has walked or AllowToMove is called, cleared by
    /// every action handler so Update stops replacing an action animation with idle.
    /// </summary>
    private bool _canMove = false;

    /// <summary>
    /// Burnout state is read from FreshSystem here, while sad-animation durations are sent to
    /// BurnOutSystem in Start.
    /// </summary>
    private bool IsBurnout => FreshSystem.Instance.IsBurnOut;
    
    private bool IsThinking => ActionController.Instance.AnyActionSystem.IsThinking;

    /// <summary>
    /// Pre-hashed trigger parameter names for SetTrigger; each must match a trigger parameter in
    /// the Animator, otherwise the call has no visible effect.
    /// </summary>
    private readonly int _workWindow_Start = Animator.StringToHash("Work_window_start");
    private readonly int _workWindow_Idle = Animator.StringToHash("Work_window_idle");
    private readonly int _workWindow_End = Animator.StringToHash("Work_window_end");
    private readonly int _workBox = Animator.StringToHash("Work_box");
    private readonly int _workTable_Sit = Animator.StringToHash("Work_table_sit");
    private readonly int _workTable_Idle = Animator.StringToHash("Work_table_idle");
    private readonly int _workTable_Stand = Animator.StringToHash("Work_table_stand");
    private readonly int _workTable_TakeBrush = Animator.StringToHash("Work_table_take_brush");
    private readonly int _workTable_PlaceMiniOnTable = Animator.StringToHash("Work_table_place_mini_on_table");
    private readonly int _workTabe_StandUpWithMini = Animator.StringToHash("Work_table_stand_up_with_mini");
    private readonly int _workTabe_FinishPainting = Animator.StringToHash("Work_table_finish_painting");
    private readonly int _workPhoto_put_down_mini = Animator.StringToHash("Work_photo_put_down_mini");
    private readonly int _workPhoto_take_photo = Animator.StringToHash("Work_photo_take_photo");

    /// <summary>
    /// Each prefix is concatenated with _lastDirection or a fresh direction index to form a state
    /// name, such as "Move_think_" plus 6 giving "Move_think_6".
    /// </summary>
    private const string MOVE_PREFIX = "Move_";
    private const string IDLE_PREFIX = "Idle_";
    private const string MOVE_THINK_PREFIX = "Move_think_";
    private const string IDLE_THINK_PREFIX = "Idle_think_";
    private const string IDLE_START_THINK_PREFIX = "Think_start_";
    private const string IDLE_STOP_THINK_PREFIX = "Think_stop_";
    private const string MOVE_SAD_PREFIX = "Move_sad_";
    private const string IDLE_SAD_PREFIX = "Idle_sad_";
    private const string IDLE_START_SAD_PREFIX = "Sad_start_";
    private const string IDLE_STOP_SAD_PREFIX = "Sad_stop_";
    private const string MOVE_BOX_PREFIX = "Move_box_";

    //Watch tv
    private static readonly string _tvStartFloor = "Player_tv_start_floor";
    /// <summary>
    /// The strings below are keys into AnimationTimingData, not Animator parameters; some of them
    /// are also reused as state names by TryPlay.
    /// </summary>
    private static readonly string _tvEndFloor = "Player_tv_end_floor";
    private static readonly string _tvClickFloor = "Player_tv_click_floor";
    private static readonly string _tvGamepadShowFloor = "Player_tv_gamepad_show_floor";
    private static readonly string _tvGamepadHideFloor = "Player_tv_gamepad_hide_floor";
    private static readonly string _tvStartBlueArmchair = "Player_tv_start_chair_blue";
    private static readonly string _tvEndBlueArmchair = "Player_tv_end_chair_blue";
    private static readonly string _tvClickBlueArmchair = "Player_tv_click_chair_blue";
    private static readonly string _tvGamepadShowBlueArmchair = "Player_tv_gamepad_show_chair_blue";
    private static readonly string _tvGamepadHideBlueArmchair = "Player_tv_gamepad_hide_chair_blue";
    private static readonly string _tvStartRedArmchair = "Player_tv_start_chair_red";
    private static readonly string _tvEndRedArmchair = "Player_tv_end_chair_red";
    private static readonly string _tvClickRedArmchair = "Player_tv_click_chair_red";
    private static readonly string _tvGamepadShowRedArmchair = "Player_tv_gamepad_show_chair_red";
    private static readonly string _tvGamepadHideRedArmchair = "Player_tv_gamepad_hide_chair_red";

    //Work
    private static readonly string _workWindowStart = "Work_window_start";
    /// <summary>
    /// Work keys can differ from the trigger names hashed above, for example "Work_table_sit_down"
    /// for timing versus "Work_table_sit" for the trigger.
    /// </summary>
    private static readonly string _workWindowEnd = "Work_window_end";
    private static readonly string _workBoxTiming = "Work_box";
    private static readonly string _workWindowIdle = "Work_window_idle";
    private static readonly string _workTableSitDown = "Work_table_sit_down";
    private static readonly string _workTableStandUp = "Work_table_stand_up";
    private static readonly string _burnoutTableStandUp = "Burnout_table_stand_up";
    private static readonly string _workTableTakeBrush = "Work_table_take_brush";
    private static readonly string _workTablePlaceMiniOnTable = "Work_table_place_mini_on_table";
    /// <summary>
    /// The duration comes from this fixed key, while the stand-up state actually played is named at
    /// runtime by MiniatureAnimationsController.
    /// </summary>
    private static readonly string _workTableStandUpWithMini = "Work_table_stand_up_with_knight_1";
    private static readonly string _workTableFinishPaintingMini = "Work_table_finish_painting";
    private static readonly string _workPhotoPutDownMini = "Work_photo_put_down_knight_1";
    private static readonly string _workPhotoTakePhoto = "Work_photo_take_photo_0";

    //Sleep
    private static readonly string _sofaSleepLayDown = "Sleep_sofa_start";
    private static readonly string _sofaSleepWakeUp = "Sleep_sofa_end";

    //Think&sad
    private static readonly string _anyThinkStart = "Think_start_1";
    /// <summary>
    /// The sad start and stop durations go to BurnOutSystem, not to AnyActionSystem.
    /// </summary>
    private static readonly string _sadStart = "Sad_start_1";
    private static readonly string _sadStop = "Sad_stop_1";

    //Sleep during burnout
    private static readonly string _sofaSleepWakeUpDuringBurnout = "Burnout_sleep_sofa_end";
    /// <summary>
    /// Used twice: as the timing key for SetEndDepressionDuration and as the state name played in
    /// PlayDepressionEnd.
    /// </summary>
    private static readonly string _endDepression = "Depression_end";

    //Food
    private static readonly string _chipsStartDuration = "Chips_start";
    /// <summary>
    /// The chips eat duration is pushed to AnyActionSystem, but no handler here plays a state by
    /// this name.
    /// </summary>
    private static readonly string _chipsEatDuration = "Chips_eat";
    private static readonly string _chipsChewIdleDuration = "Chips_idle";
    private static readonly string _chipsEndDuration = "Chips_end";

    //Coffe
    private static readonly string _coffeStartDuration = "Coffe_start";
    /// <summary>
    /// Coffee start and end are played by literal names equal to these keys, while the drink and
    /// idle parts are left to AnyAnimationMixer.
    /// </summary>
    private static readonly string _coffeDrinkDuration = "Coffe_drink";
    private static readonly string _coffeIdleDuration = "Coffe_idle";
    private static readonly string _coffeEndDuration = "Coffe_end";

    //Pushups
    private static readonly string _pushupsStartDuration = "Pushup_start";
    /// <summary>
    /// The pushup idle state is played directly by name, unlike the mixer-driven idle loops.
    /// </summary>
    private static readonly string _pushupsIdleDuration = "Pushup_idle";
    private static readonly string _pushupsEndDuration = "Pushup_end";

    //Plant
    private static readonly string _plantStartDuration = "Plant_start";
    /// <summary>
    /// Plant start, idle and end are each played directly through TryPlay.
    /// </summary>
    private static readonly string _plantIdleDuration = "Plant_idle";
    private static readonly string _plantEndDuration = "Plant_end";

    //Read
    private static readonly string _readStartDuration = "Read_start";
    /// <summary>
    /// The next-page duration is only reported to AnyActionSystem; page turns are not played from
    /// this class.
    /// </summary>
    private static readonly string _readNextPageDuration = "Read_nextpage";
    private static readonly string _readIdleDuration = "Read_idle";
    private static readonly string _readEndDuration = "Read_end";

    //Smoke
    private static readonly string _smokeStartDuration = "Smoke_start";
    /// <summary>
    /// Smoke idle runs through AnyAnimationMixer; only the start and end states are played here.
    /// </summary>
    private static readonly string _smokeSmokeDuration = "Smoke_smoke";
    private static readonly string _smokeIdleDuration = "Smoke_idle";
    private static readonly string _smokeEndDuration = "Smoke_end";

    //Warmup
    private static readonly string _warmupIdleDuration = "Warmup_idle";
    /// <summary>
    /// Warmup has no start key; its sequence begins with the idle state.
    /// </summary>
    private static readonly string _warmupEndDuration = "Warmup_end";

    //Suitcase
    private static readonly string _suitcaseDuration = "Suitcase";

    /// <summary>
    /// Setting Instance here rather than in Start lets other components reach it from their own
    /// Start, whatever the script order.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Initial idle trigger first, then durations, then subscriptions. Durations are pushed before
    /// any event can fire, so the action systems already know clip lengths when they raise their
    /// first event.
    /// </summary>
    private void Start()
    {
        // With _lastDirection at its default of 2, this fires the trigger "Idle_2"; from then on
        // Update switches locomotion with Play rather than triggers.
        _currentTrigger = IDLE_PREFIX + _lastDirection;
        _animator.SetTrigger(_currentTrigger);

        // Positional arguments must follow the parameter order of SetAnimationDurations: floor,
        // then blue armchair, then red armchair, each as start, end, click, gamepad show, gamepad
        // hide.
        WatchTVActionSystem.SetAnimationDurations(
            AnimationsData.GetDuration(_tvStartFloor),
            AnimationsData.GetDuration(_tvEndFloor),
            AnimationsData.GetDuration(_tvClickFloor),
            AnimationsData.GetDuration(_tvGamepadShowFloor),
            AnimationsData.GetDuration(_tvGamepadHideFloor),
            AnimationsData.GetDuration(_tvStartBlueArmchair),
            AnimationsData.GetDuration(_tvEndBlueArmchair),
            AnimationsData.GetDuration(_tvClickBlueArmchair),
            AnimationsData.GetDuration(_tvGamepadShowBlueArmchair),
            AnimationsData.GetDuration(_tvGamepadHideBlueArmchair),
            AnimationsData.GetDuration(_tvStartRedArmchair),
            AnimationsData.GetDuration(_tvEndRedArmchair),
            AnimationsData.GetDuration(_tvClickRedArmchair),
            AnimationsData.GetDuration(_tvGamepadShowRedArmchair),
            AnimationsData.GetDuration(_tvGamepadHideRedArmchair)
        );

        // The window start and end durations are sent again each time PlayWorkWindowStart runs.
        WorkActionSystem.SetWindowStartDuration(AnimationsData.GetDuration(_workWindowStart));
        WorkActionSystem.SetWindowEndDuration(AnimationsData.GetDuration(_workWindowEnd));

        WorkActionSystem.SetBoxDuration(AnimationsData.GetDuration(_workBoxTiming));

        WorkActionSystem.SetWindowIdleDuration(AnimationsData.GetDuration(_workWindowIdle));
        WorkActionSystem.SetTableSitDownDuration(AnimationsData.GetDuration(_workTableSitDown));
        WorkActionSystem.SetTableStandUpDuration(AnimationsData.GetDuration(_workTableStandUp));
        WorkActionSystem.SetTableStandUpBurnOutDuration(AnimationsData.GetDuration(_burnoutTableStandUp));

        WorkActionSystem.SetTableTakeBrushDuration(AnimationsData.GetDuration(_workTableTakeBrush));
        WorkActionSystem.SetTablePlaceMiniOnTableDuration(AnimationsData.GetDuration(_workTablePlaceMiniOnTable));
        WorkActionSystem.SetTableStandUpWithMiniDuration(AnimationsData.GetDuration(_workTableStandUpWithMini));
        WorkActionSystem.SetTableFinishPaintingMiniDuration(AnimationsData.GetDuration(_workTableFinishPaintingMini));

        WorkActionSystem.SetPhotoPutDownMiniDuration(AnimationsData.GetDuration(_workPhotoPutDownMini));
        WorkActionSystem.SetPhotoTakePhotoDuration(AnimationsData.GetDuration(_workPhotoTakePhoto));

        SleepActionSystem.SetSofaSleepLayDownDuration(AnimationsData.GetDuration(_sofaSleepLayDown));
        SleepActionSystem.SetSofaSleepWakeUpDuration(AnimationsData.GetDuration(_sofaSleepWakeUp));

        AnyActionSystem.SetStartThinkDuration(AnimationsData.GetDuration(_anyThinkStart));
        
        AnyActionSystem.SetChipsStartDuration(AnimationsData.GetDuration(_chipsStartDuration));
        AnyActionSystem.SetChipsEatDuration(AnimationsData.GetDuration(_chipsEatDuration));
        AnyActionSystem.SetChipsChewIdleDuration(AnimationsData.GetDuration(_chipsChewIdleDuration));
        AnyActionSystem.SetChipsEndDuration(AnimationsData.GetDuration(_chipsEndDuration));
        
        AnyActionSystem.SetCoffeStartDuration(AnimationsData.GetDuration(_coffeStartDuration));
        AnyActionSystem.SetCoffeDrinkDuration(AnimationsData.GetDuration(_coffeDrinkDuration));
        AnyActionSystem.SetCoffeIdleDuration(AnimationsData.GetDuration(_coffeIdleDuration));
        AnyActionSystem.SetCoffeEndDuration(AnimationsData.GetDuration(_coffeEndDuration));
        
        AnyActionSystem.SetPushupsStartDuration(AnimationsData.GetDuration(_pushupsStartDuration));
        AnyActionSystem.SetPushupsIdleDuration(AnimationsData.GetDuration(_pushupsIdleDuration));
        AnyActionSystem.SetPushupsEndDuration(AnimationsData.GetDuration(_pushupsEndDuration));
        
        AnyActionSystem.SetPlantStartDuration(AnimationsData.GetDuration(_plantStartDuration));
        AnyActionSystem.SetPlantIdleDuration(AnimationsData.GetDuration(_plantIdleDuration));
        AnyActionSystem.SetPlantEndDuration(AnimationsData.GetDuration(_plantEndDuration));
        
        AnyActionSystem.SetReadStartDuration(AnimationsData.GetDuration(_readStartDuration));
        AnyActionSystem.SetReadNextPageDuration(AnimationsData.GetDuration(_readNextPageDuration));
        AnyActionSystem.SetReadIdleDuration(AnimationsData.GetDuration(_readIdleDuration));
        AnyActionSystem.SetReadEndDuration(AnimationsData.GetDuration(_readEndDuration));
        
        AnyActionSystem.SetSmokeStartDuration(AnimationsData.GetDuration(_smokeStartDuration));
        AnyActionSystem.SetSmokeSmokeDuration(AnimationsData.GetDuration(_smokeSmokeDuration));
        AnyActionSystem.SetSmokeIdleDuration(AnimationsData.GetDuration(_smokeIdleDuration));
        AnyActionSystem.SetSmokeEndDuration(AnimationsData.GetDuration(_smokeEndDuration));
        
        AnyActionSystem.SetWarmupIdleDuration(AnimationsData.GetDuration(_warmupIdleDuration));
        AnyActionSystem.SetWarmupEndDuration(AnimationsData.GetDuration(_warmupEndDuration));
        
        AnyActionSystem.SetSuitcaseDuration(AnimationsData.GetDuration(_suitcaseDuration));
        BurnOutSystemInstance.SetStartSadDuration(AnimationsData.GetDuration(_sadStart));
        BurnOutSystemInstance.SetStopSadDuration(AnimationsData.GetDuration(_sadStop));

        SleepActionSystem.SetSofaSleepWakeUpDuringBurnOutDuration(
            AnimationsData.GetDuration(_sofaSleepWakeUpDuringBurnout));
        SleepActionSystem.SetEndDepressionDuration(AnimationsData.GetDuration(_endDepression));

        // Each += below has a matching -= in OnDestroy; a newly added event needs both, or the
        // handler stays attached to the systems after this object is gone.
        WatchTVActionSystem.OnSitDown += PlayTVSitDown;
        WatchTVActionSystem.OnStandUp += PlayTvStandUp;
        WatchTVActionSystem.OnClick += PlayTvClick;
        WatchTVActionSystem.OnWatchIdle += PlayTvWatchIdle;
        WatchTVActionSystem.OnGamepadShow += PlayTvGamepadShow;
        WatchTVActionSystem.OnGamepadHide += PlayTvGamepadHide;
        WatchTVActionSystem.OnGamepadIdle += PlayTvGamepadIdle;

        WorkActionSystem.OnWindowStartAnimation += PlayWorkWindowStart;
        WorkActionSystem.OnWindowEndAnimation += PlayWorkWindowEnd;
        WorkActionSystem.OnStartWorkAtWindow += PlayWorkWindowIdle;

        WorkActionSystem.OnStartWorkAtBox += PlayWorkBox;

        WorkActionSystem.OnTableSitDown += PlayWorkTableSitDown;
        WorkActionSystem.OnTableStandUp += PlayWorkTableStandUp;
        WorkActionSystem.OnTableStandUpBurnOut += PlayWorkTableStandUpBurnOut;
        WorkActionSystem.OnStartWorkAtTable += PlayWorkTableIdle;

        WorkActionSystem.OnTableTakeBrush += PlayWorkTableTakeBrush;
        WorkActionSystem.OnTablePlaceMiniOnTable += PlayWorkTablePlaceMiniOnTable;
        WorkActionSystem.OnTableStandUpWithMini += PlayWorkTableStandUpWithMini;
        WorkActionSystem.OnTableFinishPaintingMini += PlayWorkTableFinishPaintingMini;

        WorkActionSystem.OnPhotoTakePhoto += PlayWorkPhotoTakePhoto;
        WorkActionSystem.OnPhotoPlaceMini += PlayWorkPhotoPutDownMini;

        SleepActionSystem.OnSleepSofaLayDown += PlaySleepStart;
        SleepActionSystem.OnSleepSofaIdle += PlaySleepIdle;
        SleepActionSystem.OnSleepSofaWakeUp += PlaySleepEnd;
        SleepActionSystem.OnSleepWakeUpDuringBurnOut += PlaySleepEndWithDepression;
        SleepActionSystem.OnStartSleepWhileChangeItem += PlaySleepStartWhileChangeItem;
        SleepActionSystem.OnEndSleepWhileChangeItem += PlayEndSleepWhileChangeItem;
        SleepActionSystem.OnEndSleepWithDepressionWhileChangeItem += PlayEndSleepWithDepressionWhileChangeItem;

        AnyActionSystem.OnStartThink += PlayStartThink;
        AnyActionSystem.OnStopThink += PlayStopThink;

        AnyActionSystem.OnChipsStart += PlayChipsStart;
        AnyActionSystem.OnChipsIdle += PlayChipsIdle;
        AnyActionSystem.OnChipsInterrupt += PlayChipsInterrupt;
        AnyActionSystem.OnChipsEnd += PlayChipsEnd;

        AnyActionSystem.OnCoffeStart += PlayCoffeStart;
        AnyActionSystem.OnCoffeIdle += PlayCoffeIdle;
        AnyActionSystem.OnCoffeEnd += PlayCoffeEnd;
        
        AnyActionSystem.OnPushupsStart += PlayPushupsStart;
        AnyActionSystem.OnPushupsIdle += PlayPushupsIdle;
        AnyActionSystem.OnPushupsEnd += PlayPushupsEnd;

        AnyActionSystem.OnPlantStart += PlayPlantStart;
        AnyActionSystem.OnPlantIdle += PlayPlantIdle;
        AnyActionSystem.OnPlantEnd += PlayPlantEnd;
        
        AnyActionSystem.OnReadStart += PlayReadStart;
        AnyActionSystem.OnReadIdle += PlayReadIdle;
        AnyActionSystem.OnReadEnd += PlayReadEnd;
        
        AnyActionSystem.OnSmokeStart += PlaySmokeStart;
        AnyActionSystem.OnSmokeIdle += PlaySmokeIdle;
        AnyActionSystem.OnSmokeEnd += PlaySmokeEnd;
        
        AnyActionSystem.OnWarmupIdle += PlayWarmupIdle;
        AnyActionSystem.OnWarmupEnd += PlayWarmupEnd;

        AnyActionSystem.OnSuitcaseStart += PlaySuitcaseIdle;
        AnyActionSystem.OnLookAtKevil += PlayLookAtKevilIdle;
        
        SleepActionSystem.OnDepressionIdle += PlayDepressionIdle;
        SleepActionSystem.OnDepressionEnd += PlayDepressionEnd;
    }

    /// <summary>
    /// Goes through the same lookup properties, so the singletons must still be reachable when this
    /// object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        WatchTVActionSystem.OnSitDown -= PlayTVSitDown;
        WatchTVActionSystem.OnStandUp -= PlayTvStandUp;
        WatchTVActionSystem.OnClick -= PlayTvClick;
        WatchTVActionSystem.OnWatchIdle -= PlayTvWatchIdle;
        WatchTVActionSystem.OnGamepadShow -= PlayTvGamepadShow;
        WatchTVActionSystem.OnGamepadHide -= PlayTvGamepadHide;
        WatchTVActionSystem.OnGamepadIdle -= PlayTvGamepadIdle;

        WorkActionSystem.OnWindowStartAnimation -= PlayWorkWindowStart;
        WorkActionSystem.OnWindowEndAnimation -= PlayWorkWindowEnd;
        WorkActionSystem.OnStartWorkAtWindow -= PlayWorkWindowIdle;
        WorkActionSystem.OnStartWorkAtBox -= PlayWorkBox;

        WorkActionSystem.OnTableSitDown -= PlayWorkTableSitDown;
        WorkActionSystem.OnTableStandUp -= PlayWorkTableStandUp;
        WorkActionSystem.OnTableStandUpBurnOut -= PlayWorkTableStandUpBurnOut;
        WorkActionSystem.OnStartWorkAtTable -= PlayWorkTableIdle;
        WorkActionSystem.OnTableTakeBrush -= PlayWorkTableTakeBrush;
        WorkActionSystem.OnTablePlaceMiniOnTable -= PlayWorkTablePlaceMiniOnTable;
        WorkActionSystem.OnTableStandUpWithMini -= PlayWorkTableStandUpWithMini;
        WorkActionSystem.OnTableFinishPaintingMini -= PlayWorkTableFinishPaintingMini;

        WorkActionSystem.OnPhotoTakePhoto -= PlayWorkPhotoTakePhoto;
        WorkActionSystem.OnPhotoPlaceMini -= PlayWorkPhotoPutDownMini;

        SleepActionSystem.OnSleepSofaLayDown -= PlaySleepStart;
        SleepActionSystem.OnSleepSofaIdle -= PlaySleepIdle;
        SleepActionSystem.OnSleepSofaWakeUp -= PlaySleepEnd;
        SleepActionSystem.OnSleepWakeUpDuringBurnOut -= PlaySleepEndWithDepression;
        SleepActionSystem.OnStartSleepWhileChangeItem -= PlaySleepStartWhileChangeItem;
        SleepActionSystem.OnEndSleepWhileChangeItem -= PlayEndSleepWhileChangeItem;
        SleepActionSystem.OnEndSleepWithDepressionWhileChangeItem -= PlayEndSleepWithDepressionWhileChangeItem;

        AnyActionSystem.OnStartThink -= PlayStartThink;
        AnyActionSystem.OnStopThink -= PlayStopThink;
        AnyActionSystem.OnChipsStart -= PlayChipsStart;
        AnyActionSystem.OnChipsIdle -= PlayChipsIdle;
        AnyActionSystem.OnChipsInterrupt -= PlayChipsInterrupt;
        AnyActionSystem.OnChipsEnd -= PlayChipsEnd;
        
        AnyActionSystem.OnCoffeStart -= PlayCoffeStart;
        AnyActionSystem.OnCoffeIdle -= PlayCoffeIdle;
        AnyActionSystem.OnCoffeEnd -= PlayCoffeEnd;
        
        AnyActionSystem.OnPushupsStart -= PlayPushupsStart;
        AnyActionSystem.OnPushupsIdle -= PlayPushupsIdle;
        AnyActionSystem.OnPushupsEnd -= PlayPushupsEnd;
        
        AnyActionSystem.OnPlantStart -= PlayPlantStart;
        AnyActionSystem.OnPlantIdle -= PlayPlantIdle;
        AnyActionSystem.OnPlantEnd -= PlayPlantEnd;
        
        AnyActionSystem.OnReadStart -= PlayReadStart;
        AnyActionSystem.OnReadIdle -= PlayReadIdle;
        AnyActionSystem.OnReadEnd -= PlayReadEnd;
        
        AnyActionSystem.OnSmokeStart -= PlaySmokeStart;
        AnyActionSystem.OnSmokeIdle -= PlaySmokeIdle;
        AnyActionSystem.OnSmokeEnd -= PlaySmokeEnd;
        
        AnyActionSystem.OnWarmupIdle -= PlayWarmupIdle;
        AnyActionSystem.OnWarmupEnd -= PlayWarmupEnd;
        
        AnyActionSystem.OnSuitcaseStart -= PlaySuitcaseIdle;
        AnyActionSystem.OnLookAtKevil -= PlayLookAtKevilIdle;
        
        SleepActionSystem.OnDepressionIdle -= PlayDepressionIdle;
        SleepActionSystem.OnDepressionEnd -= PlayDepressionEnd;
    }

    /// <summary>
    /// Chooses between walk and idle states from the movement component each frame. Action
    /// animations are left alone because the idle branch runs only while _canMove is true.
    /// </summary>
    private void Update()
    {
        if (_movement == null || _animator == null)
            return;

        // Standing still while locked by an action: forgetting the last state makes the next walk
        // or idle state replay. Without this, walking off an action in the same direction as
        // before would match _currentTrigger and skip Play.
        if (!_movement.IsMoving && !_canMove)
        {
            _currentTrigger = null;
        }

        if (_movement.IsMoving)
        {
            // Direction is the unit vector from the current position toward the next path tile,
            // mapped to an index 1 to 9.
            Vector2 dir = GetMovementDirection();
            int dirIndex = DetermineDirection(dir.x, dir.y);

            // Later checks override earlier ones, so the priority is photo-move prefix, then box,
            // then sad, then think, then plain. For example, thinking during burnout while moving
            // right gives "Move_sad_6".
            string prefix = MOVE_PREFIX;

            if (IsThinking)
                prefix = MOVE_THINK_PREFIX;

            if (IsBurnout)
                prefix = MOVE_SAD_PREFIX;
            
            if (WorkActionSystem.IsMovingToWindow)
                prefix = MOVE_BOX_PREFIX;
            
            // The prefix comes from the current miniature's data, so each miniature can have its
            // own carry-walk states.
            if (WorkActionSystem.IsMovingToPhoto)
                prefix = MiniaturePaintSystem.Instance.CurrentMiniatureData.moveAnimationPrefix;

            // For example, a normalized direction of (0.7, -0.7) maps to 3, giving "Move_3".
            string trigger = prefix + dirIndex;

            // Play restarts from normalized time 0 only when the state name changes, so a steady
            // walk keeps looping instead of restarting each frame.
            if (trigger != _currentTrigger)
            {
                _animator.Play(trigger, 0, 0f);
                _currentTrigger = trigger;
            }

            // Remembered so that the idle, think and sad states face the way the character last
            // walked.
            _lastDirection = dirIndex;
            // Set so that the idle branch runs on the first frame after movement stops.
            _canMove = true;
            return;
        }

        // Idle uses only the sad, think and plain prefixes, with sad winning over think. Box and
        // miniature carry states end as soon as movement stops.
        if (!_movement.IsMoving && _canMove)
        {
            string prefix = IDLE_PREFIX;

            if (IsThinking)
                prefix = IDLE_THINK_PREFIX;

            if (IsBurnout)
                prefix = IDLE_SAD_PREFIX;

            string trigger = prefix + _lastDirection;

            if (trigger != _currentTrigger)
            {
                // Clears any pending trigger named like the previous state, such as the "Idle_2"
                // trigger fired in Start, so it cannot fire later over the directly played state.
                if (!string.IsNullOrEmpty(_currentTrigger))
                {
                    _animator.ResetTrigger(_currentTrigger);
                }

                _animator.Play(trigger, 0, 0f);

                _currentTrigger = trigger;
            }
        }
    }

    /// <summary>
    /// Plays a state by name on layer 0 only if it exists. A missing name logs an error and leaves
    /// the current animation running; a CrossFade of 0 switches instantly.
    /// </summary>
    private void TryPlay(string animationName)
    {
        if (!_animator.HasState(0, Animator.StringToHash(animationName)))
        {
            Debug.LogError($"Animation '{animationName}' not found in layer 0");
            return;
        }

        _animator.CrossFade(animationName, 0f);
    }

    /// <summary>
    /// Returns the zero vector when there is no path, an empty path, or an index past the last
    /// tile; DetermineDirection then keeps the last direction.
    /// </summary>
    private Vector2 GetMovementDirection()
    {
        List<TileNode> path = _movement.CurrentPath;
        int index = _movement.CurrentPathIndex;

        if (path == null || path.Count == 0 || index >= path.Count)
            return Vector2.zero;

        Vector3 nextTilePos = path[index].transform.position;

        Vector3 currentPos = transform.position;

        // If the next tile sits exactly at the current position, the difference is zero and
        // normalizing yields the zero vector.
        return (nextTilePos - currentPos).normalized;
    }

    /// <summary>
    /// Components smaller than 0.01 in magnitude are treated as zero, so a nearly horizontal step
    /// such as (0.99995, 0.005) counts as pure right, giving 6. Only (0, 0) falls through every
    /// case and returns _lastDirection.
    /// </summary>
    private int DetermineDirection(float dx, float dy)
    {
        if (Mathf.Abs(dx) < 0.01f) dx = 0f;
        if (Mathf.Abs(dy) < 0.01f) dy = 0f;

        if (dx < 0 && dy < 0) return 1;
        if (dx == 0 && dy < 0) return 2;
        if (dx > 0 && dy < 0) return 3;
        if (dx < 0 && dy == 0) return 4;
        if (dx > 0 && dy == 0) return 6;
        if (dx < 0 && dy > 0) return 7;
        if (dx == 0 && dy > 0) return 8;
        if (dx > 0 && dy > 0) return 9;

        return _lastDirection;
    }

    /// <summary>
    /// Lets outside code release the lock set by an action handler so that Update can resume idle
    /// states, even while the character is not walking.
    /// </summary>
    public void AllowToMove()
    {
        _canMove = true;
    }

    /// <summary>
    /// The TV handlers delegate entirely to WatchTvAnimationMixer and raise none of this class's
    /// events.
    /// </summary>
    private void PlayTVSitDown()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlaySitDown();
    }

    private void PlayTvStandUp()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayStandUp();
    }

    private void PlayTvWatchIdle()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayWatchIdle();
    }

    private void PlayTvClick()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayClick();
    }

    private void PlayTvGamepadShow()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayGamepadShow();
    }

    private void PlayTvGamepadHide()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayGamepadHide();
    }

    private void PlayTvGamepadIdle()
    {
        _canMove = false;
        WatchTvAnimationMixer.Instance.PlayGamepadIdle();
    }

    /// <summary>
    /// Sleep start and its change-item variant both raise OnStartSleep, so listeners cannot tell
    /// them apart.
    /// </summary>
    private void PlaySleepStart()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlayStart(0);
        OnStartSleep?.Invoke();
    }

    private void PlaySleepIdle()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlayIdle();
    }

    /// <summary>
    /// All four sleep-ending handlers, normal, with depression, and both change-item variants,
    /// raise the same OnStopSleep.
    /// </summary>
    private void PlaySleepEnd()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlayEnd(0);
        OnStopSleep?.Invoke();
    }
    
    private void PlaySleepEndWithDepression()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlaySleepEndWithDepression(0);
        OnStopSleep?.Invoke();
    }
    
    private void PlayEndSleepWithDepressionWhileChangeItem()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlaySleepEndWithDepressionWhileChangeItem();
        OnStopSleep?.Invoke();
    }
    
    private void PlaySleepStartWhileChangeItem()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlayStartWhileChangeItem();
        OnStartSleep?.Invoke();
    }

    private void PlayEndSleepWhileChangeItem()
    {
        _canMove = false;
        SleepAnimationMixer.Instance.PlayEndWhileChangeItem();
        OnStopSleep?.Invoke();
    }

    /// <summary>
    /// Re-reads the window durations from the timing data before each window start, so
    /// WorkActionSystem receives current values, not only those from Start.
    /// </summary>
    private void PlayWorkWindowStart()
    {
        WorkActionSystem.SetWindowStartDuration(AnimationsData.GetDuration(_workWindowStart));
        WorkActionSystem.SetWindowEndDuration(AnimationsData.GetDuration(_workWindowEnd));
        
        _canMove = false;
        _animator.SetTrigger(_workWindow_Start);
        OnStartWorkWindow?.Invoke();
    }

    private void PlayWorkWindowIdle()
    {
        _canMove = false;
        _animator.SetTrigger(_workWindow_Idle);
    }

    private void PlayWorkWindowEnd()
    {
        _canMove = false;
        _animator.SetTrigger(_workWindow_End);
        OnStopWorkWindow?.Invoke();
    }

    /// <summary>
    /// The FMOD event path string must exist in the loaded banks for the pickup sound to play.
    /// </summary>
    private void PlayWorkBox()
    {
        _canMove = false;
        _animator.SetTrigger(_workBox);
        OnStartWorkBox?.Invoke();
        RuntimeManager.PlayOneShot("event:/An_Miniature_PickUp");
    }

    private void PlayWorkTableSitDown()
    {
        _canMove = false;
        _animator.SetTrigger(_workTable_Sit);
    }

    /// <summary>
    /// The table idle loop is driven through the serialized AnimationMixer rather than a trigger,
    /// and OnStartWorkTable is raised only here, not at sit-down.
    /// </summary>
    private void PlayWorkTableIdle()
    {
        _canMove = false;
        _mixer.PlayIdleAnimation();
        OnStartWorkTable?.Invoke();
    }

    private void PlayWorkTableStandUp()
    {
        _canMove = false;
        _animator.SetTrigger(_workTable_Stand);
    }

    /// <summary>
    /// Played by state name through TryPlay, using the same string that serves as its timing key,
    /// rather than by a trigger.
    /// </summary>
    private void PlayWorkTableStandUpBurnOut()
    {
        _canMove = false;
        TryPlay(_burnoutTableStandUp);
    }

    private void PlayWorkTableTakeBrush()
    {
        _canMove = false;
        _animator.SetTrigger(_workTable_TakeBrush);
    }

    private void PlayWorkTablePlaceMiniOnTable()
    {
        _canMove = false;
        _animator.SetTrigger(_workTable_PlaceMiniOnTable);
    }

    /// <summary>
    /// The state name comes from MiniatureAnimationsController and is cross-faded without the
    /// HasState check TryPlay performs.
    /// </summary>
    private void PlayWorkTableStandUpWithMini()
    {
        _canMove = false;
        _animator.CrossFade(
            MiniatureAnimationsController.Instance.GetPlayWorkTableStandUpWithMiniName(), 0);
        // Both this handler and the finish-painting handler raise OnStopWorkTable; the plain
        // stand-up handlers do not.
        OnStopWorkTable?.Invoke();
    }

    private void PlayWorkTableFinishPaintingMini()
    {
        _canMove = false;
        _animator.SetTrigger(_workTabe_FinishPainting);
        OnStopWorkTable?.Invoke();
    }

    private void PlayWorkPhotoPutDownMini()
    {
        _canMove = false;
        // Cross-fades with duration 0, so the switch is instant, and this handler raises no event.
        _animator.CrossFade(
            MiniatureAnimationsController.Instance.GetPlayPhotoPlaceMiniName(),0);
    }

    /// <summary>
    /// The photo animation goes through TakePhotoAnimationMixer while the shutter sound is fired
    /// separately as an FMOD one-shot.
    /// </summary>
    private void PlayWorkPhotoTakePhoto()
    {
        _canMove = false;
        TakePhotoAnimationMixer.Instance.PlayTakePhoto(0f);
        RuntimeManager.PlayOneShot("event:/An_Taking_Photo");
    }

    /// <summary>
    /// State name depends on the facing direction, so after walking left (4) this plays
    /// "Think_start_4".
    /// </summary>
    private void PlayStartThink()
    {
        string trigger = IDLE_START_THINK_PREFIX + _lastDirection;

        _canMove = false;
        _animator.CrossFade(trigger, 0);
        OnStartThink?.Invoke();
    }

    /// <summary>
    /// Reuses _lastDirection, so the stop clip matches the facing direction of the start clip
    /// unless the character walked in between.
    /// </summary>
    private void PlayStopThink()
    {
        string trigger = IDLE_STOP_THINK_PREFIX + _lastDirection;

        _canMove = false;
        _animator.CrossFade(trigger, 0);
        OnStopThink?.Invoke();
    }

    /// <summary>
    /// Same directional naming as think, for example "Sad_start_2" when facing the default
    /// direction, but no event is raised.
    /// </summary>
    private void PlayStartSad()
    {
        string trigger = IDLE_START_SAD_PREFIX + _lastDirection;

        _canMove = false;
        _animator.CrossFade(trigger, 0);
    }

    private void PlayStopSad()
    {
        string trigger = IDLE_STOP_SAD_PREFIX + _lastDirection;

        _canMove = false;
        _animator.CrossFade(trigger, 0);
    }

    /// <summary>
    /// Start and end states are played by literal names that equal their timing keys, and a state
    /// missing from the Animator only logs an error.
    /// </summary>
    private void PlayChipsStart()
    {
        _canMove = false;
        TryPlay("Chips_start");
        OnStartChips?.Invoke();
    }

    private void PlayChipsIdle()
    {
        _canMove = false;
        AnyAnimationMixer.Instance.PlayChips();
    }

    /// <summary>
    /// An interrupted snack raises OnStopChips just as a normal end does, so listeners see a single
    /// stop signal.
    /// </summary>
    private void PlayChipsInterrupt()
    {
        _canMove = false;
        AnyAnimationMixer.Instance.PlayChipsInterrupt();
        OnStopChips?.Invoke();
    }

    private void PlayChipsEnd()
    {
        _canMove = false;
        TryPlay("Chips_end");
        OnStopChips?.Invoke();
    }
    
    private void PlayCoffeStart()
    {
        _canMove = false;
        TryPlay("Coffe_start");
        OnStartCoffe?.Invoke();
    }

    private void PlayCoffeIdle()
    {
        _canMove = false;
        AnyAnimationMixer.Instance.PlayCoffe();
    }

    private void PlayCoffeEnd()
    {
        _canMove = false;
        TryPlay("Coffe_end");
        OnStopCoffe?.Invoke();
    }
    
    private void PlayPushupsStart()
    {
        _canMove = false;
        TryPlay("Pushup_start");
        OnStartPushup?.Invoke();
    }

    /// <summary>
    /// Pushup idle is a single Animator state played directly, and it raises no event.
    /// </summary>
    private void PlayPushupsIdle()
    {
        _canMove = false;
        TryPlay("Pushup_idle");
    }

    private void PlayPushupsEnd()
    {
        _canMove = false;
        TryPlay("Pushup_end");
        OnStopPushup?.Invoke();
    }

    private void PlayReadStart()
    {
        _canMove = false;
        TryPlay("Read_start");
        OnStartRead?.Invoke();
    }

    private void PlayReadIdle()
    {
        _canMove = false;
        AnyAnimationMixer.Instance.PlayRead();
    }

    private void PlayReadEnd()
    {
        _canMove = false;
        TryPlay("Read_end");
        OnStopRead?.Invoke();
    }

    private void PlaySmokeStart()
    {
        _canMove = false;
        TryPlay("Smoke_start");
        OnStartSmoke?.Invoke();
    }

    private void PlaySmokeIdle()
    {
        _canMove = false;
        AnyAnimationMixer.Instance.PlaySmoke();
    }

    private void PlaySmokeEnd()
    {
        _canMove = false;
        TryPlay("Smoke_end");
        OnStopSmoke?.Invoke();
    }

    /// <summary>
    /// Warmup begins at its idle state, so OnStartWarmUp is raised here rather than in a start
    /// handler.
    /// </summary>
    private void PlayWarmupIdle()
    {
        _canMove = false;
        TryPlay("Warmup_idle");
        OnStartWarmUp?.Invoke();
    }

    private void PlayWarmupEnd()
    {
        _canMove = false;
        TryPlay("Warmup_end");
        OnStopWarmUp?.Invoke();
    }

    private void PlayPlantStart()
    {
        _canMove = false;
        TryPlay("Plant_start");
        OnStartPlant?.Invoke();
    }

    private void PlayPlantIdle()
    {
        _canMove = false;
        TryPlay("Plant_idle");
    }

    private void PlayPlantEnd()
    {
        _canMove = false;
        TryPlay("Plant_end");
        OnStopPlant?.Invoke();
    }

    private void PlaySuitcaseIdle()
    {
        _canMove = false;
        TryPlay("Suitcase");
        OnSuitcase?.Invoke();
    }

    /// <summary>
    /// The literal "Kevil" must name a state on layer 0; otherwise TryPlay logs an error and only
    /// the event fires.
    /// </summary>
    private void PlayLookAtKevilIdle()
    {
        _canMove = false;
        TryPlay("Kevil");
        OnLookAtKevil?.Invoke();
    }

    /// <summary>
    /// Entering the depression idle state is what raises OnStartBurnOut, not the burnout flag
    /// itself.
    /// </summary>
    private void PlayDepressionIdle()
    {
        _canMove = false;
        TryPlay("Depression_idle");
        OnStartBurnOut?.Invoke();
    }

    /// <summary>
    /// Plays the state named by the same key whose duration was sent to SleepActionSystem, then
    /// raises OnStopBurnOut.
    /// </summary>
    private void PlayDepressionEnd()
    {
        _canMove = false;
        TryPlay(_endDepression);
        OnStopBurnOut?.Invoke();
    }
}
