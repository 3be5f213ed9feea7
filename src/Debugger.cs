/*
 * Debug overlay. On every SaveSystem save it shows a pulsing label that hides itself two seconds
 * later. While StatsDebugger.UseCheats is true, P toggles a pause through Time.timeScale, and the
 * digit keys set game speed from 1 to 10. _currentTimeScale remembers the last chosen speed so
 * that unpausing restores it. Fresh values are passed on to a fill bar.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour
{
    /// <summary>
    /// Every Awake overwrites this, so the last instance to wake becomes Instance.
    /// </summary>
    public static Debugger Instance { get; private set; }
    private StatsDebugger StatsDebugger => StatsDebugger.Instance;

    /// <summary>
    /// Starts at 1 and changes only on digit keys, so unpausing returns to the last picked speed.
    /// </summary>
    private float _currentTimeScale = 1;
    
    [SerializeField]
    private TextMeshProUGUI _saving;

    [SerializeField]
    private ActionController _actionController;

    [SerializeField]
    private FillupUi _fresh;

    [SerializeField]
    private Button _eat;

    [SerializeField]
    private Button _sleep;

    [SerializeField]
    private Button _watchTv;

    [SerializeField]
    private Button _any;

    private bool _isPaused;
    private Tween _savingTween;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SetPaused(false);

        // SaveSystem.Instance is dereferenced here, so it has to be set by the time Start runs.
        SaveSystem.Instance.OnSave += Instance_OnSave;
    }

    private void OnDestroy()
    {
        SaveSystem.Instance.OnSave -= Instance_OnSave;
    }

    private void Instance_OnSave()
    {
        // A save within two seconds of the last one restarts the label's pulse and its timer.
        _savingTween?.Kill();
        CancelInvoke(nameof(HideSaving));
        _saving.gameObject.SetActive(true);
        // The scale is reset before the new pulse so it always grows from 1, not from halfway
        // through an old loop.
        _saving.transform.localScale = Vector3.one;
        // Endless yoyo between 1 and 1.1, each leg lasting 0.5 s, so one full pulse takes 1 s.
        _savingTween = _saving.transform.DOScale(1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

        Invoke(nameof(HideSaving), 2);
    }

    private void HideSaving()
    {
        _savingTween?.Kill(true);
        // The scale is forced back to 1 after the kill so the next save starts from normal size.
        _saving.transform.localScale = Vector3.one;
        _saving.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Without cheats the whole method is skipped, including the pause and speed keys.
        if(StatsDebugger.UseCheats == false)
        {
            return;
        }

        ShowMiniatureReadyProcent();

        if (Input.GetKeyDown(KeyCode.P))
        {
            // Pause state is read from Time.timeScale, not from _isPaused, so P also resumes a
            // timeScale of 0 set elsewhere.
            if (Mathf.Approximately(Time.timeScale, 0.0f))
            {
                Time.timeScale = _currentTimeScale;
                SetPaused(false);
            }
            else
            {
                Time.timeScale = 0.0f;
                SetPaused(true);
            }
        }

        // While paused, digit keys are ignored, so the speed can't be changed until P is pressed
        // again.
        if (_isPaused == true)
        {
            return;
        }

        // Else-if chain: if several digits go down in one frame, only the first in order 1…9, 0 is
        // applied.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            Time.timeScale = 1;
            _currentTimeScale = 1;
            SetTimeMultiplier("1x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            Time.timeScale = 2;
            _currentTimeScale = 2;
            SetTimeMultiplier("2x");

        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Time.timeScale = 3;
            _currentTimeScale = 3;
            SetTimeMultiplier("3x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            Time.timeScale = 4;
            _currentTimeScale = 4;
            SetTimeMultiplier("4x");

        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            Time.timeScale = 5;
            _currentTimeScale = 5;
            SetTimeMultiplier("5x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            Time.timeScale = 6;
            _currentTimeScale = 6;
            SetTimeMultiplier("6x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            Time.timeScale = 7;
            _currentTimeScale = 7;
            SetTimeMultiplier("7x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            Time.timeScale = 8;
            _currentTimeScale = 8;
            SetTimeMultiplier("8x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            Time.timeScale = 9;
            _currentTimeScale = 9;
            SetTimeMultiplier("9x");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            // The 0 key stands for 10x.
            Time.timeScale = 10;
            _currentTimeScale = 10;
            SetTimeMultiplier("10x");
        }
    }

    private void ShowMiniatureReadyProcent()
    {
    }

    private void ChangeCreativityHandler(int value)
    {
    }

    private void ChangeRestHandler(float value)
    {
    }

    private void ChangeMoneyHandler(float value)
    {
    }

    private void TimeChangeHdandler(string time) 
    {
        
    }

    public void SetCurrentAction(string action)
    {
    }

    public void SetPaused(bool value)
    {
        _isPaused = value;
    }

    public void SetTimeMultiplier(string multiplier)
    {
    }

    public void SetFreshValue(float max, float value)
    {
        // A max of 0 or below is handled by the fill bar, which shows empty.
        _fresh.SetValue(max, value);
    }

    public void SetCurrentActiveActionThatAffectsFresh(EPlayerAction playerAction)
    {
    }
}
