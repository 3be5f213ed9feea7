/*
 * Catalogues miniature models and the groups they belong to. It answers lookups by model or group
 * type with sprites, localized names, prices, paint stats and the creativity needed to unlock a
 * group. Every lookup is a linear scan in which the first matching entry wins. Methods that use
 * foreach throw NullReferenceException with a message when nothing matches, while methods that use
 * List.Find get null and throw when they read its field. The buy price also reads
 * GameItemsDatabase.Instance, so it needs that singleton to have woken first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MiniaturesData", menuName = "MyGame/MiniaturesData")]
public class SO_MiniaturesData : ScriptableObject
{
    /// <summary>
    /// Loads data saved under the old field name rows into this list, so existing assets keep their
    /// entries.
    /// </summary>
    [FormerlySerializedAs("rows")]
    public List<MiniatureData> miniatures = new List<MiniatureData>();
    public List<MiniaguresGroup> miniatureGroups = new List<MiniaguresGroup>();

    public int autoSellTime = 30;
    public int autoSellTimeIfAlreadyHasInCollection = 5;

    public MiniatureData GetMiniatureData(EMiniatureModelType modelType)
    {
        foreach (var mini in miniatures)
        {
            if (mini.miniatureModelType == modelType)
            {
                return mini; 
            }
        }
        
        // Thrown explicitly so the message names the missing type, unlike the Find-based getters
        // below.
        throw new NullReferenceException($"Cant find mini with type:{modelType}");
    }

    public Sprite GetMiniatureRoomSprite(EMiniatureModelType modelType)
    {
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.colorRoomSprite;
    }
    
    public string GetMiniatureName(EMiniatureModelType miniatureModelType)
    {
        foreach (var row in miniatures)
        {
            if (row.miniatureModelType == miniatureModelType)
            {
                return Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(row.name);
            }
        }
        
        throw new NullReferenceException($"Cant find name fot miniature: {miniatureModelType}");
    }

    public Sprite GetMiniatureMarketSprite(EMiniatureModelType miniatureModelType)
    {
        foreach (var row in miniatures)
        {
            if (row.miniatureModelType == miniatureModelType)
            {
                return row.marketSprite;
            }
        }
        
        throw new NullReferenceException($"Cant find sprite fot miniature: {miniatureModelType}");
    }

    public Sprite GetGroupSprite(EMiniatureType groupType)
    {
        foreach (var row in miniatureGroups)
        {
            if (row.groupType == groupType)
            {
                return row.sprite;
            }
        }
        
        throw new NullReferenceException($"Cant find sprite fot group: {groupType}");
    }

    public int GetMiniatureBuyPrice(EMiniatureModelType modelType)
    {
        // An openCost of 25 with the default multiplier of 10 gives 250.
        return GetMiniatureData(modelType).openCost * GameItemsDatabase.Instance.CostMultiplier;
    }

    public int GetMiniatureSellPrice(EMiniatureModelType modelType)
    {
        // The float sell cost is truncated, so 12.9 gives 12, and unlike the buy price it is not
        // scaled by the multiplier.
        return (int)GetMiniatureData(modelType).sellCost;
    }

    public int GetDefaultPaintTime(EMiniatureModelType modelType)
    {
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.defaultSpeed;
    }

    public string GetGroupName(EMiniatureModelType modelType)
    {
        // Resolves in two steps, from model to group type and from group type to group entry, then
        // localizes that group's name key; a model or group missing at either step throws.
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        var type = data.groupType;
        var value = miniatureGroups.Find(x => x.groupType == type);
        
        return Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(value.name);
    }
    
    public EMiniatureType GetGroupType(EMiniatureModelType modelType)
    {

        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.groupType;
    }
    
    public float GetMiniaturePaintCoefficient(EMiniatureModelType modelType)
    {
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.coefficiennt;
    }

    public int GetMinCreativityToUnlockGroup(EMiniatureType groupType)
    {
        var group = miniatureGroups.Find(x => x.groupType == groupType);
        return group.minCreativityToGet;
    }
    
    public Sprite GetUnpaintedMiniSprite(EMiniatureModelType modelType)
    {
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.greyRoomSprite;
    }

    public int GetMiniatureLevel(EMiniatureModelType modelType)
    {
        var data = miniatures.Find(x => x.miniatureModelType == modelType);
        return data.level;
    }
    
    public List<int> GetCreativityListForAllPacks()
    {
        // Keeps the order of miniatureGroups without sorting and returns one value per entry,
        // duplicates included.
        return miniatureGroups.Select(group => group.minCreativityToGet).ToList();
    }
}

[Serializable]
public class MiniatureData
{
    [Header("Market")]
    public EMiniatureType groupType;
    public EMiniatureModelType miniatureModelType;
    public string name;
    public int level;
    public int openCost;
    public float sellCost;
    public bool isSelectedToPaint = false;
    public bool isOpened = false;
    
    [Header("Stats")]
    public int defaultSpeed;
    public float minSpeed;
    public float coefficiennt;
    public int creativityIfSave;
    
    [Header("Other")]
    public Sprite colorRoomSprite;
    public Sprite greyRoomSprite;
    public Sprite marketSprite;
    public string standUpWithMini;
    public string placeMiniToPhoto;
    public string moveAnimationPrefix;
}

[Serializable]
public class MiniaguresGroup
{
    public EMiniatureType groupType;
    public Sprite sprite;
    public string name;
    public int minCreativityToGet;
    public bool isOpened = false;

    /// <summary>
    /// Copies each field; the sprite stays the same object reference rather than a new sprite.
    /// </summary>
    public MiniaguresGroup(MiniaguresGroup source)
    {
        groupType = source.groupType;
        sprite = source.sprite;
        name = source.name;
        minCreativityToGet = source.minCreativityToGet;
        isOpened = source.isOpened;
    }
}
