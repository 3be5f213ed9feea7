/*
 * Fills a statistics panel with counters. Init caches the item and miniature totals, subscribes to
 * shelf, painting and day events so those labels update live, and fills the day and shelf labels.
 * Bought items and opened packs refresh only through UpdateBoughtItems, UpdateOpenedMiniatures or
 * Load, and Load refreshes all five labels. Show and Hide fade the CanvasGroup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class StatisticController : PannelUiController
{
    [SerializeField] TextMeshProUGUI _daysCounter;
    [SerializeField] TextMeshProUGUI _boughtItems;
    [SerializeField] TextMeshProUGUI _paintedMiniatures;
    [SerializeField] TextMeshProUGUI _savedMiniatures;
    [SerializeField] TextMeshProUGUI _openedPacks;
    [SerializeField] float _showAnimationDuration = 0.5f;
    [SerializeField] CanvasGroup _canvasGroup;

    /// <summary>
    /// These are the denominators for the bought and opened labels. They are read once in Init and
    /// don't follow later changes.
    /// </summary>
    private int _maxItems;
    private int _maxMiniatures;

    public override void Init()
    {
        base.Init();

        _maxItems = FurnitureManager.Instance.GetAllitemsPlayerCanBuy();
        _maxMiniatures = GameItemsDatabase.Instance.GetMiniaturesData().miniatures.Count;

        MiniatureSaveSystem.Instance.OnAddMiniatureToShelf += AddMiniatureToShelfHandler;
        MiniaturePaintSystem.Instance.OnMiniatureFinished += FinishedMiniatureHandler;

        GameTimeSystem.Instance.OnDayChanged += UpdateDayCounterHandler;

        // The argument is ignored, since the handler reads the current day itself.
        UpdateDayCounterHandler(0);
        UpdatesavedMinaituresnOnShelfs();
    }

    private void OnDestroy()
    {
        MiniatureSaveSystem.Instance.OnAddMiniatureToShelf -= AddMiniatureToShelfHandler;
        MiniaturePaintSystem.Instance.OnMiniatureFinished -= FinishedMiniatureHandler;
        GameTimeSystem.Instance.OnDayChanged -= UpdateDayCounterHandler;
    }

    void AddMiniatureToShelfHandler()
    {
        UpdatesavedMinaituresnOnShelfs();
    }

    void UpdatesavedMinaituresnOnShelfs()
    {
        // Shown as saved/capacity, for example "3/10".
        var currentMini = MiniatureSaveSystem.Instance.GetSavedMiniaturesCount();
        var capacity = MiniatureSaveSystem.Instance.ShelfCapacity;
        _savedMiniatures.text = $"{currentMini}/{capacity}";
    }

    void UpdateDayCounterHandler(int day)
    {
        _daysCounter.text = GameTimeSystem.Instance.GetCurrentDay.ToString();
    }
    

    public void UpdateBoughtItems()
    {
        // A starting item with count 0 is skipped, and any other entry adds its count plus 1 if it
        // is non-starting. A non-starting item adds 1 at count 0 and 3 at count 2, while a
        // starting item with count 2 adds 2.
        var counter = 0;
        foreach (var item in FurnitureManager.Instance.PurchaisedItems)
        {
            var count = item.Value;
            // Each entry is looked up in the database on every call.
            var isStarting = GameItemsDatabase.Instance.GetItemByType(item.Key).starting;
            if (count == 0 && isStarting)
                continue;

            if(count == 0)
            {
                counter++;
            }
            else
            if (count > 0 && !isStarting)
            {
                counter++;
            }
            counter += item.Value;
        }

        _boughtItems.text = $"{counter}/{_maxItems}";
    }

    public void UpdateOpenedMiniatures()
    {
        var openedMiniaturesCount = MiniaturesSystem.Instance.GetAllOpenedMiniaturesCount();

        _openedPacks.text = $"{openedMiniaturesCount}/{_maxMiniatures}";
    }

    public void FinishedMiniatureHandler()
    {
        var counter = MiniaturePaintSystem.Instance.PaintedMiniaturesCounter;
        // This label shows the painting system's running total alone, not a ratio like the others.
        _paintedMiniatures.text = counter.ToString();
    }

    public void Show()
    {
        _canvasGroup.DOFade(1, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = true;
    }

    public void Hide()
    {
        _canvasGroup.DOFade(0, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = false;
    }

    public void Load()
    {
        UpdateDayCounterHandler(0);
        UpdatesavedMinaituresnOnShelfs();
        UpdateBoughtItems();
        UpdateOpenedMiniatures();
        FinishedMiniatureHandler();
    }
}
