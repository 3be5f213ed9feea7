/*
 * Tracks which home items the player owns and at which upgrade level, and keeps the scene's room
 * objects in step. Each HomeItem holds an array of upgrades, one RoomObject each, and the stored
 * level is an index into it. On Start, starting items are placed at tier 0 and the upgrade objects
 * of other items are removed. AddItem records a level, clears the item's shown upgrades, places
 * the chosen one and raises OnAddCurrentItem and then OnAddItem. Save hands the dictionary to
 * SaveSystem.Data, and Load copies it back and places the saved levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FurnitureManager : MonoBehaviour, ISave, ILoad
{
    /// <summary>
    /// Lookups by type walk this list in order, and the first entry with a matching type wins.
    /// </summary>
    [SerializeField] private List<HomeItem> _homeItems = new();

    private const int STARTING_TIER = 0;

    /// <summary>
    /// Maps an item type to its owned upgrade index, and a type that is missing here is not owned.
    /// </summary>
    private Dictionary<EHomeItem, int> _purchaisedItems = new();
    private Dictionary<EHomeItem, int> _savedNewItems = new();

    public static FurnitureManager Instance { get; private set; }

    public Dictionary<EHomeItem, int> PurchaisedItems => _purchaisedItems;
    public List<HomeItem> HomeItems => _homeItems;

    public event Action OnAddItem;

    public event Action<EHomeItem, int> OnAddCurrentItem;

    /// <summary>
    /// A second manager destroys only its own component, so the first Instance stays.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            return;
        }

        Destroy(this);
    }

    private void Start()
    {
        PlaceStartObjects();
    }

    /// <summary>
    /// Starting items go through AddItem with inOnStart set, which skips the photo camera reveal.
    /// </summary>
    private void PlaceStartObjects()
    {
        foreach (var item in _homeItems)
        {
            if (GameItemsDatabase.Instance.GetItemByType(item.type).starting)
            {
                AddItem(item.type, STARTING_TIER, true);
            }
            else
            {
                foreach (var upgrade in item.upgrades)
                {
                    upgrade.roomObject.Remove();
                }
            }
        }
    }

    private void RemoveStartHomeItem(EHomeItem item)
    {
        foreach (var homeItem in _homeItems)
        {
            if (homeItem.type == item)
            {
                homeItem.upgrades[STARTING_TIER].roomObject.Remove();
            }
        }
    }

    /// <summary>
    /// Throws NullReferenceException rather than returning null when no entry has that type.
    /// </summary>
    public HomeItem GetHomeItem(EHomeItem item)
    {
        foreach (var homeItem in _homeItems)
        {
            if (homeItem.type == item)
            {
                return homeItem;
            }
        }

        throw new NullReferenceException($"Cannot find HomeItem with type {item}");
    }

    private RoomObject GetRoomObject(EHomeItem itemType, int level)
    {
        var homeItme = GetHomeItem(itemType);
        // Valid levels run from 0 to upgrades.Length - 1, and any other value throws.
        if (level >= 0 && level < homeItme.upgrades.Length)
        {
            return homeItme.upgrades[level].roomObject;
        }

        throw new NullReferenceException($"Cannot find RoomObject with item {itemType} and level {level}");
    }

    /// <summary>
    /// On first purchase nothing is removed before placing. An upgrade from level 0 straight to 2
    /// removes levels 0, 1 and 2 first, then places level 2.
    /// </summary>
    public void AddItem(EHomeItem homeItemType, int level, bool inOnStart = false)
    {
        if (!_purchaisedItems.ContainsKey(homeItemType))
        {
            _purchaisedItems.Add(homeItemType, level);
        }
        else
        {
            //перебор всех уровней что бы деактивировать все, так как меняется только одно
            //а если активировать один до перебора меняя новыйм возникает ошибка при перепрыгивании больше одного уровня
            var homeItem = GetHomeItem(homeItemType);
            foreach (var upgrade in homeItem.upgrades)
            {
                upgrade.roomObject.Remove();
            }

            _purchaisedItems[homeItemType] = level;
        }

        GetRoomObject(homeItemType, level).Place(false);

        // OnAddCurrentItem fires first, and FinalSystem listens to it for the Suitcase.
        OnAddCurrentItem?.Invoke(homeItemType, level);
        OnAddItem?.Invoke();

        // The photo camera is shown only for a Photo bought outside start placement and outside
        // the photoInProgress phase.
        if (!inOnStart && homeItemType == EHomeItem.Photo &&
            ActionController.Instance.WorkActionSystem.Phase != EWorkPhase.photoInProgress)
        {
            HideObjectsForAnimations.Instance.ShowPhotoCamera(true);
        }
    }


    /// <summary>
    /// Для вывода апгрейдов доступных игроку
    /// </summary>
    public List<UpgradeView> GetAvailableItemsForPurchase(EHomeItem[] homeItemTypes)
    {
        // Each type yields at most one view, for the level after the owned one. An unowned type
        // has currentLevel -1 and offers level 0. A type owned at 1 with 3 upgrades offers 2, and
        // one owned at 2 offers nothing.
        List<UpgradeView> upgradeViews = new List<UpgradeView>();
        for (int i = 0; i < homeItemTypes.Length; i++)
        {
            var homeItem = GetHomeItem(homeItemTypes[i]);

            int currentLevel = _purchaisedItems.TryGetValue(homeItemTypes[i], out int level)
                ? level
                : -1;

            for (int j = 0; j < homeItem.upgrades.Length; j++)
            {
                if (j == currentLevel + 1)
                {
                    upgradeViews.Add(new UpgradeView(j, homeItemTypes[i]));
                }
            }
        }

        return upgradeViews;
    }


    public bool HasItem(EHomeItem homeItem)
    {
        foreach (var purchasedItem in _purchaisedItems)
        {
            if (purchasedItem.Key == homeItem)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns -1 for an item that is not owned, the same value GetAvailableItemsForPurchase uses
    /// for not owned.
    /// </summary>
    public int GetItemsLevel(EHomeItem homeItem)
    {
        foreach (var purchasedItem in _purchaisedItems)
        {
            if (purchasedItem.Key == homeItem)
            {
                return purchasedItem.Value;
            }
        }

        return -1;
    }

    /// <summary>
    /// Starts from 1 and adds the database creativity of every upgrade of every listed item,
    /// whether owned or not.
    /// </summary>
    public int GetMaxCreativity()
    {
        var creativity = 1;

        var database = GameItemsDatabase.Instance;

        foreach (var homeItem in _homeItems)
        {
            for (int i = 0; i < homeItem.upgrades.Length; i++)
            {
                creativity += database.GetCreativity(homeItem.type, i);
            }
        }

        return creativity;
    }

    /// <summary>
    /// Counts every upgrade except tier 0 of starting items, so a starting item with 3 upgrades
    /// adds 2.
    /// </summary>
    public int GetAllitemsPlayerCanBuy()
    {
        var size = 0;

        var database = GameItemsDatabase.Instance;

        foreach (var homeItem in _homeItems)
        {
            for (int i = 0; i < homeItem.upgrades.Length; i++)
            {
                if (database.GetItemByType(homeItem.type).starting && i == STARTING_TIER)
                {
                    continue;
                }

                ++size;
            }
        }

        return size;
    }

    public void Save()
    {
        // Assigns the live dictionary itself, so later purchases also show up in
        // SaveSystem.Data.purchaisedItems.
        SaveSystem.Data.purchaisedItems = _purchaisedItems;
    }

    public void Load()
    {
        _purchaisedItems.Clear();
        _purchaisedItems = new Dictionary<EHomeItem, int>(SaveSystem.Data.purchaisedItems);

        foreach (var purchasedItem in _purchaisedItems)
        {
            // A starting item saved above tier 0 has its tier-0 object removed before the saved
            // level is placed.
            if (GameItemsDatabase.Instance.GetItemByType(purchasedItem.Key).starting && purchasedItem.Value != STARTING_TIER)
            {
                RemoveStartHomeItem(purchasedItem.Key);
            }

            GetRoomObject(purchasedItem.Key, purchasedItem.Value).Place(true);
        }

        // Only OnAddItem is raised here, so FinalSystem's Suitcase handler does not run on load.
        OnAddItem?.Invoke();
    }
}

/// <summary>
/// The position of each entry in upgrades is the level number that AddItem and the saved dictionary
/// use.
/// </summary>
[Serializable]
public class HomeItem
{
    public EHomeItem type;
    public Upgrade[] upgrades;
}

[Serializable]
public class Upgrade
{
    public RoomObject roomObject;
}

/// <summary>
/// Pairs an item type with the one level that GetAvailableItemsForPurchase offers for it.
/// </summary>
public class UpgradeView
{
    public int level;
    public EHomeItem homeItemType;

    public UpgradeView(int level, EHomeItem homeItemType)
    {
        this.level = level;
        this.homeItemType = homeItemType;
    }
}
