/*
 * Holds the starting day and clock time, the real length of an in-game day, and hour and minute
 * pairs at which the window, floor and star animations switch. All values are set in the inspector
 * and read through getters, and GameItemsDatabase hands the asset out through GetTimeConfig.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TimeConfig", menuName = "MyGame/TimeConfig")]
public class SO_TimeConfig : ScriptableObject
{
    [SerializeField]
    private int _currentDay = 1;
    public int CurrentDay => _currentDay;

    [SerializeField]
    private int _currentHours = 0;
    public int CurrentHours => _currentHours;
    
    [SerializeField]
    private int _currentMinutes = 0;
    
    /// <summary>
    /// Stored as an int but exposed as a float, so the value never has a fraction.
    /// </summary>
    public float CurrentMinutes => _currentMinutes;

    [SerializeField]
    private float _dayLengthInRealSeconds = 600f;
    public float DayLengthInRealSeconds => _dayLengthInRealSeconds;
    
    [Header("Скрывание анимации появления этажа на окне")]
    [SerializeField]
    private int _floorShowHour;
    public int FloorShowHour => _floorShowHour;
    
    [SerializeField]
    private int _floorShowMinutes;
    public int FloorShowMinutes => _floorShowMinutes;
    
    [Header("Скрывание анимации исчезания этажа на окне")]
    [SerializeField]
    private int _floorHideHour;
    public int FloorHideHour => _floorHideHour;
    
    [SerializeField]
    private int _floorHideMinutes;
    public int FloorHideMinutes => _floorHideMinutes;

    [Header("Скрывание анимации перехода стекла между двумя текстурами окна window_day на window_night. То есть ты всегда отображаешь неподвижную с  window_day. ")]
    [SerializeField]
    private int _startNightHour;
    public int StartNightHour => _startNightHour;
    [SerializeField]
    private int _startNightMinutes;
    public int StartNightMinutes => _startNightMinutes;
    
    [Header("Скрывание анимации появления звёзд")]
    [SerializeField]
    private int _starsShowHour;
    public int StarsShowHour => _starsShowHour;
    
    [SerializeField]
    private int _starsShowMinutes;
    public int StarsShowMinutes => _starsShowMinutes;
    
    [Header("Скрывание анимации скрытия звёзд")]
    [SerializeField]
    private int _starsHideHour;
    public int StarsHideHour => _starsHideHour;
    
    [SerializeField]
    private int _starsHideMinutes;
    public int StarsHideMinutes => _starsHideMinutes;
    
    
    [Header("Верните window_day локально когда закончили исполнение ")]
    [SerializeField]
    private int _windowDayShowHour;
    public int WindowDayShowHour => _windowDayShowHour;
    
    [SerializeField]
    private int _windowDayShowMinutes;
    public int WindowDayShowMinutes => _windowDayShowMinutes;


}
