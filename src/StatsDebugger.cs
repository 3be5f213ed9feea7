/*
 * Exposes inspector fields holding action, timing and freshness values for the current activity,
 * the next activity and each specific activity, plus a toggle flag, through a static Instance.
 */
using UnityEngine;

public class StatsDebugger : MonoBehaviour
{
    public static StatsDebugger Instance;

    [Tooltip("****H: +5 fresh; **** J: -5 fresh;" +
             "**** 1-0: game speed;" +
             "**** P: pause;****")]
    [SerializeField] private bool _useCheats;
    
    [Header("Now and nex actions")]
    public EPlayerAction nowAction;
    public float remainTime;
    public EPlayerAction nextAction;
    
    [Header("Work")]
    public float lengthWork;
    public float timeWork;
    public float freshWork;
    
    [Header("TV")]
    public float lengthWatchTv;
    public float timeWatchTv;
    public float freshwatchTV;

    [Header("Any")]
    public float lengthAny;
    public float timeAny;
    public float freshAny;
    
    [Header("Sleep")]
    public float timeToFellSleep;
    public float lengthSleep;
    public float freshSleep;
    
    [Header("Day")]
    public float lengthDay;

    /// <summary>
    /// Read-only access to the serialized flag; the tooltip above lists the keys associated with
    /// it.
    /// </summary>
    public bool UseCheats => _useCheats;

    private void Awake()
    {
        // The last instance to run Awake becomes Instance, which stays null until then.
        Instance = this;
    }
}
