/*
 * Pops up a pulsing badge whenever the player's creativity reaches the threshold of a pack group
 * not yet announced. It hides the badge when the miniature menu panel opens. The pending
 * thresholds shrink as they fire, and they are saved and loaded so each one is announced once.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class NewGroupOpenNotifier : MonoBehaviour, ISave, ILoad
{
    [SerializeField] private GameObject _notifier;

    [SerializeField] private float appearScaleFrom = 0.3f;   
    [SerializeField] private float appearScaleTo = 1.1f;
    [SerializeField] private float idleMinScale = 1f;      
    [SerializeField] private float idleMaxScale = 1.1f;    
    [SerializeField] private float animationDuration = 0.3f;
    
    [SerializeField] private ShowPanelAnimation _miniatureMeneAnimation;

    private List<int> _minCreativity = new();
    private Tween _idleTween;

    private SO_MiniaturesData MiniaturesConfig => GameItemsDatabase.Instance.GetMiniaturesData();

    private void Start()
    {
        _miniatureMeneAnimation.OnOpened += HideNotifier;
        // The first threshold in the list is dropped, so it never triggers the badge; this expects
        // the list to hold at least one entry.
        _minCreativity = MiniaturesConfig.GetCreativityListForAllPacks();
        _minCreativity.RemoveAt(0);
        PlayerStatsSystem.Instance.OnChangeCreativity += TryShowNotifier;
    }

    private void OnDestroy()
    {
        _miniatureMeneAnimation.OnOpened -= HideNotifier;
        PlayerStatsSystem.Instance.OnChangeCreativity -= TryShowNotifier;
    }

    private void TryShowNotifier(int creativity)
    {
        var isShow = false;

        // Walks backwards so that RemoveAt does not shift entries not yet checked. For thresholds
        // [100, 250, 500] and creativity 300, it removes 250 and then 100, leaves [500], and shows
        // the badge once.
        for (int i = _minCreativity.Count - 1; i >= 0; i--)
        {
            if (creativity >= _minCreativity[i])
            {
                _minCreativity.RemoveAt(i);
                isShow = true;
            }
        }
        
        if (isShow)
        {
            ShowNotifier();
        }
    }

    private void HideNotifier()
    {
        // The idle loop is killed first so that it does not fight the shrink.
        _idleTween?.Kill();

        _notifier.transform
            .DOScale(appearScaleFrom, animationDuration)
            .OnComplete(() => { _notifier.SetActive(false); });
    }

    private void ShowNotifier()
    {
        _notifier.SetActive(true);
        _notifier.transform.localScale = Vector3.one * appearScaleFrom;

        
        // With the defaults the scale grows from 0.3 to 1.1 over 0.3 s, eases back to 1 over 0.15
        // s, and then starts the idle pulse.
        _notifier.transform
            .DOScale(appearScaleTo, animationDuration)
            .OnComplete(() =>
            {
                _notifier.transform
                    .DOScale(Vector3.one, 0.15f)
                    .OnComplete(StartIdleAnimation);
            });
    }

    private void StartIdleAnimation()
    {
        // Yoyo between scale 1 and idleMaxScale; with the defaults it pulses 1 to 1.1 every 0.6 s.
        // A second show replaces the loop its first one started.
        _idleTween?.Kill();
        _idleTween = _notifier.transform
            .DOScale(idleMaxScale, 0.6f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
    }
    
    public void Save()
    {
        // Stores only the thresholds still pending, so groups already announced stay silent after
        // a load.
        SaveSystem.Data.notifierCreativityList = _minCreativity;
    }

    public void Load()
    {
        _minCreativity = SaveSystem.Data.notifierCreativityList;
    }
}
