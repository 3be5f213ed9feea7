/*
 * Takes one miniature through pick-up, painting and the choice to sell or save it.
 * PickUpNewMiniature builds a PaintingMiniature from the type MiniaturesSystem marks as selected.
 * Paint advances it until ReadyPercent reaches 100, and FinishPaitnMiniature then moves it into
 * CurrentReadyMiniature. When the photo work action finishes, an async timer auto-saves a kevil
 * figure or auto-sells any other, unless the player has already sold or saved it. Paint time is
 * recomputed from creativity at pick-up and on each creativity change. Save and Load pass the
 * collection, the work in progress and the counters through SaveSystem.Data.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using FMODUnity;
using UnityEngine;

public class MiniaturePaintSystem : MonoBehaviour, ISave, ILoad
{
    /// <summary>
    /// Set in Awake. Start and OnDestroy dereference ActionController.Instance and
    /// PlayerStatsSystem.Instance, so those must be set by then.
    /// </summary>
    public static MiniaturePaintSystem Instance;

    /// <summary>
    /// The arguments are the auto-action delay in seconds and whether the type is already
    /// collected. The kevil branch always passes false.
    /// </summary>
    public event Action<int, bool> OnMiniatureReadyToSellOrSave;
    public event Action OnKevilReadyToSave;
    public event Action OnKevilAutoSave;
    public event Action OnMiniatureSold;
    public event Action<bool> OnMiniatureAutoSold;
    public event Action<int> OnMiniatureSaved;
    public event Action OnMiniatureSelected;

    public event Action OnMiniatureFinished;
    public event Action OnFinalMiniatureSaved;
    public event Action<EMiniatureModelType> OnCurrentMiniatureFinished;
    public event Action<int> OnMiniatureFinishedInCollection;
    public event Action<float> OnPaint;
    public event Action<float> OnPaintFromLoad;

    private SO_MiniaturesData MiniaturesDataConfig => GameItemsDatabase.Instance.GetMiniaturesData();

    /// <summary>
    /// Holds the figure being painted and is null between finishing one and picking up the next.
    /// CurrentReadyMiniature holds the finished figure until it is sold or saved; null there means
    /// there is nothing to sell or save.
    /// </summary>
    public PaintingMiniature CurrentMiniatureAtWork { get; private set; }
    public PaintingMiniature CurrentReadyMiniature { get; private set; }
    /// <summary>
    /// SaveMiniature adds at most one entry per type. SaveKevil adds kevil without the duplicate or
    /// shelf checks.
    /// </summary>
    public List<SavedMiniature> SavedMiniatures { get; private set; } = new List<SavedMiniature>();
    public MiniatureData CurrentMiniatureData { get; private set; }

    public int MaxMiniatureLevel { get; private set; } = 0;

    public bool IsInProgress { get; private set; }

    public int PaintedMiniaturesCounter { get; private set; }

    /// <summary>
    /// Holds the distinct types ever finished; its count goes to OnMiniatureFinishedInCollection.
    /// Unlike PaintedMiniaturesCounter, finishing the same type again does not raise it.
    /// </summary>
    private HashSet<EMiniatureModelType> _paintedMiniatures = new HashSet<EMiniatureModelType>();

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Both subscriptions are removed in OnDestroy. The photo handler starts the auto sell or
        // save timer, and the creativity handler rescales the paint time.
        ActionController.Instance.WorkActionSystem.OnFinishWorkAtPhoto += OnFinishWorkAtPhotoHandle;
        PlayerStatsSystem.Instance.OnChangeCreativity += UpdateTimeToPaintHandler;
    }
    
    private void OnDestroy()
    {
        ActionController.Instance.WorkActionSystem.OnFinishWorkAtPhoto -= OnFinishWorkAtPhotoHandle;
        PlayerStatsSystem.Instance.OnChangeCreativity -= UpdateTimeToPaintHandler;
    }

    private void OnFinishWorkAtPhotoHandle()
    {
        // Precondition: a finished figure must be ready. CurrentReadyMiniature is read here for
        // the collection check, before SellMiniatureWithTimer does its own null test.
        SellMiniatureWithTimer(IsContainsSameType(CurrentReadyMiniature.MiniatureModelType));
    }

    /// <summary>
    /// Uses the type MiniaturesSystem marks as selected and builds the painting state from its
    /// config. It then applies the creativity-adjusted paint time at once, so a new figure starts
    /// at the current speed.
    /// </summary>
    private PaintingMiniature GetMiniature(out MiniatureData miniatureData)
    {
        miniatureData = MiniaturesSystem.Instance.GetMiniatureToPaint();
        
        PaintingMiniature paintingMiniature = new PaintingMiniature(miniatureData.miniatureModelType, miniatureData.level, miniatureData.sellCost, miniatureData.creativityIfSave, miniatureData.defaultSpeed);
        
        paintingMiniature.UpdateModifiedTimeToPaint(GetUpdatedTimeToPaint(miniatureData.miniatureModelType));

        return paintingMiniature;
    }

    /// <summary>
    /// The type is captured before CurrentMiniatureAtWork is cleared, and the ready slot is filled
    /// before the events fire, so listeners can read CurrentReadyMiniature. Setting IsInProgress to
    /// false lets PickUpNewMiniature start another figure.
    /// </summary>
    private void FinishPaitnMiniature()
    {
        EMiniatureModelType miniatureType = CurrentMiniatureAtWork.MiniatureModelType;
        CurrentReadyMiniature = CurrentMiniatureAtWork;
        _paintedMiniatures.Add(CurrentReadyMiniature.MiniatureModelType);
        CurrentMiniatureAtWork = null;
        IsInProgress = false;
        PaintedMiniaturesCounter++;
        OnMiniatureFinished?.Invoke();
        OnCurrentMiniatureFinished?.Invoke(miniatureType);
        OnMiniatureFinishedInCollection?.Invoke(_paintedMiniatures.Count);
    }
    
    /// <summary>
    /// Fire-and-forget. Nothing cancels the wait, so the auto action runs only if the same figure
    /// is still the ready one; a figure the player already sold or saved, or one finished since,
    /// is left alone.
    /// </summary>
    private async void SellMiniatureWithTimer(bool isAlreadyInCollection)
    {
        PaintingMiniature readyMiniature = CurrentReadyMiniature;
        // A kevil figure never goes on the shelf and is never auto-sold. After the plain
        // autoSellTime it is auto-saved instead.
        if (CurrentReadyMiniature != null && CurrentReadyMiniature.MiniatureModelType == EMiniatureModelType.kevil)
        {
            int sellTime = GameItemsDatabase.Instance.GetMiniaturesData().autoSellTime;
            OnKevilReadyToSave?.Invoke();
            OnMiniatureReadyToSellOrSave?.Invoke(sellTime, false);
            await WaitForSecondsAsync(sellTime);
            if (CurrentReadyMiniature != readyMiniature) return;
            SaveKevil();
            OnKevilAutoSave?.Invoke();
        }
        else
        {
            bool hasPlace = MiniatureSaveSystem.Instance.HasPlace();
            // If the type is already collected or no shelf place is free, the figure cannot be
            // saved, so the autoSellTimeIfAlreadyHasInCollection delay applies. For example, a new
            // type with a free place waits autoSellTime. The UI event gets only
            // isAlreadyInCollection, not hasPlace.
            int sellTime = isAlreadyInCollection || !hasPlace
                ? GameItemsDatabase.Instance.GetMiniaturesData().autoSellTimeIfAlreadyHasInCollection
                : GameItemsDatabase.Instance.GetMiniaturesData().autoSellTime;
            OnMiniatureReadyToSellOrSave?.Invoke(sellTime, isAlreadyInCollection);
            await WaitForSecondsAsync(sellTime);
            if (CurrentReadyMiniature != readyMiniature) return;
            // isAutoSell is true here, which adds the one-second pause in SellMiniature.
            SellMiniature(true, isAlreadyInCollection);
        }
    }
    
    /// <summary>
    /// Adds up scaled frame deltas during Update, so while Time.timeScale is zero the wait does not
    /// advance. Zero or negative seconds return at once. The last frame can overshoot: 3 seconds at
    /// 0.4-second frames ends at 3.2.
    /// </summary>
    private async UniTask WaitForSecondsAsync(float seconds, Action<float> onTickDelta = null, System.Threading.CancellationToken token = default)
    {
        if (seconds <= 0f) return;

        float elapsed = 0f;

        while (elapsed < seconds)
        {
            // The token allows a caller to cancel, but the calls in this class pass none.
            await UniTask.Yield(PlayerLoopTiming.Update, token);

            float delta = Time.deltaTime;
            elapsed += delta;
            onTickDelta?.Invoke(delta);
        }
    }

    /// <summary>
    /// Time eases from defaultSpeed at the group's unlock creativity toward minSpeed as creativity
    /// nears 101, and A shapes the curve. The formula reduces to min + (max − min)·(1 − x)^A.
    /// Example: minSpeed 60, defaultSpeed 120, unlock 1, creativity 51, A 2 gives x = 0.5, pow =
    /// 0.25 and time = 1 + 1·0.25 = 1.25, returned as 75. Dividing by 60 and multiplying back
    /// cancel out apart from rounding.
    /// </summary>
    public int GetUpdatedTimeToPaint(EMiniatureModelType miniatureModelType)
    {
        MiniatureData miniatureData = MiniaturesDataConfig.GetMiniatureData(miniatureModelType);

        float currentCreativity = PlayerStatsSystem.Instance.OverallCreativity;

        float minTimeToPaint = miniatureData.minSpeed / 60f;
        float maxTimeToPaint = miniatureData.defaultSpeed / 60f;

        float minCreativity = MiniaturesDataConfig.GetMinCreativityToUnlockGroup(miniatureData.groupType);

        float A = MiniaturesDataConfig.GetMiniaturePaintCoefficient(miniatureData.miniatureModelType);

        float delta = currentCreativity - minCreativity;
        // With 101, creativity 100 still leaves 1 − x above zero, so for a positive A the time
        // stays above minSpeed.
        float deltaAll = 101f - minCreativity;
        
        float x = delta / deltaAll;

        float pow = Mathf.Pow(1f - x, A);

        float timeToPaint = -(-minTimeToPaint + (-maxTimeToPaint + minTimeToPaint)*pow);

        return Mathf.RoundToInt(timeToPaint * 60);
    }
    
    /// <summary>
    /// Only the figure at work is rescaled. Creativity is read from PlayerStatsSystem inside
    /// GetUpdatedTimeToPaint, not taken from the argument. CurrentMiniatureData is null after a
    /// load that restored no figure or a none-type one.
    /// </summary>
    private void UpdateTimeToPaintHandler(int creativity)
    {
        if (CurrentMiniatureAtWork == null)
            return;
        
        if (CurrentMiniatureData == null)
            return;
        
        CurrentMiniatureAtWork.UpdateModifiedTimeToPaint(GetUpdatedTimeToPaint(CurrentMiniatureData.miniatureModelType));
    }

    /// <summary>
    /// Progress goes to OnPaint as a fraction from 0 to 1. Reaching 100 percent finishes the figure
    /// in the same call: OnPaint receives 1.0 and then the finish events fire.
    /// </summary>
    public void Paint(float time)
    {
        if (CurrentMiniatureAtWork == null || !CurrentMiniatureAtWork.IsInitialized)
        {
            Debug.Log("You have no miniature to paint!");
            return;
        }
        
        CurrentMiniatureAtWork.Paint(time);
        OnPaint?.Invoke(CurrentMiniatureAtWork.ReadyPercent / 100f);
        
        if (CurrentMiniatureAtWork.ReadyPercent < 100)
            return;

        FinishPaitnMiniature();
    }

    public void PickUpNewMiniature()
    {
        // Ignored while a figure is in progress, so a started figure cannot be swapped. A ready
        // figure that is not yet sold does not block picking up the next one.
        if (IsInProgress)
            return;
        
        CurrentMiniatureAtWork = GetMiniature(out MiniatureData miniatureData);
        CurrentMiniatureData = miniatureData;
        OnMiniatureSelected?.Invoke();
        IsInProgress = true;
    }

    /// <summary>
    /// The price is read and the ready slot cleared before any await, so a second call, or the
    /// timer after a manual sale, finds null and returns. For auto sells a one-second delay
    /// separates the auto-sold event from hiding the figure, the sold event and the payment.
    /// </summary>
    public async void SellMiniature(bool isAutoSell = false, bool isAlreadyInCollection = false)
    {
        if (CurrentReadyMiniature == null)
        {
            Debug.Log("Miniature is already sold or saved!");
            return;
        }
        
        // The cast truncates, so SellCostWeight 12.9 pays 12.
        int price = (int)CurrentReadyMiniature.SellCostWeight;
        CurrentReadyMiniature = null;
        
        if (isAutoSell)
        {
            OnMiniatureAutoSold?.Invoke(isAlreadyInCollection);
            await UniTask.Delay(1000);
        }
        
        HideObjectsForAnimations.Instance.ShowMiniOnPhoto(false);
        OnMiniatureSold?.Invoke();
        MoneyService.Instance.AddMoney(price);
        RuntimeManager.PlayOneShot("event:/UI_Sell_Miniature");
    }

    /// <summary>
    /// Kevil skips the duplicate and shelf checks. For other types, a type already saved or a full
    /// shelf returns silently and the figure stays ready, so the auto timer can still sell it.
    /// </summary>
    public void SaveMiniature()
    {
        if(CurrentReadyMiniature == null)
        {
            Debug.Log("Miniature is already sold or saved!");
            return;
        }

        if (CurrentReadyMiniature.MiniatureModelType == EMiniatureModelType.kevil)
        {
            SaveKevil();
            return;
        }
        
        if (IsContainsSameType(CurrentReadyMiniature.MiniatureModelType))
            return;

        if (!MiniatureSaveSystem.Instance.HasPlace())
            return;
        
        SavedMiniatures.Add(new SavedMiniature(CurrentReadyMiniature.MiniatureModelType, CurrentReadyMiniature.CreativityIfSave));
        MiniatureSaveSystem.Instance.PlaceMiniature(CurrentReadyMiniature.MiniatureModelType);
        
        HideObjectsForAnimations.Instance.ShowMiniOnPhoto(false);
        OnMiniatureSaved?.Invoke(CurrentReadyMiniature.CreativityIfSave);
        // Cleared last because the event above reads CreativityIfSave from it.
        CurrentReadyMiniature = null;
    }

    /// <summary>
    /// Called by the player path and by the auto timer. Kevil is added to SavedMiniatures but not
    /// placed on the shelf. In this class, OnFinalMiniatureSaved fires only from here.
    /// </summary>
    public void SaveKevil()
    {
        if (CurrentReadyMiniature == null)
        {
            Debug.Log("Miniature is already sold or saved!");
            return;
        }
        
        SavedMiniatures.Add(new SavedMiniature(CurrentReadyMiniature.MiniatureModelType, CurrentReadyMiniature.CreativityIfSave));
        
        HideObjectsForAnimations.Instance.ShowMiniOnPhoto(false);
        OnMiniatureSaved?.Invoke(CurrentReadyMiniature.CreativityIfSave);
        OnFinalMiniatureSaved?.Invoke();
        CurrentReadyMiniature = null;
    }

    /// <summary>
    /// Scans the saved figures in order; an empty list gives false.
    /// </summary>
    public bool IsContainsSameType(EMiniatureModelType miniatureModelType)
    {
        foreach (var savedMiniature in SavedMiniatures)
        {
            if (savedMiniature.MiniatureModelType == miniatureModelType)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Assigns the live list and set rather than copies, so later changes here also appear in
    /// SaveSystem.Data.
    /// </summary>
    public void Save()
    {
        SaveSystem.Data.savedMiniatures = SavedMiniatures;
        SaveSystem.Data.currentMiniatureAtWork = CurrentMiniatureAtWork;
        SaveSystem.Data.isMiniatureInProgress = IsInProgress;
        SaveSystem.Data.paintedMiniaturesCounter = PaintedMiniaturesCounter;
        SaveSystem.Data.paintedMiniatures = _paintedMiniatures;
    }

    /// <summary>
    /// The collections from SaveSystem.Data are used as they are, so they must not be null for
    /// later Add calls and scans.
    /// </summary>
    public void Load()
    {
        _paintedMiniatures = SaveSystem.Data.paintedMiniatures;
        SavedMiniatures = SaveSystem.Data.savedMiniatures;
        CurrentMiniatureAtWork = SaveSystem.Data.currentMiniatureAtWork;
        IsInProgress = SaveSystem.Data.isMiniatureInProgress;
        PaintedMiniaturesCounter = SaveSystem.Data.paintedMiniaturesCounter;
        LoadCurrentMiniatureData();

        // LoadCurrentMiniatureData runs first, so a none-type figure has already cleared
        // IsInProgress. On resume, saved progress is replayed through OnPaintFromLoad, not
        // OnPaint; ReadyPercent 40 sends 0.4.
        if (IsInProgress)
        {
            OnMiniatureSelected?.Invoke();
            HideObjectsForAnimations.Instance.ShowFinishedMini(true);
            HideObjectsForAnimations.Instance.ShowUnfinishedMini(true);
            if (CurrentMiniatureAtWork != null)
            {
                OnPaintFromLoad?.Invoke(CurrentMiniatureAtWork.ReadyPercent / 100f);
            }
        }
    }

    private void LoadCurrentMiniatureData()
    {
        if (CurrentMiniatureAtWork == null)
            return;

        // A saved figure of type none is treated as empty, and the in-progress state is dropped.
        if (CurrentMiniatureAtWork.MiniatureModelType == EMiniatureModelType.none)
        {
            CurrentMiniatureAtWork = null;
            CurrentMiniatureData = null;
            IsInProgress = false;
            return;
        }

        // The config is looked up again by type so that UpdateTimeToPaintHandler can rescale the
        // restored figure.
        CurrentMiniatureData = MiniaturesSystem.Instance.GetMiniatureData(CurrentMiniatureAtWork.MiniatureModelType);
    }
}
