/*
 * Drives a miniature shop panel that browses one category at a time. InitializePreview loads the
 * group's miniatures from MiniaturesSystem, builds a model preview and a box preview for each, and
 * opens on the one marked for painting. The arrow buttons then step through that same list, and
 * each step refreshes the price, stats, paint and buy state, name and counter. Buying spends the
 * price, unlocks the miniature and swaps the buy panel for the paint panel. Money changes re-check
 * whether the buy button is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MiniatureMenuSystem : UiIniter, ILoad
{
    [SerializeField] private BuyButton _buyButton = default!;
    [SerializeField] private PaintThisButton _paintThisButton = default!;
    [SerializeField] private Button _leftButton = default!;
    [SerializeField] private Button _rightButton = default!;
    
    [Header("Market TMP")]
    [SerializeField] private TextMeshProUGUI _titleGlobalText;
    [Header("Miniature TMP")]
    [SerializeField] private TextMeshProUGUI _priceText = default!;
    [SerializeField] private TextMeshProUGUI _groupNameText = default!;
    [SerializeField] private TextMeshProUGUI _miniatureNameText = default!;
    [Space]
    [SerializeField] private RectTransform _previewPaintThisParent = default!;
    [SerializeField] private RectTransform _previewBuyParent = default!;

    [SerializeField] private MiniaturesStatsVisual _miniaturesStatsVisual = default!;
    [SerializeField] private MiniatureMenuVisual _miniatureMenuVisual = default!;
    [SerializeField] private MiniaturesUiController _miniaturesUiController = default!;
    [SerializeField] private GameObject _isSaved = default!;
    
    public EMiniatureModelType CurrentShownMiniature => _currentShownMiniature;
    public EMiniatureModelType PreviousShownMiniature => _previousShownMiniature;

    private SO_MiniaturesData MiniaturesConfig => GameItemsDatabase.Instance.GetMiniaturesData();
    private MiniaturePaintSystem MiniaturePaintSystem => MiniaturePaintSystem.Instance;

    public int InitIndex { get; private set; }
    
    /// <summary>
    /// This stays none until InitializePreview runs. UpdatePrice, UpdateStats and
    /// UpdateMiniatureName throw on none, and UpdateBuyButton logs on none.
    /// </summary>
    private EMiniatureModelType _currentShownMiniature = EMiniatureModelType.none;
    private EMiniatureModelType _previousShownMiniature = EMiniatureModelType.none;
    /// <summary>
    /// The category order drives navigation, the counter and the end-of-list arrow state.
    /// </summary>
    private List<EMiniatureModelType>  _currentMiniaturesFromCategory = new();
    /// <summary>
    /// Filled in category order, one entry per miniature. ClearPreview empties it together with the
    /// box previews.
    /// </summary>
    private List<MiniaturePreview> _currentMiniaturePreviews = new();
    private List<MiniaturePreview> _currentBoxesPreviews = new();

    public List<MiniaturePreview> CurrentBoxesPreviews => _currentBoxesPreviews;

    private void Start()
    {
        _leftButton.onClick.AddListener(ShowPreviousMiniature);
        _rightButton.onClick.AddListener(ShowNextItem);
        _buyButton.OnClicked += BuyButtonHandle;
        _paintThisButton.OnClicked += PaintThisButtonHandle;
        // Keeps the buy button's active state current on every balance change, including before
        // any category is open.
        MoneyService.Instance.OnMoneyChanged += UpdateBuyButtonHandler;
    }


    private void OnDestroy()
    {
        _leftButton.onClick.RemoveListener(ShowPreviousMiniature);
        _rightButton.onClick.RemoveListener(ShowNextItem);
        _buyButton.OnClicked -= BuyButtonHandle;
        _paintThisButton.OnClicked -= PaintThisButtonHandle;
        MoneyService.Instance.OnMoneyChanged -= UpdateBuyButtonHandler;
    }

    private void BuyButtonHandle()
    {
        if (_currentShownMiniature == EMiniatureModelType.none)
            throw new NullReferenceException("_currentShownMiniature = null!");

        // The arrows stay non-interactable until the buy panel's hide callback runs. This stops
        // the arrow buttons from changing the shown miniature between buying and showing the paint
        // panel.
        BlockArrows(true);
        // This handler does not check the balance itself; UpdateBuyButton decides whether the
        // button is active.
        MoneyService.Instance.Buy(GetPrice());
        MiniaturesSystem.Instance.OpenMiniature(_currentShownMiniature);
        CloseBuyPanelAndOpenPaintThisPanel();
    }

    #region AskBuyBy

    private void BlockArrows(bool isBlock)
    {
        _leftButton.interactable = !isBlock;
        _rightButton.interactable = !isBlock;
    }
    
    private void CloseBuyPanelAndOpenPaintThisPanel()
    {
        _miniatureMenuVisual.HideBuyPanel(false, () =>
        {
            _miniatureMenuVisual.ShowPaintThisPanel(true);
            BlockArrows(false);
        });
    }
    
    #endregion

    private void PaintThisButtonHandle()
    {
        // Marks the shown miniature for painting, then plays the button feedback and moves the
        // category UI's selected marker to it.
        MiniaturesSystem.Instance.PaintThis(_currentShownMiniature);
        _paintThisButton.PlayAnimation();
        _miniaturesUiController.ShowPaintThisSeleted(_currentShownMiniature);
    }

    private void ClearPreview()
    {
        // Object.Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay
        // stable during these loops.
        for (int i = 0; i < _previewPaintThisParent.childCount; i++)
            Destroy(_previewPaintThisParent.GetChild(i).gameObject);

        for (int i = 0; i < _previewBuyParent.childCount; i++)
            Destroy(_previewBuyParent.GetChild(i).gameObject);
        
        _currentMiniaturePreviews.Clear();
        _currentBoxesPreviews.Clear();
    }
    
    private void CreatePreviewItem(EMiniatureModelType miniatureModelType)
    {
        var preview = Instantiate(GameItemsDatabase.Instance.MiniaturePreviewPrefab, _previewPaintThisParent);
        var sprite = MiniaturesConfig.GetMiniatureMarketSprite(miniatureModelType);
        preview.InitModelPreview(sprite, miniatureModelType, MiniaturesConfig.GetMiniatureName(miniatureModelType));
        _currentMiniaturePreviews.Add(preview);
    }
    
    private void CreatePreviewBoxItem(EMiniatureType groupModelType)
    {
        var preview = Instantiate(GameItemsDatabase.Instance.MiniatureBoxPreviewPrefab, _previewBuyParent);
        var sprite = MiniaturesConfig.GetGroupSprite(groupModelType);
        // Box previews get only the group sprite and no name.
        preview.InitGroupPreview(sprite, groupModelType, null);
        _currentBoxesPreviews.Add(preview);
    }
        
    /// <summary>
    /// InitializePreview leaves isFirst true. The arrow handlers pass false so the view panels are
    /// also refreshed for the move.
    /// </summary>
    private void UpdateScreenForCurrentMiniature(bool isFirst = true)
    {
        UpdatePrice();
        UpdateStats();
        UpdatePaintThisButton();
        UpdateBuyButton();
        UpdateMiniatureName();
        UpdateGroupNameAndCounter();

        if (!isFirst)
        {
            _miniatureMenuVisual.UpdateViewPanels();
        }
    }

    private void UpdatePaintThisButton()
    {
        _paintThisButton.ResetCheck();
        
        if (MiniaturesSystem.Instance.IsMiniatureSelectedToPaint(_currentShownMiniature))
            _paintThisButton.SetChecked();
        else
            _paintThisButton.ResetCheck();
    }

    /// <summary>
    /// A linear scan that returns the entry after the current one. With [A, B, C] and C shown, the
    /// loop ends without a match and throws, as it also does when the current miniature is missing
    /// from the list.
    /// </summary>
    private EMiniatureModelType GetNextIMiniature()
    {
        bool getNext = false;
        
        foreach (var mdl in _currentMiniaturesFromCategory)
        {
            if (getNext)
                return mdl;
            
            if (mdl == _currentShownMiniature)
            {
                getNext = true;
            }
        }
        
        throw new Exception($"Cant find Next Miniature to show! " +
                            $"Available items: {_currentMiniaturesFromCategory.Count}");
    }

    /// <summary>
    /// Remembers the last item seen and returns it on reaching the current one. If the first entry
    /// is shown, none is returned; if the current miniature is missing, this throws.
    /// </summary>
    private EMiniatureModelType GetPreviousMiniature()
    {
        EMiniatureModelType prevItem = EMiniatureModelType.none;
        
        foreach (var mdl in _currentMiniaturesFromCategory)
        {
            if (mdl == _currentShownMiniature)
                return prevItem;
            
            prevItem = mdl;
        }
        
       throw new Exception("Cant find Previous Miniature to show!");
    }
    
    /// <summary>
    /// Compares against both ends of the list. The first entry passes false to ShowLeftArrow, the
    /// last passes false to ShowRightArrow, and a one-item list passes false to both.
    /// </summary>
    private void UpdateArrowsVisibility(EMiniatureModelType miniatureModel, bool isCurrentPaint = false)
    {
        bool shouldHideRightArrow = _currentMiniaturesFromCategory.Last() == miniatureModel;
        bool shouldHideLeftArrow = _currentMiniaturesFromCategory.First() == miniatureModel;
       _miniatureMenuVisual.ShowLeftArrow(!shouldHideLeftArrow, isCurrentPaint);
       _miniatureMenuVisual.ShowRightArrow(!shouldHideRightArrow, isCurrentPaint);
    }

    private void UpdatePrice()
    {
        if (_currentShownMiniature == EMiniatureModelType.none)
            throw new NullReferenceException("_currentShownMiniature = none!");
        
        _priceText.text = $"{GetPrice()}$";
    }

    /// <summary>
    /// Unlike UpdatePrice, this yields 0 for none instead of throwing.
    /// </summary>
    private int GetPrice()
    {
        if (_currentShownMiniature == EMiniatureModelType.none)
            return 0;
        
        return MiniaturesConfig.GetMiniatureBuyPrice(_currentShownMiniature);
    }

    private void UpdateStats()
    {
        if (_currentShownMiniature == EMiniatureModelType.none)
            throw new NullReferenceException("_currentShownMiniature = null!");
        
        var defaultTime = MiniaturesConfig.GetDefaultPaintTime(_currentShownMiniature);
        var updatedTime = MiniaturePaintSystem.GetUpdatedTimeToPaint(_currentShownMiniature);
        var level = MiniaturesConfig.GetMiniatureLevel(_currentShownMiniature);
        var cost = MiniaturesConfig.GetMiniatureSellPrice(_currentShownMiniature);
        _miniaturesStatsVisual.UpdateStats(defaultTime, updatedTime, cost, level);

        // Shown when the paint system already holds this miniature type.
        _isSaved.SetActive(MiniaturePaintSystem.Instance.IsContainsSameType(_currentShownMiniature));
    }

    /// <summary>
    /// Adapts the method to the OnMoneyChanged signature. The amount is ignored, and IsEnoughMoney
    /// re-reads the balance.
    /// </summary>
    private void UpdateBuyButtonHandler(int money)
    {
        UpdateBuyButton();
    }

    private void UpdateBuyButton()
    {
        // Money events can arrive before any category is opened, so this logs and returns instead
        // of throwing.
        if (_currentShownMiniature == EMiniatureModelType.none)
        {
            Debug.LogError($"Trying update buy button for {_currentShownMiniature}!");
            return;
        }
        
        var isEnoughMoney = MoneyService.Instance.IsEnoughMoney(GetPrice());
        _buyButton.SetButtonActive(isEnoughMoney);
    }

    private void UpdateMiniatureName()
    {
        if (_currentShownMiniature == EMiniatureModelType.none)
            throw new NullReferenceException("_currentShownMiniature = none!");
        
        _miniatureNameText.text = GetMiniatureName();
    }
    
    private string GetMiniatureName()
    {
        return MiniaturesConfig.GetMiniatureName(_currentShownMiniature);
    }

    private void UpdateGroupNameAndCounter()
    {
        var groupName = MiniaturesConfig.GetGroupName(_currentShownMiniature);
        var index = GetIndexOfCurrentMiniature();
        // The counter is one-based: index 2 in a five-item group shows as "Group 3/5".
        _groupNameText.text = $"{groupName} {index + 1}/{_currentMiniaturesFromCategory.Count}";
    }

    public int GetIndexOfCurrentMiniature() => _currentMiniaturesFromCategory.IndexOf(_currentShownMiniature);

    public void InitializePreview(MiniatureButtonUi miniatureButtonUi, bool afterBought = false)
    {
        _leftButton.interactable = false;
        _rightButton.interactable = false;
        BlockArrows(true);
        ClearPreview();
        _currentMiniaturesFromCategory.Clear();
        _currentMiniaturesFromCategory = MiniaturesSystem.Instance.GetMiniatures(miniatureButtonUi.groupType);

        // Creates one model preview and one box preview per miniature, so index i lines up across
        // the category list and both preview lists.
        foreach (var mdl in _currentMiniaturesFromCategory)
        {
            CreatePreviewItem(mdl);
            CreatePreviewBoxItem(MiniaturesConfig.GetGroupType(mdl));
        }
        
        // Opens on the first miniature marked for painting, or on index 0 if none is marked. An
        // empty category makes the indexing on the next line throw.
        InitIndex = GetIndex();
        _currentShownMiniature = _currentMiniaturesFromCategory[InitIndex];
        _miniatureMenuVisual.ResetMovePanelPosition(InitIndex == 0, InitIndex);
        UpdateScreenForCurrentMiniature();
        // isCurrentPaint is true only on this opening path, not on arrow steps.
        UpdateArrowsVisibility(_currentShownMiniature, true);
        return;

        int GetIndex()
        {
            for (var i = 0; i < _currentMiniaturesFromCategory.Count; i++)
                if (MiniaturesSystem.Instance.IsMiniatureSelectedToPaint(_currentMiniaturesFromCategory[i]))
                    return i;

            return 0;
        }
    }

    public void ShowNextItem()
    {
        if (_currentMiniaturesFromCategory.Count == 0)
        {
            Debug.LogWarning($"_currentAvailableItemsForPurchase.Count == 0");
            return;
        }

        // Remembers the miniature being left so PreviousShownMiniature can expose it.
        _previousShownMiniature = _currentShownMiniature;
        _currentShownMiniature = GetNextIMiniature();
        UpdateScreenForCurrentMiniature(false);
        UpdateArrowsVisibility(_currentShownMiniature);
        _miniatureMenuVisual.PressRightArrow();
    }

    public void ShowPreviousMiniature()
    {
        if (_currentMiniaturesFromCategory.Count == 0)
        {
            Debug.LogWarning($"_currentAvailableMiniaturesForPurchase.Count == 0");
            return;
        }
        
        _previousShownMiniature = _currentShownMiniature;
        _currentShownMiniature = GetPreviousMiniature();
        UpdateScreenForCurrentMiniature(false);
        UpdateArrowsVisibility(_currentShownMiniature);
        _miniatureMenuVisual.PressLeftArrow();
    }

    /// <summary>
    /// Reapplies the saved painting selection to MiniaturesSystem and to the category UI marker.
    /// </summary>
    public void Load()
    {
        MiniaturesSystem.Instance.PaintThis(SaveSystem.Data.selectedToPaint);
        _miniaturesUiController.ShowPaintThisSeleted(SaveSystem.Data.selectedToPaint);
    }
}
