/*
 * Runs the game's finale in two parts. Part one starts when the furniture manager reports a
 * Suitcase item added, or on load when part one is unfinished and the suitcase object is still
 * active. It blocks the alarm and work button and keeps only the suitcase action. It then waits
 * for that action to start and finish, reveals the Kevil menu button and unblocks. Part two starts
 * when the paint system reports a kevil miniature finished, and finishes on its save event. Save
 * and Load keep three flags in SaveSystem.DataV2, and Load restores each completed part's end
 * state.
 */
using System;
using Cysharp.Threading.Tasks;
using FMODUnity;
using UnityEngine;

public class FinalSystem : MonoBehaviour, ISave, ILoad
{
    /// <summary>
    /// Set in Awake with no duplicate check, so the last instance to wake is the one other scripts
    /// reach.
    /// </summary>
    public static FinalSystem Instance;

    [SerializeField] private RoomObject _suitcase;
    [SerializeField] private ButtonAnimation _kevilMenuButton;
    [SerializeField] private AnyActionPlace _kevilActionPlace;
    [SerializeField] private AlarmController _alarmController;
    [SerializeField] private MiniatureMenuVisual _miniatureMenuVisual;
    [SerializeField] private BaseInfoFreshSliderController _baseInfoFreshSliderController;
    [SerializeField] private GameObject _kevilMini;
    [SerializeField] private MiniaturesUiController _miniaturesUiController;
    [SerializeField] private MiniaturesUiController _miniaturesUiControllerKevil;
    [SerializeField] private BaseInfoController _baseInfoController;
    /// <summary>
    /// Forced onto the suitcase action once the action system reports it in progress.
    /// </summary>
    [SerializeField] private float _actionTime = 20f;

    /// <summary>
    /// Becomes true only after the button's bounce, and Load uses it to restore the button's
    /// visibility.
    /// </summary>
    private bool _isButtonKevilActive;

    public bool IsFinalFirstPartCompleted { get; private set; }
    public bool IsFinalSecondPartCompleted { get; private set; }
    /// <summary>
    /// True only between the suitcase action starting and part one completing.
    /// </summary>
    public bool IsInPgrogress { get; private set; }

    public event Action OnActivateSuitcase;
    public event Action OnFinishKevil;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// FurnitureManager.Instance and MiniaturePaintSystem.Instance must already be set when this
    /// Start runs.
    /// </summary>
    private void Start()
    {
        FurnitureManager.Instance.OnAddCurrentItem += Instance_OnAddCurrentItem;
        MiniaturePaintSystem.Instance.OnCurrentMiniatureFinished += SecondPhaseAfterPaintKevil;

        MiniaturePaintSystem.Instance.OnKevilReadyToSave += AfterPhotoMiniature;
        MiniaturePaintSystem.Instance.OnFinalMiniatureSaved += AfterSaveMiniature;
    }

    private void OnDestroy()
    {
        FurnitureManager.Instance.OnAddCurrentItem -= Instance_OnAddCurrentItem;
        MiniaturePaintSystem.Instance.OnCurrentMiniatureFinished -= SecondPhaseAfterPaintKevil;

        MiniaturePaintSystem.Instance.OnKevilReadyToSave -= AfterPhotoMiniature;
        MiniaturePaintSystem.Instance.OnFinalMiniatureSaved -= AfterSaveMiniature;
    }

    /// <summary>
    /// The level argument is ignored, and adding the Suitcase at any level starts the finale.
    /// </summary>
    private void Instance_OnAddCurrentItem(EHomeItem itemType, int _)
    {
        if (itemType != EHomeItem.Suitcase)
            return;

        ActivateFinal();
    }

    /// <summary>
    /// This is async void, so callers fire and forget it. Clearing the other actions comes before
    /// the first wait, so the only action that can come into progress is the suitcase.
    /// </summary>
    private async void ActivateFinal()
    {
        Debug.Log("ActivateFinal");
        _alarmController.Block();
        ActionController.Instance.AnyActionSystem.RemoveAllAtionsButSuitcase();

        // UniTask.WaitUntil checks the predicate once per frame until the suitcase action is
        // running.
        await UniTask.WaitUntil(() => ActionController.Instance.AnyActionSystem.IsInProgress);

        IsInPgrogress = true;
        ActionSequenceController.Instance.TryForcedSetTimeToAnyAction(_actionTime);

        SoundManager.Instance.FinaleTheme();

        WorkButtonController.Instance.Block();

        // IsReady is polled each frame, so the work button stays blocked for the whole suitcase
        // action.
        await UniTask.WaitUntil(IsReady);

        ActionController.Instance.AnyActionSystem.RemoveSuitcase();
        OnActivateSuitcase?.Invoke();

        _kevilMenuButton.gameObject.SetActive(true);
        RuntimeManager.PlayOneShot("event:/An_Finale/An_UI_Pop", Vector3.zero);

        // Waits out the frame in which the button was activated, so the bounce starts on a live
        // button.
        await UniTask.WaitForEndOfFrame();
        _kevilMenuButton.BounceApperance();
        _isButtonKevilActive = true;

        // Also deactivates the suitcase object, and Load relies on that to tell that part one is
        // done.
        RemoveSuitcase();

        _alarmController.Unblock();

        WorkButtonController.Instance.Unblock();

        // The flags change only at the very end, so a save made during the awaits stores part one
        // as incomplete and Load restarts it.
        IsFinalFirstPartCompleted = true;
        IsInPgrogress = false;
    }

