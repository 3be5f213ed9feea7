/*
 * Unlocks Steam achievements in response to gameplay events. Start first fills a local set with
 * the achievements Steam already reports as unlocked, then subscribes handlers to events on
 * several singleton systems, and OnDestroy removes the same handlers. Each handler checks its own
 * condition and hands an ID to ActivateAchievement, the single path to Steam, which skips IDs
 * already in the set. Load, called through ILoad, checks the finished-collection goal against
 * saved data. Update offers a key combination that forces one achievement once the final's second
 * part is done.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class AchievementManager : MonoBehaviour, ILoad
{
    /// <summary>
    /// Each ID string is passed unchanged to SteamUserStats, so it has to match the achievement's
    /// API name on Steam exactly, including the digits in "100_is_not_the_limit".
    /// </summary>
    private readonly string _first_click = "first_click";
    private readonly string _new_beginning = "new_beginning";
    private readonly string _unboxing = "unboxing";
    private readonly string _first_hour = "first_hour";
    private readonly string _shopaholic = "shopaholic";
    private readonly string _true_gamer = "true_gamer";
    private readonly string _not_alone = "not_alone";
    private readonly string _becoming_a_master = "becoming_a_master";
    private readonly string _well_read = "well_read";
    private readonly string _high_five = "high_five";
    private readonly string _collector = "collector";
    private readonly string _too_tired = "too_tired";
    private readonly string _tv_addict = "tv_addict";
    private readonly string _bad_habit = "bad_habit";
    private readonly string _for_waha_fans = "for_waha_fans";
    private readonly string _teenager = "teenager";
    private readonly string _man = "man";
    private readonly string _insomnia = "insomnia";
    private readonly string _workaholic = "workaholic";
    private readonly string _master = "master";
    private readonly string _hundred_is_not_the_limit = "100_is_not_the_limit";
    private readonly string _work_life_balance = "work_life_balance";
    private readonly string _no_more_pile_of_shame = "no_more_pile_of_shame";
    private readonly string _final = "final";
    private readonly string _out_of_control = "out_of_control";
    /// <summary>
    /// Threshold shared by the event handler and Load: a count of 24 unlocks the achievement, while
    /// 23 does not.
    /// </summary>
    private const int MAX_MINIATURES_FOR_PILE_OF_SHAME = 24;

    /// <summary>
    /// Serialized, so the inspector value overrides 3. It counts down once per table click made
    /// while smoking and is never reset, so with 3 the third such click unlocks.
    /// </summary>
    [SerializeField] private int _badHabbitCounter = 3;
    
    /// <summary>
    /// Local mirror of unlocked IDs. It is filled from Steam in Start and grows only after a
    /// successful SetAchievement, so handlers can skip Steam calls for IDs already held.
    /// </summary>
    private readonly HashSet<string> _unlockedAchievements = new HashSet<string>();

    private void Start()
    {
        // Runs before any subscription so that handlers fired right away already see earlier
        // unlocks; if Steam is not initialized yet, the set stays empty.
        CacheUnlockedAchievements();
        
        // Some events carry several handlers: table clicks drive first_click and bad_habit, added
        // furniture drives teenager, true_gamer and not_alone, and opened miniatures drive
        // unboxing and for_waha_fans.
        TableButtonWork.Instance.OnClicked += TryActivateFirstClick;
        ActionController.Instance.WorkActionSystem.OnPhotoTakePhoto += TryActivateNewBegining;
        PlayerStatsSystem.Instance.OnChangeCreativity += TryActivateHighFive;
        FurnitureManager.Instance.OnAddItem += TryActivateTeenager;
        FurnitureManager.Instance.OnAddItem += TryActivateTrueGamer;
        MiniaturesSystem.Instance.OnMiniatureOpened += TryActivateUnboxing;
        ActionController.Instance.AnyActionSystem.OnReadIdle += TryActivateWellRead;
        MiniaturePaintSystem.Instance.OnMiniatureFinishedInCollection += TryActivateNoMorePileOfShame;
        BurnOutSystem.Instance.OnBurnOut += TryActivateTooTired;
        TableButtonWork.Instance.OnClicked += TryActivateBadHabit;
        MiniatureSaveSystem.Instance.OnAddMiniatureToShelf += TryActivateCollector;
        FurnitureManager.Instance.OnAddItem += TryActivateNotAlone;
        MiniaturesSystem.Instance.OnMiniatureOpened += TryActivateForWahaFans;
        ActionController.Instance.WatchTVActionSystem.OnGetAchivement += TryActivateTvAddict;
        FinalSystem.Instance.OnActivateSuitcase += TryActivateFinal;
        FinalSystem.Instance.OnFinishKevil += TryActivateOutOfControl;
    }

    private void OnDestroy()
    {
        // Each subscription from Start is removed here through the same singleton instances, so
        // these singletons must still exist when this object is destroyed.
        TableButtonWork.Instance.OnClicked -= TryActivateFirstClick;
        ActionController.Instance.WorkActionSystem.OnPhotoTakePhoto -= TryActivateNewBegining;
        PlayerStatsSystem.Instance.OnChangeCreativity -= TryActivateHighFive;
        FurnitureManager.Instance.OnAddItem -= TryActivateTeenager;
        FurnitureManager.Instance.OnAddItem -= TryActivateTrueGamer;
        MiniaturesSystem.Instance.OnMiniatureOpened -= TryActivateUnboxing;
        ActionController.Instance.AnyActionSystem.OnReadIdle -= TryActivateWellRead;
        MiniaturePaintSystem.Instance.OnMiniatureFinishedInCollection -= TryActivateNoMorePileOfShame;
        BurnOutSystem.Instance.OnBurnOut -= TryActivateTooTired;
        TableButtonWork.Instance.OnClicked -= TryActivateBadHabit;
        MiniatureSaveSystem.Instance.OnAddMiniatureToShelf -= TryActivateCollector;
        FurnitureManager.Instance.OnAddItem -= TryActivateNotAlone;
        MiniaturesSystem.Instance.OnMiniatureOpened -= TryActivateForWahaFans;
        ActionController.Instance.WatchTVActionSystem.OnGetAchivement -= TryActivateTvAddict;
        FinalSystem.Instance.OnActivateSuitcase -= TryActivateFinal;
        FinalSystem.Instance.OnFinishKevil -= TryActivateOutOfControl;
    }

    private void Update()
    {
        // The key check below does nothing until the final's second part is completed.
        if (!FinalSystem.Instance.IsFinalSecondPartCompleted)
        {
            return;
        }
        
        // Requires H to be held down and the 1 key to be pressed in the same frame.
        if (Input.GetKey(KeyCode.H) && Input.GetKeyDown(KeyCode.Alpha1))
        {
            ForceActivateBadHabit();
        }
    }

    private void TryActivateFirstClick()
    {
        ActivateAchievement(_first_click);
    }

    private void TryActivateNewBegining()
    {
        ActivateAchievement(_new_beginning);
    }

    private void TryActivateUnboxing()
    {
        ActivateAchievement(_unboxing);
    }

    private void TryActivateFirstHour()
    {
        ActivateAchievement(_first_hour);
    }

    private void TryActivateShopaholic()
    {
        ActivateAchievement(_shopaholic);
    }

    private void TryActivateTrueGamer()
    {
        // This guard stops the furniture level from being queried on every added item once the
        // achievement is unlocked.
        if (IsContainsInAchievement(_true_gamer))
        {
            return;
        }
        
        // Only a console level of exactly 2 unlocks; a level of 1 or 3 does not.
        if (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Console) == 2)
        {
            ActivateAchievement(_true_gamer);
        }
    }

    private void TryActivateNotAlone()
    {
        if (!FurnitureManager.Instance.HasItem(EHomeItem.Cat))
        {
            return;
        }
        ActivateAchievement(_not_alone);
    }

    private void TryActivateBecomingAMaster()
    {
        ActivateAchievement(_becoming_a_master);
    }

    private void TryActivateWellRead()
    {
        ActivateAchievement(_well_read);
    }

    /// <summary>
    /// Receives the new creativity value: 5 or more unlocks, while 4 returns.
    /// </summary>
    private void TryActivateHighFive(int creativity)
    {
        if (IsContainsInAchievement(_high_five))
        {
            return;
        }
        if (creativity < 5)
        {
            return;
        }
        ActivateAchievement(_high_five);
    }

    private void TryActivateCollector()
    {
        // Reads the saved shelf count each time a miniature is added: 12 unlocks, while 11
        // returns.
        if (MiniatureSaveSystem.Instance.GetSavedMiniaturesCount() < 12)
        {
            return;
        }
        ActivateAchievement(_collector);
    }

    private void TryActivateTooTired()
    {
        ActivateAchievement(_too_tired);
    }

    private void TryActivateTvAddict()
    {
        ActivateAchievement(_tv_addict);
    }

    private void TryActivateBadHabit()
    {
        // Clicks made while not smoking leave the counter untouched.
        if (!ActionController.Instance.AnyActionSystem.IsSmoking)
        {
            return;
        }
        _badHabbitCounter--;
        
        if (_badHabbitCounter > 0)
        {
            return;
        }
        ActivateAchievement(_bad_habit);
        // Clears the smoking state after the unlock attempt, whether or not Steam accepted it.
        ActionController.Instance.AnyActionSystem.RemoveSmoke();
    }

    /// <summary>
    /// Skips both the counter and the smoking check, unlocking bad_habit directly and clearing the
    /// smoke.
    /// </summary>
    private void ForceActivateBadHabit()
    {
        ActivateAchievement(_bad_habit);
        ActionController.Instance.AnyActionSystem.RemoveSmoke();
    }

    private void TryActivateForWahaFans()
    {
        // Checked on every miniature opening; it unlocks only once the spaceMarine_TechnoWarrior3
        // model has been opened.
        if (!MiniaturesSystem.Instance.IsMiniatureOpended(EMiniatureModelType.spaceMarine_TechnoWarrior3))
        {
            return;
        }
        ActivateAchievement(_for_waha_fans);
    }

    private void TryActivateTeenager()
    {
        if (IsContainsInAchievement(_teenager))
        {
            return;
        }

        bool hasWarhammer = FurnitureManager.Instance.HasItem(EHomeItem.Warhammer);
        bool hasStarWars = FurnitureManager.Instance.HasItem(EHomeItem.StarWars);
        bool hasKatana = FurnitureManager.Instance.HasItem(EHomeItem.Katana);
        bool hasTerminator = FurnitureManager.Instance.HasItem(EHomeItem.Terminator);
        // All four items must be owned at the same time. Owning three of four leaves the
        // achievement locked until a later item addition re-runs this check.
        if (hasWarhammer && hasStarWars && hasKatana && hasTerminator)
        {
            ActivateAchievement(_teenager);
        }
    }

    private void TryActivateMan()
    {
        ActivateAchievement(_man);
    }

    private void TryActivateInsomnia()
    {
        ActivateAchievement(_insomnia);
    }

    private void TryActivateWorkaholic()
    {
        ActivateAchievement(_workaholic);
    }
    
    private void TryActivateMaster()
    {
        ActivateAchievement(_master);
    }

    private void TryActivateHundredIsNotTheLimit()
    {
        ActivateAchievement(_hundred_is_not_the_limit);
    }

    private void TryActivateWorkLifeBalance()
    {
        ActivateAchievement(_work_life_balance);
    }

    private void TryActivateNoMorePileOfShame(int count)
    {
        // count is supplied by the event: 24 or more unlocks.
        if (count < MAX_MINIATURES_FOR_PILE_OF_SHAME)
        {
            return;
        }
        ActivateAchievement(_no_more_pile_of_shame);
    }

    private void TryActivateFinal()
    {
        ActivateAchievement(_final);
    }

    private void TryActivateOutOfControl()
    {
        ActivateAchievement(_out_of_control);
    }

    /// <summary>
    /// Single gateway to Steam. The checks run in order: Steam is ready, the ID is non-empty, the
    /// ID is not already cached. On success the stats are stored and the ID is cached. On failure
    /// nothing is cached, so a later event can try again.
    /// </summary>
    private void ActivateAchievement(string achievementId)
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("SteamManager not initialized. Cannot unlock achievement.");
            return;
        }

        if (string.IsNullOrEmpty(achievementId))
        {
            Debug.LogWarning("Achievement ID is null or empty.");
            return;
        }

        if (IsContainsInAchievement(achievementId))
        {
            return;
        }
        
        // SetAchievement only changes the local stats, and StoreStats then sends them to Steam.
        if (SteamUserStats.SetAchievement(achievementId))
        {
            SteamUserStats.StoreStats();
            _unlockedAchievements.Add(achievementId);
            Debug.Log($"Unlocked achievement: {achievementId}");
        }
        else
        {
            Debug.LogWarning($"SetAchievement failed: {achievementId}");
        }
    }
    
    private void CacheUnlockedAchievements()
    {
        _unlockedAchievements.Clear();

        if (!SteamManager.Initialized)
        {
            return;
        }

        // Walks every achievement index Steam defines, resolves each index to its API name and
        // asks whether this user has it.
        uint numAchievements = SteamUserStats.GetNumAchievements();
        for (uint i = 0; i < numAchievements; i++)
        {
            string id = SteamUserStats.GetAchievementName(i);
            bool unlocked;
            SteamUserStats.GetAchievement(id, out unlocked);

            if (unlocked)
            {
                _unlockedAchievements.Add(id);
            }
        }
    }
    
    private bool IsContainsInAchievement(string achievementId)
    {
        // Checks only the local set and does not query Steam.
        if (_unlockedAchievements.Contains(achievementId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks saved data directly, so the goal can unlock after loading even when no finish event
    /// arrives.
    /// </summary>
    public void Load()
    {
        if (MiniatureSaveSystem.Instance.GetSavedMiniaturesCount() < MAX_MINIATURES_FOR_PILE_OF_SHAME)
        {
            return;
        }
        ActivateAchievement(_no_more_pile_of_shame);
    }
}
