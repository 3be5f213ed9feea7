/*
 * Manages the shelf places that display saved miniatures. It puts each new figure in a random free
 * place, reports free and used places, and stores each place's type and occupied flag through
 * SaveSystem.Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiniatureSaveSystem : MonoBehaviour, ISave, ILoad
{
    public static MiniatureSaveSystem Instance;

    public event Action OnAddMiniatureToShelf;
    
    [SerializeField] private List<MiniatureShelfPlace> _shelfPlaces = new List<MiniatureShelfPlace>();

    private SO_MiniaturesData MiniaturesConfig => GameItemsDatabase.Instance.GetMiniaturesData();

    public int ShelfCapacity => _shelfPlaces.Count;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Orders the free places by a random key and takes the first. First throws when no place is
    /// free, so callers check HasPlace beforehand, as SaveMiniature does.
    /// </summary>
    private MiniatureShelfPlace GetRandomPlace()
    {
        return _shelfPlaces
            .Where(p => !p.IsOcupied)
            .OrderBy(_ => UnityEngine.Random.value)
            .First();
    }

    public void PlaceMiniature(EMiniatureModelType type)
    {
        GetRandomPlace().PlaceMiniature(type, MiniaturesConfig.GetMiniatureRoomSprite(type));
        OnAddMiniatureToShelf?.Invoke();
    }

    public bool HasPlace()
    {
        foreach (var miniatureShelfPlace in _shelfPlaces)
        {
            if(!miniatureShelfPlace.IsOcupied)
                return true;
        }

        return false;
    }

    public int GetSavedMiniaturesCount()
    {
        int count = 0;
        
        foreach (var miniatureShelfPlace in _shelfPlaces)
        {
            if(miniatureShelfPlace.IsOcupied)
                count++;
        }

        return count;
    }

    public void Save()
    {
        // Rebuilt on each save with one entry per place, in the same order that Load reads them
        // back by index.
        SaveSystem.Data.shelfPlaces = new List<ShelfPlace>(_shelfPlaces.Count);
        
        foreach (var shelf in _shelfPlaces)
        {
            ShelfPlace data = new ShelfPlace
            {
                miniatureType = shelf.ModelType,
                isOcupied = shelf.IsOcupied
            };
            
            SaveSystem.Data.shelfPlaces.Add(data);
        }
    }

    public void Load()
    {
        List<ShelfPlace> savedPlaceses = SaveSystem.Data.shelfPlaces;

        // Expects the saved list to have at least as many entries as there are places. Extra saved
        // entries are ignored, and places with no saved figure keep their current state.
        for (int i = 0; i < _shelfPlaces.Count; i++)
        {
            EMiniatureModelType saveType = savedPlaceses[i].miniatureType;
            // none marks an empty place; empty places are left untouched, not cleared.
            if (saveType != EMiniatureModelType.none)
                _shelfPlaces[i].PlaceMiniature(saveType, MiniaturesConfig.GetMiniatureRoomSprite(saveType));
        }
    }
}
