using UnityEngine;

/// <summary>
/// Counts down toward finishing the tutorial, and until it is finished makes the work table's
/// button blink a few seconds after the player leaves work. The blink stops when the player goes to
/// work, unless the current action sequence forces work. The counter is written to and read from
/// save data, and a loaded value of zero or less marks the tutorial finished.
/// </summary>
public class Tutorial : MonoBehaviour, ISave, ILoad
{
    public static Tutorial Instance { get; private set; }
    [SerializeField]
    private TableButtonWork _tableButtonWork;
    [SerializeField]
    private float _timeBeforeBlink = 3f;
    [SerializeField]
    private int _counter = 1;
    public bool IsFinished { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        ActionController.Instance.WorkActionSystem.OnTableStandUp += TableStandUpHandler;
        ActionController.Instance.WorkActionSystem.OnFinishWorkAtPhoto += TableStandUpHandler;
        ActionController.Instance.WorkActionSystem.OnExecuteWork += GoToWorkHandler;
        ActionController.Instance.WorkActionSystem.OnReadyWorkAtBox += GoToWorkHandler;
    }
    private void OnDestroy()
    {
        ActionController.Instance.WorkActionSystem.OnTableStandUp -= TableStandUpHandler;
        ActionController.Instance.WorkActionSystem.OnFinishWorkAtPhoto -= TableStandUpHandler;
        ActionController.Instance.WorkActionSystem.OnExecuteWork -= GoToWorkHandler;
        ActionController.Instance.WorkActionSystem.OnReadyWorkAtBox -= GoToWorkHandler;
    }
    private void TableStandUpHandler()
    {
        if (IsFinished)
            return;

        // Invoke schedules TryStartBlink by name after the delay. The checks run again when it
        // fires, because the player may have started working in the meantime.
        Invoke(nameof(TryStartBlink), _timeBeforeBlink);
    }
    public void TryStartBlink()
    {
        if (IsFinished)
            return;

        if (ActionController.Instance.GetCurrentStartedAction() == EPlayerAction.work)
            return;

        _tableButtonWork.StartBlink();
    }
    private void GoToWorkHandler()
    {
        if (IsFinished)
            return;

        // During a forced-work sequence the blink is left running.
        if (ActionSequenceController.Instance.CurrentActionSequence.isForcedWork)
            return;

        _tableButtonWork.StopBlink(true);
    }

    public void TryFinishTutorial()
    {
        if (IsFinished)
            return;

        // Each call lowers the counter by one. For example, starting at 2, the first call leaves 1
        // and the second call finishes.
        _counter--;

        if (_counter > 0)
            return;

        IsFinished = true;
    }

    public void Save()
    {
        SaveSystem.Data.tutorialCounter = _counter;
    }
    public void Load()
    {
        _counter = SaveSystem.Data.tutorialCounter;

        // IsFinished is only ever set to true here; a positive saved counter leaves it unchanged.
        if (_counter > 0)
            return;

        IsFinished = true;
    }
}
