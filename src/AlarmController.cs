/*
 * Rings an alarm clock that pushes the character back to work. Once the clock item is bought, a
 * countdown runs; when it reaches zero, the code waits until the character is lazy, not already
 * working and not blocked. It then forces work, plays the clock animation and sound, and restarts
 * the countdown. Furniture purchase events and Load set the countdown length from the clock's
 * level, and each work-table button click restarts the countdown from full. Update decrements the
 * shared _currentTime that the async wait polls, and Block/Unblock pause both the countdown and
 * the final ring.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using FMODUnity;
using UnityEngine;
using DG.Tweening;

public class AlarmController : MonoBehaviour, ILoad
{
    /// <summary>
    /// Countdown lengths in seconds, one for clock level 0 and one for any higher level;
    /// ActivateAlarmAtFirstTime copies one of them into _timerAlarm.
    /// </summary>
    [SerializeField] private float _timerFirstAlarm = 600;
    [SerializeField] private float _timerSecondAlarm = 300;
    [SerializeField] private BaseInfoFreshSliderController _baseInfoFreshSliderController;
    [SerializeField] private AlarmAnimationController _alarmAnimationControllerFirst;
    [SerializeField] private AlarmAnimationController _alarmAnimationControllerSecond;

    private float _timerAlarm;
    private float _currentTime;
    /// <summary>
    /// True only while the countdown runs; Update decrements _currentTime only while this is set
    /// and _isBlocked is clear.
    /// </summary>
    private bool _isPlayingTimer;
    /// <summary>
    /// Set by Abort, so a wait chain that resumes after being replaced stops before ringing.
    /// </summary>
    private bool _isAborted;
    private CancellationTokenSource _cancellationTokenSource;
    private bool _isClockBought;
    private bool _isBlocked;

    private void Start()
    {
        FurnitureManager.Instance.OnAddCurrentItem += ActivateAlarmAtFirstTime;
        TableButtonWork.Instance.OnClicked += TryStartWork;
    }

    private void OnDestroy()
    {
        FurnitureManager.Instance.OnAddCurrentItem -= ActivateAlarmAtFirstTime;
        TableButtonWork.Instance.OnClicked -= TryStartWork;
        // Cancels any pending wait chain so it does not outlive the component.
        Abort();
    }

    private void Update()
    {
        if (_isBlocked) return;
        if (!_isPlayingTimer) return;
        _currentTime -= Time.deltaTime;
    }

    /// <summary>
    /// Clicking the work-table button also lands here, so each click restarts the countdown from
    /// the full _timerAlarm; nothing happens until the clock is bought.
    /// </summary>
    private async void TryStartWork()
    {
        if (!_isClockBought) return;
        
        // Cancels the previous chain first so only one countdown waits at a time; the cancelled
        // wait throws OperationCanceledException, which ends in the empty catch below.
        Abort();
        _cancellationTokenSource = new CancellationTokenSource();
        _currentTime = _timerAlarm;
        _isPlayingTimer = true;
        _isAborted = false;

        try
        {
            // The steps run in order: countdown at zero, character lazy, no work action already
            // running, alarm not blocked. With _timerAlarm 300, the first wait polls each frame
            // until 300 s of unblocked time have passed.
            await UniTask.WaitUntil(IsTimeOver, cancellationToken: _cancellationTokenSource.Token);
            // The countdown is over, so Update stops decrementing while the later conditions are
            // awaited.
            _isPlayingTimer = false;
            if (_isAborted) return;
            await UniTask.WaitUntil(IsLazy, cancellationToken: _cancellationTokenSource.Token);
            if (_isAborted) return;
            await UniTask.WaitUntil(CanGoWork, cancellationToken: _cancellationTokenSource.Token);
            if (_isAborted) return;
            await UniTask.WaitUntil(() => _isBlocked == false,  cancellationToken: _cancellationTokenSource.Token);
            if (_isAborted) return;
            PlayAlarm();
        }
        catch
        {
        }
    }

    private void Abort()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
        _isAborted = true;
    }

    private bool IsTimeOver()
    {
        return _currentTime <= 0;
    }

    private bool IsLazy()
    {
        return _baseInfoFreshSliderController.IsLazy;
    }

    private bool CanGoWork()
    {
        if (ActionController.Instance.GetCurrentStartedAction() == EPlayerAction.work)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Forces work, plays the level's animation and sound, then calls TryStartWork to start the
    /// next countdown, so the alarm repeats while the clock is owned.
    /// </summary>
    private void PlayAlarm()
    {
        WorkButtonController.Instance.ForceWorkFromLoad();
        PlayAnimation();
        RuntimeManager.PlayOneShot("event:/An_AlarmClock");
        TryStartWork();
    }

    private void PlayAnimation()
    {
        // Level 0 uses the first animator and level 1 the second; any other level plays no
        // animation.
        switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Alarm))
        {
            case 0:
                PlayFirstAnimation();
                break;
            case 1:
                PlaySecondAnimation();
                break;
        }
    }

    private void PlayFirstAnimation()
    {
        _alarmAnimationControllerFirst.PlayAnimation();
    }

    private void PlaySecondAnimation()
    {
        _alarmAnimationControllerSecond.PlayAnimation();
    }


    /// <summary>
    /// Called for every added furniture item and from Load; only the Alarm item is handled.
    /// </summary>
    private void ActivateAlarmAtFirstTime(EHomeItem homeItem, int level)
    {
        if (homeItem != EHomeItem.Alarm) return;

        // With the default values, level 0 gives 600 s and level 1 or higher gives 300 s.
        _timerAlarm = level == 0 ? _timerFirstAlarm : _timerSecondAlarm;

        if (!_isClockBought)
        {
            _isClockBought = true;
            TryStartWork();
        }
        else
        {
            // On an upgrade, a running countdown restarts only if its remaining time exceeds the
            // new length: 450 s left with a new 300 s timer restarts at 300, while 200 s left
            // keeps running.
            if (_isPlayingTimer && _currentTime > _timerAlarm)
            {
                TryStartWork();
            }
        }
    }

    /// <summary>
    /// Pauses the countdown in Update and holds the last wait step, so an alarm that is due rings
    /// only after Unblock.
    /// </summary>
    public void Block()
    {
        _isBlocked = true;
    }

    public void Unblock()
    {
        _isBlocked = false;
    }

    /// <summary>
    /// Restores the alarm from saved furniture; since _isClockBought starts false, this marks the
    /// clock bought and starts a fresh countdown of the level's length.
    /// </summary>
    public void Load()
    {
        if (!FurnitureManager.Instance.HasItem(EHomeItem.Alarm))
        {
            return;
        }

        int level = FurnitureManager.Instance.GetItemsLevel(EHomeItem.Alarm);
        ActivateAlarmAtFirstTime(EHomeItem.Alarm, level);
    }
}
