/*
 * Keeps an in-game clock that advances every frame from real time, scaled so that 24 game hours
 * last the configured DayLengthInRealSeconds. On each change of the rounded minute it publishes
 * the formatted time and checks the configured hour/minute thresholds, raising the lighting events
 * that DayNightSystem listens to. Day rollover raises OnDayChanged. Start seeds day, hour and
 * minute from the time config, and Save/Load persist only the day.
 */
using System;
using UnityEngine;

public class GameTimeSystem : MonoBehaviour, ISave, ILoad
{
    public static GameTimeSystem Instance { get; private set; }
    private SO_TimeConfig TimeConfig => GameItemsDatabase.Instance.GetTimeConfig();

    public event Action<string> OnTimeChanged;
    public event Action<int> OnDayChanged;

    public event Action OnFloorShow;
    public event Action OnFloorHide;
    public event Action OnNightStart;
    public event Action OnStarsShow;
    public event Action OnStarsHide;
    public event Action OnWindowDayShow;

    /// <summary>
    /// 1440 game minutes spread over the real day length; a 720-second day gives 2 game minutes per
    /// real second.
    /// </summary>
    public float GameMinutesPerRealSecond => TOTAL_GAME_MINUTES / TimeConfig.DayLengthInRealSeconds;
    public string CurrentTimeString => $"{_currentHours:00}:{Mathf.FloorToInt(_currentMinutes):00}";

    private const float MINUTES_IN_HOUR = 60.0f;
    private const int HOURS_IN_DAY = 24;
    private const float TOTAL_GAME_MINUTES = MINUTES_IN_HOUR * HOURS_IN_DAY;

    private int _currentDay = 1;
    private int _currentHours;
    private float _currentMinutes;
    /// <summary>
    /// Starts at -1, which no rounded minute can equal, so the first Update always publishes the
    /// time and evaluates the thresholds.
    /// </summary>
    private int _lastNotifiedMinute = -1;

    public float TotalGameMinutes => _currentHours * MINUTES_IN_HOUR + _currentMinutes;
    public int GetCurrentDay => _currentDay;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Start assigns the day from the config, so a day restored by Load before Start runs is
        // replaced here.
        _currentDay = TimeConfig.CurrentDay;
        _currentHours = TimeConfig.CurrentHours;
        _currentMinutes = TimeConfig.CurrentMinutes;
    }

    private void Update()
    {
        _currentMinutes += GameMinutesPerRealSecond * Time.deltaTime;

        // A loop rather than a single check, so a long frame that adds more than an hour still
        // carries fully; 59 + 125 = 184 minutes becomes 4 minutes and 3 more hours.
        while (_currentMinutes >= MINUTES_IN_HOUR)
        {
            _currentMinutes -= MINUTES_IN_HOUR;
            _currentHours++;
        }

        if (_currentHours >= HOURS_IN_DAY)
        {
            _currentHours %= HOURS_IN_DAY;
            _currentDay++;
            OnDayChanged?.Invoke(_currentDay);
        }

        int currentMinuteInt = Mathf.RoundToInt(_currentMinutes);
        // Events are only evaluated when the rounded minute changes, not on every frame.
        if (currentMinuteInt != _lastNotifiedMinute)
        {
            _lastNotifiedMinute = currentMinuteInt;
            OnTimeChanged?.Invoke(CurrentTimeString);

            // Floor light show and hide
            if (_currentHours == TimeConfig.FloorShowHour && _currentMinutes >= TimeConfig.FloorShowMinutes)
            {
                OnFloorShow?.Invoke();
            }

            if (_currentHours == TimeConfig.FloorHideHour && _currentMinutes >= TimeConfig.FloorHideMinutes)
            {
                OnFloorHide?.Invoke();
            }

            // Night settings
            if (_currentHours == TimeConfig.StartNightHour && _currentMinutes >= TimeConfig.StartNightMinutes)
            {
                OnNightStart?.Invoke();
            }

            // Stars show and hide
            if (_currentHours == TimeConfig.StarsShowHour && _currentMinutes >= TimeConfig.StarsShowMinutes)
            {
                OnStarsShow?.Invoke();
            }

            if (_currentHours == TimeConfig.StarsHideHour && _currentMinutes >= TimeConfig.StarsHideMinutes)
            {
                OnStarsHide?.Invoke();
            }

            if (_currentHours == TimeConfig.WindowDayShowHour && _currentMinutes >= TimeConfig.WindowDayShowMinutes)
            {
                OnWindowDayShow?.Invoke();
            }
        }
    }

    public float GetGameMinutesFromHours(int hours, int minutes)
    {
        // For example, (19, 30) gives 1170.
        return hours * MINUTES_IN_HOUR + minutes;
    }

    public void Save()
    {
        SaveSystem.Data.currentDay = _currentDay;
    }

    public void Load()
    {
        _currentDay = SaveSystem.Data.currentDay;
    }
}