    private bool IsReady()
    {
        return ActionController.Instance.AnyActionSystem.IsFinishedSuitcase;
    }

    /// <summary>
    /// Важный момент, что выполняется при закрытии (кнопка "x") меню рисования минитуры,
    /// Только если это Кевин, а также это срабатывает после работы анимации . 
    /// </summary>
    public void SecondPhaseAfterPaintKevil(EMiniatureModelType modelType)
    {
        // Any other miniature type leaves the finale untouched.
        if (modelType != EMiniatureModelType.kevil)
        {
            return;
        }

        // Nothing in this class unblocks these again, and Load re-blocks them when part two is
        // completed.
        WorkButtonController.Instance.Block();
        _alarmController.Block();
        _miniatureMenuVisual.HidePaintThisButtonInCaseOfFinal();

        IsFinalSecondPartCompleted = true;

        OnFinishKevil?.Invoke();
    }

    /// <summary>
    /// Handler for OnKevilReadyToSave, and it clears every queued work action.
    /// </summary>
    private void AfterPhotoMiniature()
    {
        ActionSequenceController.Instance.TryRemoveAllWork();
    }

    /// <summary>
    /// Load's part-two branch repeats these steps without the notify sound and the finale song.
    /// </summary>
    public void AfterSaveMiniature()
    {
        ActivateAnyKevilPlace();

        RuntimeManager.PlayOneShot("event:/An_Finale/Notify", Vector3.zero);
        SoundManager.Instance.FinaleSong();
        _baseInfoFreshSliderController.StartFreedom();
        _miniaturesUiController.HideAllSelectToPaint();
        _miniaturesUiControllerKevil.HideAllSelectToPaint();
        _baseInfoController.HideStatsAfterFinal();
    }

    public void ActivateAnyKevilPlace()
    {
        _kevilActionPlace.gameObject.SetActive(true);
        _kevilMini.SetActive(true);
    }

    private void RemoveSuitcase()
    {
        ActionController.Instance.AnyActionSystem.RemoveSuitcase();
        _suitcase.gameObject.SetActive(false);
    }

    public void Save()
    {
        SaveSystem.DataV2.isButtonKevilActive = _isButtonKevilActive;
        SaveSystem.DataV2.isFinalFirstPartCompleted = IsFinalFirstPartCompleted;
        SaveSystem.DataV2.isFinalSecondPartCompleted = IsFinalSecondPartCompleted;
    }

    /// <summary>
    /// With no DataV2 there is nothing to restore, and the only remaining step is restarting part
    /// one if the suitcase is still showing.
    /// </summary>
    public void Load()
    {
        if (SaveSystem.DataV2 == null)
        {
            if (!IsFinalFirstPartCompleted && _suitcase.gameObject.activeSelf)
            {
                ActivateFinal();
            }

            return;
        }

        IsFinalFirstPartCompleted = SaveSystem.DataV2.isFinalFirstPartCompleted;
        IsFinalSecondPartCompleted = SaveSystem.DataV2.isFinalSecondPartCompleted;

        // Hiding the suitcase here makes the next check false, so a completed part one can't be
        // replayed.
        if (IsFinalFirstPartCompleted)
        {
            RemoveSuitcase();
        }

        if (!IsFinalFirstPartCompleted && _suitcase.gameObject.activeSelf)
        {
            ActivateFinal();
        }

        _isButtonKevilActive = SaveSystem.DataV2.isButtonKevilActive;
        _kevilMenuButton.gameObject.SetActive(_isButtonKevilActive);

        // Rebuilds part two's end state silently, with the same blocks and hidden UI that the live
        // path leaves behind.
        if (IsFinalSecondPartCompleted)
        {
            ActivateAnyKevilPlace();
            WorkButtonController.Instance.Block();
            _alarmController.Block();
            _baseInfoFreshSliderController.StartFreedom();
            _miniaturesUiController.HideAllSelectToPaint();
            _miniaturesUiControllerKevil.HideAllSelectToPaint();
            _baseInfoController.HideStatsAfterFinal();
        }
    }
}
