/*
 * Keeps runtime state for every configured miniature and group: which miniatures are opened, which
 * one is selected to paint, and which groups creativity has unlocked. Start builds both lists from
 * config and then applies the current creativity, and later creativity changes open more groups.
 * Other systems query counts, lock state and the selected type through it. Save and Load store the
 * opened types and the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiniaturesSystem : MonoBehaviour, ISave, ILoad
{
    public static MiniaturesSystem Instance;

    public event Action OnGroupOpened;
    public event Action OnMiniatureOpened;

    private SO_MiniaturesData MiniaturesData => GameItemsDatabase.Instance.GetMiniaturesData();

    private List<Miniature> _miniatures = new List<Miniature>();
    private List<MiniaguresGroup> _groups = new List<MiniaguresGroup>();

    private void Awake()
    {
        Instance = this;
    }
    
    /// <summary>
    /// The lists are filled here, so Find-based queries made before Start find nothing.
    /// </summary>
    private void Start()
    {
        InitializeMiniatures();
        
        PlayerStatsSystem.Instance.OnChangeCreativity += UpdateLockStatus;
        
        UpdateLockStatus(PlayerStatsSystem.Instance.OverallCreativity);
    }

    private void OnDestroy()
    {
        PlayerStatsSystem.Instance.OnChangeCreativity -= UpdateLockStatus;
    }
    
    private void InitializeMiniatures()
    {
        foreach (var miniature in MiniaturesData.miniatures)
        {
            _miniatures.Add(new Miniature(miniature));
        }
        
        foreach (var group in MiniaturesData.miniatureGroups)
        {
            _groups.Add(new MiniaguresGroup(group));
        }
    }

    /// <summary>
    /// Groups are only opened here and are never relocked when creativity falls. OnGroupOpened
    /// fires on every call, whether or not any group changed.
    /// </summary>
    private void UpdateLockStatus(int creativity)
    {
        foreach (MiniaguresGroup group in _groups)
        {
            if (creativity >= group.minCreativityToGet)
            {
                group.isOpened = true;
            }
        }
        
        OnGroupOpened?.Invoke();
    }

    /// <summary>
    /// Find returns null for a type missing from config, so these lookups expect a configured type.
    /// </summary>
    public bool IsMiniatureOpended(EMiniatureModelType miniatureModelType)
    {
        return _miniatures.Find(x => x.miniatureModelType == miniatureModelType).isOpened;
    }
    
    public bool IsMiniatureSelectedToPaint(EMiniatureModelType miniatureModelType)
    {
        return _miniatures.Find(x => x.miniatureModelType == miniatureModelType).isSelectedToPaint;
    }

    /// <summary>
    /// Requires one miniature to be selected, as set by PaintThis or Load.
    /// </summary>
    public MiniatureData GetMiniatureToPaint()
    {
        EMiniatureModelType type = _miniatures.Find(x => x.isSelectedToPaint).miniatureModelType;
        
        return MiniaturesData.GetMiniatureData(type);
    }

    public MiniatureData GetMiniatureData(EMiniatureModelType miniatureModelType)
    {
        return MiniaturesData.GetMiniatureData(miniatureModelType);
    }
        
    public List<EMiniatureModelType> GetMiniatures(EMiniatureType groupType)
    {
        List<EMiniatureModelType> miniatures = new List<EMiniatureModelType>();
        
        foreach (Miniature miniature in _miniatures)
        {
            if(miniature.groupType == groupType)
                miniatures.Add(miniature.miniatureModelType);
        }

        return miniatures;
    }

    /// <summary>
    /// Clears every other selection in the same pass, so at most one stays selected. A type
    /// matching no miniature leaves none selected.
    /// </summary>
    public void PaintThis(EMiniatureModelType miniatureModelType)
    {
        foreach (Miniature miniature in _miniatures)
        {
            miniature.isSelectedToPaint = miniature.miniatureModelType == miniatureModelType;
        }
    }

    public void OpenMiniature(EMiniatureModelType miniatureModelType)
    {
        _miniatures.Find(x => x.miniatureModelType == miniatureModelType).SetOpen();
        OnMiniatureOpened?.Invoke();
    }

    public int GetCountOfOpendMiniaturesInGroup(EMiniatureType groupType)
    {
        int count = 0;
        
        foreach (Miniature miniature in _miniatures)
        {
            if(miniature.groupType == groupType && miniature.isOpened)
                count++;
        }
        
        return count;
    }
    
    public int GetMaxCountOfMiniaturesInGroup(EMiniatureType groupType)
    {
        int count = 0;
        
        foreach (Miniature miniature in _miniatures)
        {
            if(miniature.groupType == groupType)
                count++;
        }
        
        return count;
    }

    public bool IsGroupOpened(EMiniatureType groupType)
    {
        return _groups.Find(x => x.groupType == groupType).isOpened;
    }

    /// <summary>
    /// Counts opened miniatures only in unlocked groups. Each miniature triggers a Find over the
    /// groups.
    /// </summary>
    public int GetAllOpenedMiniaturesCount()
    {
        int count = 0;

        foreach (var miniature in _miniatures)
        {
            if (IsGroupOpened(miniature.groupType) && miniature.isOpened)
                count++;
        }
        
        return count;
    }
    
    public void Save()
    {
        // Stores only the opened types and the single selected type. As with GetMiniatureToPaint,
        // a selection must exist for this Find.
        SaveSystem.Data.opendMiniatures = _miniatures.Where(m => m.isOpened).Select(m => m.miniatureModelType).ToList();
        
        SaveSystem.Data.selectedToPaint = _miniatures.Find(m => m.isSelectedToPaint).miniatureModelType;
    }

    /// <summary>
    /// Opened flags can only be turned on here, so miniatures opened before Load stay opened. The
    /// selection is rewritten for every miniature, and a saved type matching none leaves nothing
    /// selected. The lock status is applied again afterwards.
    /// </summary>
    public void Load()
    {
        var opened = new HashSet<EMiniatureModelType>(SaveSystem.Data.opendMiniatures);

        foreach (var miniature in _miniatures)
        {
            if (!miniature.isOpened)
            {
                miniature.isOpened = opened.Contains(miniature.miniatureModelType);
            }
            
            miniature.isSelectedToPaint = (SaveSystem.Data.selectedToPaint == miniature.miniatureModelType);
        }

        UpdateLockStatus(PlayerStatsSystem.Instance.OverallCreativity);
    }
}
