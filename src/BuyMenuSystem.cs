/*
 * Runs the shop panel for one furniture category. It builds a preview strip of every purchasable
 * item, tracks which item is shown, and fills in its price, stats, title and buy-button state. The
 * left and right arrows step through the list. A purchase charges money, adds the item to the
 * furniture manager, and rebuilds the panel at the same position. Money changes re-check whether
 * the shown item is affordable. If a category has nothing left to buy, it is reset and its market
 * button is hidden.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;

public class BuyMenuSystem : UiIniter
{
    [SerializeField] private BuyButton _buyButton;

    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;

    [SerializeField] private TextMeshProUGUI _priceText;
    [SerializeField] private TextMeshProUGUI _titleGlobalText;
    [SerializeField] private TextMeshProUGUI _titleCurrentText;

    [SerializeField] private RectTransform _previewParent;

    [SerializeField] private StatsVisual _statsVisual;
    [SerializeField] private BuyMenuVisual _buyMenuVisual;
    [SerializeField] private MarketUiController _marketUiController;

    /// <summary>
    /// Items offered in the current category, in the order the furniture manager returns them. The
    /// arrows, preview strip and index all follow this order.
    /// </summary>
    private List<UpgradeView> _currentAvailableItemsForPurchase = new();
    /// <summary>
    /// Item whose details are on screen. Most update methods throw if it is null, so it must be set
    /// before they run.
    /// </summary>
    private UpgradeView _currentShownItem;
    /// <summary>
    /// Category button that last opened the panel. It is reused to rebuild the panel after a
    /// purchase.
    /// </summary>
    private MarketButtonUi _marketButtonUi;
    /// <summary>
    /// Position of the last bought item in the previous list. It lets the rebuilt panel stay near
    /// where the player was.
    /// </summary>
    private int _justBoughtIndex;

    private void Start()
    {
        _leftButton.onClick.AddListener(ShowPreviousItem);
        _rightButton.onClick.AddListener(ShowNextItem);
        _buyButton.OnClicked += BuyButtonHandle;

        // Subscribed in Start and removed in OnDestroy, so affordability updates stop once the
        // panel is destroyed.
        MoneyService.Instance.OnMoneyChanged += UpdateBuyButtonHandler;
    }

    private void OnDestroy()
    {
        _leftButton.onClick.RemoveListener(ShowPreviousItem);
        _rightButton.onClick.RemoveListener(ShowNextItem);
        _buyButton.OnClicked -= BuyButtonHandle;

        MoneyService.Instance.OnMoneyChanged -= UpdateBuyButtonHandler;
    }

    private void BuyButtonHandle()
    {
        if (_currentShownItem == null) throw new NullReferenceException("_currentShownItem = null!");

        // The index of the bought item is taken before InitializePreview replaces the list,
        // because the bought item may no longer be in the new list.
        MoneyService.Instance.Buy(GetPrice());
        FurnitureManager.Instance.AddItem(_currentShownItem.homeItemType, _currentShownItem.level);
        _justBoughtIndex = _currentAvailableItemsForPurchase.IndexOf(_currentShownItem);
        // Rebuilding with afterBought true keeps the view near the bought slot instead of jumping
        // back to the first item.
        InitializePreview(_marketButtonUi,true);
    }

    public void InitializePreview(MarketButtonUi marketButtonUi, bool afterBought = false)
    {
        ClearPreview();
        _currentAvailableItemsForPurchase.Clear();
        // The old list object is dropped and replaced by the one the furniture manager returns.
        _currentAvailableItemsForPurchase = FurnitureManager.Instance.GetAvailableItemsForPurchase(marketButtonUi.HomeInventoryTypes);
        if (_currentAvailableItemsForPurchase.Count == 0)
        {
            // When nothing remains to buy, the panel resets and the category button is hidden. The
            // previous _marketButtonUi and shown item are left unchanged.
            _marketUiController.ResetHandle();
            marketButtonUi.gameObject.SetActive(false);
            return;
        }

        _marketButtonUi = marketButtonUi;

        foreach (var item in _currentAvailableItemsForPurchase)
        {
            CreatePreviewItem(item.homeItemType, item.level);
        }
        // The saved index is clamped to the new list length. For example, buying index 2 of 3
        // items leaves 2 items, so the index becomes 1.
        _justBoughtIndex = Mathf.Clamp(_justBoughtIndex, 0, _currentAvailableItemsForPurchase.Count - 1);
        _buyMenuVisual.ResetMovePanelPosition(!afterBought, _justBoughtIndex);
        // On a fresh open the first item is shown; after a purchase the clamped index is shown.
        int showIndex = afterBought ? _justBoughtIndex : 0;
        _currentShownItem = _currentAvailableItemsForPurchase[showIndex];
        UpdateArrowsVisibility(_currentShownItem);
        UpdateScreenForCurrentItem();
        UpdateGloablTitle(marketButtonUi.InventoryTitle);
    }

    private void ClearPreview()
    {
        // Destroy is deferred until the end of the frame, so childCount stays the same during this
        // loop and every child is visited.
        for (int i = 0; i < _previewParent.childCount; i++)
        {
            Destroy(_previewParent.GetChild(i).gameObject);
        }
    }
    private void CreatePreviewItem(EHomeItem homeItemType, int leve)
    {
        // Each preview is created from the database prefab under _previewParent and set up with
        // that item's sprite, type, level and name.
        Instantiate(GameItemsDatabase.Instance.PreviewPrefab, _previewParent).Init(GameItemsDatabase.Instance.GetItemPreviewSprite(homeItemType, leve),
           homeItemType, leve,GameItemsDatabase.Instance.GetItemName(homeItemType, leve));
    }
    private void UpdateScreenForCurrentItem()
    {
        UpdatePrice();
        UpdateStats();
        UpdateBuyButton();
        UpdatelTitle();
    }
    /// <summary>
    /// Searches the list for the shown item and returns the one after it. It throws if the shown
    /// item is last or not in the list. The right arrow is hidden on the last item.
    /// </summary>
    private UpgradeView GetNextItem()
    {
        bool isShowNext = false;
        foreach (var item in _currentAvailableItemsForPurchase)
        {
            if (isShowNext)
            {
                _currentShownItem = item;
                UpdateArrowsVisibility(_currentShownItem);
                return item;
            }

            if (item == _currentShownItem)
                isShowNext = true;
        }
        throw new Exception($"Cant find Next Item to show! Available items: {_currentAvailableItemsForPurchase.Count}");
    }

    /// <summary>
    /// Returns the item just before the shown one by keeping the previously visited item while
    /// looping through the list. The left arrow is hidden on the first item.
    /// </summary>
    private UpgradeView GetPreviousItem()
    {
        UpgradeView lastViewItem = null;

        foreach (var item in _currentAvailableItemsForPurchase)
        {
            if (item == _currentShownItem)
            {
                _currentShownItem = lastViewItem;
                UpdateArrowsVisibility(_currentShownItem);
                return lastViewItem;
            }

            lastViewItem = item;
        }

        throw new Exception("Cant find Previous Item to show!");
    }

    private void UpdateArrowsVisibility(UpgradeView upgradeView)
    {
        // The comparisons are by reference, so with a single item both arrows are hidden.
        bool isLast = _currentAvailableItemsForPurchase.Last() == upgradeView;
        bool isFirst = _currentAvailableItemsForPurchase.First() == upgradeView;

        _buyMenuVisual.ShowLeftArrow(!isFirst);
        _buyMenuVisual.ShowRightArrow(!isLast);
    }

    private void UpdatePrice()
    {
        if (_currentShownItem == null) throw new NullReferenceException("_currentShownItem = null!");

        _priceText.text = $"{GetPrice()}$";
    }

    private int GetPrice()
    {
        // Returns 0 instead of throwing, so BuyButtonHandle and the update methods can call it
        // after their own null checks.
        if (_currentShownItem == null) return 0;

        return GameItemsDatabase.Instance.GetHomeItemPrice(_currentShownItem.homeItemType, _currentShownItem.level);
    }

    private void UpdateStats() 
    {
        if (_currentShownItem == null) throw new NullReferenceException("_currentShownItem = null!");
        float relaxation = GameItemsDatabase.Instance.GetRest(_currentShownItem.homeItemType, _currentShownItem.level);
        int creativity = GameItemsDatabase.Instance.GetCreativity(_currentShownItem.homeItemType, _currentShownItem.level);
        // Rest values are turned into a display score: subtract 1, multiply by 10, then round. For
        // example, 1.3 gives 3.
        relaxation = ((relaxation-1)*10);

        _statsVisual.UpdateStats(Mathf.RoundToInt(relaxation), creativity);
    }

    private void UpdateBuyButtonHandler(int money)
    {
        // Money can change before any item is shown, so this case is skipped silently instead of
        // throwing as UpdateBuyButton would.
        if (_currentShownItem == null) return;

        UpdateBuyButton();
    }

    private void UpdateBuyButton()
    {
        if (_currentShownItem == null) throw new NullReferenceException("_currentShownItem = null!");

        bool isEnoughMoney = MoneyService.Instance.IsEnoughMoney(GetPrice());

        _buyButton.SetButtonActive(isEnoughMoney);
    }

    private void UpdatelTitle()
    {
        if (_currentShownItem == null) throw new NullReferenceException("_currentShownItem = null!");

        _titleCurrentText.text = GetTitle();

    }

    private string GetTitle()
    {
        return GameItemsDatabase.Instance.GetItemName(_currentShownItem.homeItemType,_currentShownItem.level);
    }

    private void UpdateGloablTitle(string key)
    {
        // The category title is a localization key, while item names come straight from the
        // database.
        _titleGlobalText.text = LocalizationManager.Localize(key);
    }

    public void ShowNextItem()
    {
        if (_currentAvailableItemsForPurchase.Count == 0)
        {
            Debug.LogWarning("_currentAvailableItemsForPurchase.Count == 0");
            return;
        }

        GetNextItem();
        UpdateScreenForCurrentItem();
    }
    public void ShowPreviousItem()
    {
        if (_currentAvailableItemsForPurchase.Count == 0)
        {
            Debug.LogWarning("_currentAvailableItemsForPurchase.Count == 0");
            return;
        }

        GetPreviousItem();
        UpdateScreenForCurrentItem();
    }
}
