/*
 * Keeps the player's money in a scene-wide instance set in Awake. Start seeds it from the config's
 * start money, Load replaces it from save data and Save writes it back. Each change raises
 * OnMoneyChanged and refreshes the digits display.
 */
using System;

using UnityEngine;

using Cysharp.Threading.Tasks;

public class MoneyService : MonoBehaviour, ISave, ILoad
{
    public static MoneyService Instance {get; private set;}

    [SerializeField] private DigitsVisual _digitsVisual;
    public int CurrentMoney {get; private set;}

    public event Action<int> OnMoneyChanged;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        CurrentMoney = GameItemsDatabase.Instance.GetActionFreshConfig().StartMoney;
        
        OnMoneyChanged?.Invoke(CurrentMoney);
        _digitsVisual.Show(CurrentMoney);
    }

    public bool IsEnoughMoney(int amount) => CurrentMoney >= amount;

    public void Buy(int amount)
    {
        // Example: with 50, Buy(80) throws and leaves money unchanged, while Buy(50) leaves 0.
        if(!IsEnoughMoney(amount)) throw new Exception($"Not Enough Money to buy this for {amount}; Current money: {CurrentMoney}");

        RemoveMoney(amount);
    }
    public void AddMoney(int value)
    {
       CurrentMoney += value;

        OnMoneyChanged?.Invoke(CurrentMoney);
        // The event fires even for a zero change, and only the display refresh is skipped.
        if(value != 0) _digitsVisual.Show(CurrentMoney);
    }

    private void RemoveMoney(int value)
    {
        CurrentMoney -= value;

        OnMoneyChanged?.Invoke(CurrentMoney);
        if(value != 0) _digitsVisual.Show(CurrentMoney);
    }

    public void Save()
    {
        SaveSystem.Data.money = CurrentMoney;
    }

    public void Load()
    {
        CurrentMoney = SaveSystem.Data.money;
        
        _digitsVisual.Show(CurrentMoney);

        OnMoneyChanged?.Invoke(CurrentMoney);
    }
}
