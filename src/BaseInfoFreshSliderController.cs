/*
 * Extends the base slider into a freshness indicator with four looks: default, burnout, lazy and
 * freedom. Each look sets the colours, icon, name text and whether the number or the lazy image
 * shows. Default, burnout and lazy also set the avatar. BurnOutSystem events drive burnout:
 * starting it records the remaining time, time changes map onto that span, and the end switches to
 * default and starts a coroutine that counts the bar up. While that coroutine runs, _isBlock locks
 * out ordinary updates. The overridden SetValue picks a state from the percent, forced work and
 * the final flag, and localization changes re-read the current state's name.
 */
using System.Collections;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseInfoFreshSliderController : BaseInfoSliderController {
    [SerializeField] private Image           _icon;
    [SerializeField] private Image           _avatar;
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private TextMeshProUGUI _percent;
    [SerializeField] private float           _timeToSetFreshTo = 5f;

    [Header("Fresh")]
    [SerializeField] private Sprite _freshSprite;
    [SerializeField] private Sprite _normalAvatarSprite;
    [SerializeField] private string _freshName;
    [SerializeField] private Color  _freshColor;


    [Header("Burnout")]
    [SerializeField] private Sprite _burnoutSprite;
    [SerializeField] private Sprite _burnoutAvatarSprite;
    [SerializeField] private string _burnoutName;
    [SerializeField] private Color  _burnoutColor;

    [Header("Lazy")]
    [SerializeField] private Sprite _lazySprite;
    [SerializeField] private Sprite _lazyAvatarSprite;
    [SerializeField] private Image  _lazyPercentImage;
    [SerializeField] private string _lazyName;
    [SerializeField] private Color  _lazyColor;

    [Header("Lazy")]
    [SerializeField] private Sprite _freedomSprite;
    [SerializeField] private string _freedomName;
    [SerializeField] private Color  _freedomColor;

    public bool IsBurnout      { get; private set; }
    public bool IsLazy         { get; private set; }
    public bool IsDefaultFresh { get; private set; }
    /// <summary>
    /// Read live from the sleep action system each time it is checked.
    /// </summary>
    public bool IsInSleepWhileBurnOut => ActionController.Instance.SleepActionSystem.IsInSleepWhileBurnOut;

    /// <summary>
    /// True from EndBurnout until FreshIncrease finishes. While it is set, SetValue ignores every
    /// call except the final-completed case.
    /// </summary>
    private bool  _isBlock         = false;
    /// <summary>
    /// The burnout time left, captured when burnout starts. It is the denominator for later
    /// time-change updates.
    /// </summary>
    private float _timeForBurnout = 0f;

    public override void Init() {
        BurnOutSystem.Instance.OnBurnOut           += StartBurnOut;
        BurnOutSystem.Instance.OnBurnOutReadyToEnd += EndBurnoutHandler;
        BurnOutSystem.Instance.OnBurnoutTimeChanged += BurnoutTimeChangedHandler;
        
        LocalizationManager.OnLocalizationChanged += LocalizeFresh;
    }

    private void OnDestroy() {
        BurnOutSystem.Instance.OnBurnOut           -= StartBurnOut;
        BurnOutSystem.Instance.OnBurnOutReadyToEnd -= EndBurnoutHandler;
        BurnOutSystem.Instance.OnBurnoutTimeChanged -= BurnoutTimeChangedHandler;
        
        LocalizationManager.OnLocalizationChanged -= LocalizeFresh;
    }

    private void BurnoutTimeChangedHandler(float time) {
        // Shows the remaining burnout as a share of the starting span. A start of 60 with 30 left
        // gives 50.
        SetValue(Mathf.FloorToInt(time / _timeForBurnout * 100));
    }

    private void EndBurnoutHandler() {
        // The default look is applied first, which clears IsBurnout. EndBurnout then blocks
        // updates while the bar refills.
        StartFreshDefault();
        EndBurnout();
    }

    private void StartFreshDefault() {
        // The guard makes repeat calls cheap. SetValue calls this on every ordinary update, and
        // only the first call after another state redoes sprites and text.
        if (IsDefaultFresh) {
            return;
        }

        IsDefaultFresh = true;
        IsLazy         = false;
        IsBurnout      = false;

        _percent.gameObject.SetActive(true);
        _lazyPercentImage.gameObject.SetActive(false);

        _slider.color       = _freshColor;
        _icon.color         = _freshColor;
        _name.color         = _freshColor;

        _icon.sprite   = _freshSprite;
        _avatar.sprite = _normalAvatarSprite;

        LocalizationManager.Read();
        _name.text     = LocalizationManager.Localize(_freshName);
    }

    private void StartBurnOut() {
        // IsLazy is not cleared here. SetValue tests IsBurnout before IsLazy, so burnout values
        // still reach the bar.
        IsBurnout      = true;
        IsDefaultFresh = false;

        _timeForBurnout = BurnOutSystem.Instance.CurrentBurnoutTimeLeft;

        _percent.gameObject.SetActive(true);
        _lazyPercentImage.gameObject.SetActive(false);

        _slider.color       = _burnoutColor;
        _icon.color         = _burnoutColor;
        _name.color         = _burnoutColor;

        _icon.sprite   = _burnoutSprite;
        _avatar.sprite = _burnoutAvatarSprite;

        LocalizationManager.Read();
        _name.text     = LocalizationManager.Localize(_burnoutName);

        // Calls base directly so the override's state logic is skipped, starting the burnout bar
        // full.
        base.SetValue(100);
    }

    private void StartLazy() {
        if (IsLazy) {
            return;
        }
        IsLazy         = true;
        IsDefaultFresh = false;

        // The lazy bar is pinned full through base, bypassing the override.
        base.SetValue(100);

        _percent.gameObject.SetActive(false);
        _lazyPercentImage.gameObject.SetActive(true);

        _slider.color = _lazyColor;
        _icon.color   = _lazyColor;
        _name.color   = _lazyColor;

        _icon.sprite   = _lazySprite;
        _avatar.sprite = _lazyAvatarSprite;

        LocalizationManager.Read();
        _name.text     = LocalizationManager.Localize(_lazyName);
    }

    public void StartFreedom() {
        IsLazy         = false;
        IsDefaultFresh = false;

        base.SetValue(100);

        _percent.gameObject.SetActive(false);
        _lazyPercentImage.gameObject.SetActive(true);

        _slider.color = _freedomColor;
        _icon.color   = _freedomColor;
        _name.color   = _freedomColor;

        _icon.sprite = _freedomSprite;

        LocalizationManager.Read();
        _name.text     = LocalizationManager.Localize(_freedomName);
    }

    /// <summary>
    /// Counts the bar from 0 up to endValue, one percent per step, waiting time / endValue seconds
    /// between steps. For example, 5 seconds and 50 gives 0.1 s steps and reaches 50. A fractional
    /// endValue such as 50.7 stops at 50 but keeps the 50.7-based interval. With an endValue below
    /// 1 the loop never runs and only the unblock happens.
    /// </summary>
    private IEnumerator FreshIncrease(float time, float endValue) {
        int currentFresh = 0;
        var stepInterval = time / endValue;
        var endValueInt  = (int)endValue;

        while (currentFresh < endValueInt) {
            yield return new WaitForSeconds(stepInterval);
            // Calls base directly because the override would discard the value while _isBlock is
            // set.
            base.SetValue(++currentFresh);
        }

        // Unblocking lets ordinary SetValue calls drive the bar again.
        _isBlock = false;
    }

    private void EndBurnout() {
        // Set before the coroutine starts, so no outside update slips in between.
        _isBlock = true;

        // The refill lasts as long as the post-burnout sleep when sleeping; otherwise it uses the
        // configured _timeToSetFreshTo.
        if (IsInSleepWhileBurnOut) {
            var timeCount = BurnOutSystem.Instance.TimeToSleepWhileBurnoutIsEnded;
            // Hosted on the shared CoroutineHandler, so the coroutine's lifetime follows that
            // object rather than this one.
            CoroutineHandler.Instance.StartCoroutine(FreshIncrease(timeCount,
                                                                   BurnOutSystem.Instance.AddFreshAfterBurnout));
        }
        else {
            CoroutineHandler.Instance.StartCoroutine(FreshIncrease(_timeToSetFreshTo,
                                                                   BurnOutSystem.Instance.AddFreshAfterBurnout));
        }
    }

    public override void SetValue(int percent) {
        // The final state overrides everything, including a running refill, and keeps the bar
        // full.
        if (FinalSystem.Instance.IsFinalSecondPartCompleted) {
            base.SetValue(100);
            return;
        }
        
        if (_isBlock) {
            return;
        }

        // During burnout, values go straight to the bar with no state change.
        if (IsBurnout) {
            base.SetValue(percent);
            return;
        }

        // A full 100 outside forced work switches to lazy. Forced work forces the default look for
        // any value. Once lazy, lower values without forced work leave it lazy, because nothing on
        // this path clears IsLazy.
        if (percent == 100 && !ActionSequenceController.Instance.IsForcedWork) {
            StartLazy();
        }
        else if (ActionSequenceController.Instance.IsForcedWork) {
            StartFreshDefault();
        }

        if (IsLazy) {
            return;
        }

        base.SetValue(percent);
        // Normally a no-op thanks to the guard. It brings back the default look after a state that
        // cleared IsDefaultFresh, such as freedom.
        StartFreshDefault();
    }

    /// <summary>
    /// The checks run in order and later matches overwrite earlier ones. If both IsLazy and
    /// IsBurnout are set, the burnout name wins.
    /// </summary>
    public void LocalizeFresh() {
        Debug.LogWarning("LocalizeFresh");
        LocalizationManager.Read();
        if (IsDefaultFresh) {
            _name.text     = LocalizationManager.Localize(_freshName);   
        }

        if (IsLazy) {
            _name.text     = LocalizationManager.Localize(_lazyName);   
        }
        
        if (IsBurnout) {
            _name.text     = LocalizationManager.Localize(_burnoutName);   
        }

        // StartFreedom clears the fresh and lazy looks and may leave IsBurnout set.
        if (FinalSystem.Instance.IsFinalSecondPartCompleted && !IsDefaultFresh && !IsLazy) {
            _name.text     = LocalizationManager.Localize(_freedomName);
        }
    }
}
