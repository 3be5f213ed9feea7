/*
 * Acts as a scene-wide singleton that, on Awake, turns two inspector-assigned data assets into
 * dictionaries keyed by EHomeItem: one holds item stats and the other holds market preview tiers.
 * Price, creativity and rest for an item level are computed from those stats with power formulas.
 * Preview sprites and localized names come from the tier whose index equals the level. It also
 * passes config assets, prefabs and the global cost multiplier on to other scripts. Lookups work
 * only after the first instance's Awake has run, and a failed lookup logs an error and returns
 * null or a default instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameItemsDatabase : MonoBehaviour
{
    [Header("Настройки цены")]
    [SerializeField]
    private int _costMultiplier = 10;
    
    /// <summary>
    /// Set by the first instance to wake and null before that, so calls made through Instance
    /// earlier throw.
    /// </summary>
    public static GameItemsDatabase Instance { get; private set; }
    
    [SerializeField] private GameItemsData _data;
    [SerializeField] private SO_MarketPreviews _previewsData;
    [SerializeField] private SO_ActionFreshConfig _actionFreshData;
    [SerializeField] private SO_TimeConfig _timeConfig;
    [SerializeField] private SO_MiniaturesData _miniaturesConfig;
    [SerializeField] private AnimationTimingData _animationTimingData;
    [SerializeField]
    private Preview _previewPrefab;
    [SerializeField]
    private MiniaturePreview _miniaturePreviewPrefab;
    [SerializeField]
    private MiniaturePreview _miniatureBoxPreviewPrefab;

    /// <summary>
    /// Replaced wholesale during Awake; if the data asset is missing it stays empty, which
    /// GetItemByType reports as not initialized.
    /// </summary>
    private Dictionary<EHomeItem, GameItem> _itemsDictionary = new();
    private Dictionary<EHomeItem, MarketPreview> _previewItemsDictionary = new();

    public Preview PreviewPrefab => _previewPrefab;
    public MiniaturePreview MiniaturePreviewPrefab => _miniaturePreviewPrefab;
    public MiniaturePreview MiniatureBoxPreviewPrefab => _miniatureBoxPreviewPrefab;
    public AnimationTimingData AnimationTimingData => _animationTimingData;
    
    public int CostMultiplier => _costMultiplier;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            InitializeDatabase();
            InitializePreviewDatabase();
        }
        else
        {
            // Destroys the duplicate's whole GameObject, including any other components on it;
            // Instance keeps pointing at the first copy.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// ToDictionary throws on a repeated itemType or a null items list, which aborts Awake before
    /// the preview dictionary is built.
    /// </summary>
    private void InitializeDatabase()
    {
        if (_data == null)
        {
            Debug.LogError("GameItemsData is not assigned in GameItemsDatabase!");
            return;
        }

        // Преобразуем массив в словарь для быстрого доступа
        _itemsDictionary = _data.items.ToDictionary(
            item => item.itemType,
            item => item
        );
            
    }
    
    /// <summary>
    /// A repeated type in marketPreviews throws the same way, so each item type must have exactly
    /// one tier list.
    /// </summary>
    private void InitializePreviewDatabase()
    {
        if (_previewsData == null)
        {
            Debug.LogError("_previewsData is not assigned in _previewsData!");
            return;
        }

        // Преобразуем массив в словарь для быстрого доступа
        _previewItemsDictionary = _previewsData.marketPreviews.ToDictionary(
            item => item.type,
            item => item
        );
            
    }

    public GameItem GetItemByType(EHomeItem itemType)
    {
        if (_itemsDictionary == null || _itemsDictionary.Count == 0)
        {
            Debug.LogError($"GameItemsDatabase is not initialized or empty.");
            return null;
        }
        
        if (_itemsDictionary.TryGetValue(itemType, out var value))
        {
            return value;
        }
        else
        {
            Debug.LogError($"Item '{itemType}' not found in database.");
            return null;
        }
    }
    
    public Sprite GetItemPreviewSprite(EHomeItem itemType, int level)
    {
        if (_previewItemsDictionary == null || _previewItemsDictionary.Count == 0)
        {
            Debug.LogError($"_previewItemsDictionary is not initialized or empty.");
            return null;
        }
        
        if (_previewItemsDictionary.TryGetValue(itemType, out var value))
        {
            // Scanning for the index equal to level acts as a bounds-checked index: level 0 picks
            // the first tier, and a negative level or one at or past tiers.Length falls through to
            // the error log and null.
            for (var i = 0; i < value.tiers.Length; i++)
            {
                if (level == i)
                {
                    return value.tiers[i].sprite;
                }
            }
        }
        
        Debug.LogError($"Item '{itemType}' with level:{level} not found in database.");
        return null;
    }
    
    public string GetItemName(EHomeItem itemType, int level)
    {
        if (_previewItemsDictionary == null || _previewItemsDictionary.Count == 0)
        {
            Debug.LogError($"_previewItemsDictionary is not initialized or empty.");
            return null;
        }

        if (_previewItemsDictionary.TryGetValue(itemType, out var value))
        {
            for (var i = 0; i < value.tiers.Length; i++)
            {
                if (level == i)
                {
                    // The tier title is a localization key, and the returned text is whatever
                    // Localize gives for it.
                    return Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(value.tiers[i].title);
                }
            }
        }
        
        // Also reached when the type exists but the level has no tier, though the message names
        // only the type.
        Debug.LogError($"Item '{itemType}' not found in database.");
        return null;
    }
    
    public int GetHomeItemPrice(EHomeItem item, int level)
    {
        int price = 0;
        
        // Unlike the lookups above there is no empty-dictionary check, so any missing type just
        // yields a price of 0.
        if (!_itemsDictionary.TryGetValue(item, out var value))
        {
            Debug.LogError("Не могу узнать цену предмета");
            
            return price;
        }
        
        // The exponent is level minus 1 for starting items (Convert.ToInt32(true) is 1) and level
        // otherwise, and the result is truncated before the multiplier. Example: multiplyCost 2,
        // costWeight 5, starting item at level 3 gives 2^2*5 = 20, times the default 10 = 200; a
        // value of 2.7 would truncate to 2 first.
        var output = Mathf.Pow(value.multiplyCost, level - System.Convert.ToInt32(value.starting)) * value.costWeight;
        price = (int)output;
        return price * _costMultiplier;
    }

    public int GetCreativity(EHomeItem item, int level)
    {
        int creativity = 0;

        if (!_itemsDictionary.TryGetValue(item, out var value))
        {
            Debug.LogError("Не могу узнать цену предмета");

            return creativity;
        }

        // A starting item gives 0 at level 0, and its later levels shift down by one, so level 1
        // earns the base value. Example: creativity 10, multiplyCreativity 2, starting item at
        // level 3 gives levelValue 2 and 2^2*10 = 40; a non-starting item at level 0 gives 10.
        var baseCreativity = value.starting && level == 0 ? 0: value.creativity;
        var levelValue = value.starting && level != 0 ? level - 1: level;
        creativity = Mathf.RoundToInt(Mathf.Pow(value.multiplyCreativity, levelValue) * baseCreativity);

        return creativity;
    }

    public float GetRest(EHomeItem item, int level)
    {
        // A missing item yields 1 here, not the 0 that price and creativity return.
        float rest = 1f;

        if (!_itemsDictionary.TryGetValue(item, out var value))
        {
            Debug.LogError("Не могу узнать цену предмета");

            return rest;
        }
        // Mirrors GetCreativity, except that a starting item at level 0 gets 1 and the result is
        // not rounded. Example: rest 1.2, multiplyRest 1.1, non-starting item at level 2 gives
        // 1.1^2*1.2 = 1.452.
        var baseRest = value.starting && level == 0 ? 1: value.rest;
        var levelValue = value.starting && level != 0 ? level - 1: level;
        rest = Mathf.Pow(value.multiplyRest, levelValue) * baseRest;

        return rest;
    }

    /// <summary>
    /// Returned as assigned in the inspector, so this is null if the field was left empty.
    /// </summary>
    public SO_ActionFreshConfig GetActionFreshConfig()
    {
        return _actionFreshData;
    }

    public SO_TimeConfig GetTimeConfig()
    {
        return _timeConfig;
    }

    public SO_MiniaturesData GetMiniaturesData()
    {
        return _miniaturesConfig;
    }
}
