/*
 * Keeps one scene-wide tally of creativity and two rest multipliers that come from purchased
 * furniture. Start subscribes to furniture and miniature events, computes rest once and shows the
 * creativity number. After that, each furniture or miniature event adds its creativity, raises
 * OnChangeCreativity and refreshes the display. Rest values are rebuilt from the whole purchased
 * list each time rather than adjusted step by step. Save and Load exchange only the creativity
 * total with SaveSystem.Data, and Load also rebuilds rest.
 */
using System;
using UnityEngine;

/// <summary>
/// Система управления характеристиками игрока и мебелью. Здесь происходит просчет статистики игрока,
/// связанной с покупками мебели и предметов.
/// </summary>
public class PlayerStatsSystem : MonoBehaviour, ISave, ILoad
{
    public static PlayerStatsSystem Instance { get; private set; }
    /// <summary>
    /// Starts at 1, but Load replaces it outright, discarding whatever had accumulated before.
    /// </summary>
    public int OverallCreativity { get; private set; } = 1;

    public float RestFromTV { get; private set; }
    public float RestFromSleep { get; private set; }

    public event Action< int> OnChangeCreativity;
    public event Action<float> OnChangeRest;
    public event Action<float> OnChangeMoney;
    [SerializeField]
    private DigitsVisual _digitsVisual;

    /// <summary>
    /// The first instance becomes Instance; any later copy destroys its whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private void Start()
    {
        // Needs the FurnitureManager and MiniaturePaintSystem singletons to be set before this
        // Start runs.
        FurnitureManager.Instance.OnAddItem += AddItemHandle;
        FurnitureManager.Instance.OnAddCurrentItem += AddCurrentItemHandle;
        MiniaturePaintSystem.Instance.OnMiniatureSaved += AddMiniatureItemHandle;

        AddItemHandle();

        _digitsVisual.Show(OverallCreativity);
    }

    private void OnDestroy()
    {
        FurnitureManager.Instance.OnAddItem -= AddItemHandle;
        FurnitureManager.Instance.OnAddCurrentItem -= AddCurrentItemHandle;
        MiniaturePaintSystem.Instance.OnMiniatureSaved -= AddMiniatureItemHandle;
    }

    private void AddCurrentItemHandle(EHomeItem homeItem, int level)
    {
        int creativity = GameItemsDatabase.Instance.GetCreativity(homeItem, level);
        // Creativity only grows here; the database value for the item and level is added to the
        // total, not substituted for it.
        OverallCreativity += creativity;

        OnChangeCreativity?.Invoke(OverallCreativity);

        _digitsVisual.Show(OverallCreativity);
    }

    private void AddMiniatureItemHandle(int creativity)
    {
        OverallCreativity += creativity;
        
        OnChangeCreativity?.Invoke(OverallCreativity);

        _digitsVisual.Show(OverallCreativity);
    }
    private void AddItemHandle()
    {
        // Both start at 1, so an empty purchase list, or items of other types, leave the
        // multipliers at 1. Example: an armchair with rest 1.2 and a console with rest 1.5 give
        // RestFromTV 1.8.
        float restTV = 1;
        float restSleep = 1;

        foreach (var item in FurnitureManager.Instance.PurchaisedItems)
        {
            EHomeItem type = item.Key;
            float tempRest = GameItemsDatabase.Instance.GetRest(type, item.Value);

            restTV *= GetRestValueFromTV(type, tempRest);
            restSleep *= GeteRestValueFromSleep(type, tempRest);
        }

        RestFromTV = restTV;
        RestFromSleep = restSleep;
    }
    
    /// <summary>
    /// Возвращает значение отдыха, если предмет влияет на отдых от ТВ, иначе 1.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="restValue"></param>
    private float GetRestValueFromTV(EHomeItem type, float restValue)
    {
        if (type == EHomeItem.Armchair ||
            type == EHomeItem.Console ||
            type == EHomeItem.Computer)
            return restValue;
        else
            return 1;
    }

    public float GeteRestValueFromSleep(EHomeItem type, float restValue)
    {
        if(type == EHomeItem.Bed)
            return restValue;
        else
            return 1;
    }
    public void Save()
    {
        SaveSystem.Data.overallCreativity = OverallCreativity;
    }

    public void Load()
    {
        OverallCreativity = SaveSystem.Data.overallCreativity;
        OnChangeCreativity?.Invoke(OverallCreativity);
        _digitsVisual.Show(OverallCreativity);

        AddItemHandle();// Пересчет отдыха после покупок при старте игры.
    }
}
