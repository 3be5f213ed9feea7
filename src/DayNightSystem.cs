/*
 * Drives the room's lighting through the day-night cycle by reacting to GameTimeSystem clock
 * events with DOTween fades. Each handler first snaps its target to the starting state (alpha 0 or
 * 1, or the opposite global colour) and then tweens toward the end state, so every fade covers its
 * full range whatever the previous state was. Night start darkens the global light and reveals the
 * window sprite, and the day-window event reverses both. Floor, window-light and star events fade
 * independently. The night fade length is derived from the time config once, in Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class DayNightSystem : MonoBehaviour
{
    [Header("Global light")]
    [SerializeField] private Light2D _globalLight;
    [SerializeField] private Color _globalColorDay = new Color(0.92941177f, 1, 0.98039216f);
    [SerializeField] private Color _globalColorNight = new Color(0.41568628f, 0.69411767f, 0.99215686f);
    [SerializeField] private Ease _easeGlobalLight = Ease.Linear;
    [SerializeField] private float _durationToDay = 15;
    /// <summary>
    /// Real seconds the global light takes to go from the day colour to the night colour. It is not
    /// set in the inspector; Start computes it so the fade ends at 20:30 game time.
    /// </summary>
    private float _durationToNight;

    [Header("Table lamp")]
    [SerializeField] private float _tableLampFadeDuration = 15;
    [SerializeField] private Ease _tableLampFadeEase = Ease.Linear;

    [Header("Window lights")]
    [SerializeField] private SpriteRenderer _window;
    [SerializeField] private Light2D[] _windowLights;
    [SerializeField] private float _windowFadeDuration = 20;
    [SerializeField] private Ease _windowFadeEase = Ease.Linear;
    [SerializeField] private float _windowHideDuration = 15;
    [SerializeField] private Ease _windowHideEase = Ease.Linear;

    [Header("Floor light")]
    [SerializeField] private SpriteRenderer _lightOnTheFloor;
    [SerializeField] private float _floorShowDuration = 15;
    [SerializeField] private Ease _easeFloorShow = Ease.Linear;
    [SerializeField] private float _floorHideDuration = 15;
    [SerializeField] private Ease _easeFloorHide = Ease.Linear;

    [Header("Stars")]
    [SerializeField] private SpriteRenderer _stars;
    [SerializeField] private float _starsAnimationDuration = 6f;
    [SerializeField] private Ease _starsEase = Ease.Linear;

    private bool _isNight;

    private void Start()
    {
        // Runs in Start rather than Awake because it reads GameTimeSystem.Instance, which is
        // assigned in GameTimeSystem's Awake, and Unity runs every active object's Awake before
        // any Start.
        _durationToNight = GetGlobalLightChangeDuration();

        SleepActionSystem sleepActionSystem = ActionController.Instance.SleepActionSystem;
        sleepActionSystem.OnStartSleep += SleepStartHandler;
        sleepActionSystem.OnFinishSleep += SleepFinishHandler;

        GameTimeSystem gameTimeSystem = GameTimeSystem.Instance;
        gameTimeSystem.OnFloorShow += FloorShowHandler;
        gameTimeSystem.OnFloorHide += FloorHideHandler;
        gameTimeSystem.OnNightStart += NightStartHandler;
        gameTimeSystem.OnStarsShow += StarsShowHandler;
        gameTimeSystem.OnStarsHide += StarsHideHandler;
        gameTimeSystem.OnWindowDayShow += WindowDayShowHandler;
    }

    private void OnDestroy()
    {
        SleepActionSystem sleepActionSystem = ActionController.Instance.SleepActionSystem;
        sleepActionSystem.OnStartSleep -= SleepStartHandler;
        sleepActionSystem.OnFinishSleep -= SleepFinishHandler;

        GameTimeSystem gameTimeSystem = GameTimeSystem.Instance;
        gameTimeSystem.OnFloorShow -= FloorShowHandler;
        gameTimeSystem.OnFloorHide -= FloorHideHandler;
        gameTimeSystem.OnNightStart -= NightStartHandler;
        gameTimeSystem.OnStarsShow -= StarsShowHandler;
        gameTimeSystem.OnStarsHide -= StarsHideHandler;
        gameTimeSystem.OnWindowDayShow -= WindowDayShowHandler;
    }

    private void SleepStartHandler()
    {
    }

    private void SleepFinishHandler()
    {
    }

    private void FloorShowHandler()
    {
        // Floor Light
        void InitializeFloorLightTransparency()
        {
            Color newColor = _lightOnTheFloor.color;
            newColor.a = 0;
            _lightOnTheFloor.color = newColor;
        }

        void FadeInFloorLight()
        {
            _lightOnTheFloor.DOFade(1.0f, _floorShowDuration)
                .SetEase(_easeFloorShow);
        }

        // Window Lights
        void FadeInWindowLights()
        {
            // C# gives each foreach pass a fresh windowLight variable, so each tween's lambdas
            // capture their own light rather than the last one in the array.
            foreach (Light2D windowLight in _windowLights)
            {
                Color originalColor = windowLight.color;
                originalColor.a = 0;
                windowLight.color = originalColor;

                // A getter/setter tween animates the whole colour, but the target keeps the
                // light's own RGB, so only alpha changes. It reuses the floor timing so the window
                // lights and the floor patch fade together.
                DOTween.To(() => windowLight.color, x => windowLight.color = x, 
                    new Color(originalColor.r, originalColor.g, originalColor.b, 1f), 
                    _floorShowDuration).SetEase(_easeFloorShow);
            }
        }

        InitializeFloorLightTransparency();
        FadeInFloorLight();
        FadeInWindowLights();
    }

    private void FloorHideHandler()
    {
        //FloorLight
        void FadeOutFloorLight()
        {
            _lightOnTheFloor.DOFade(0, _floorHideDuration)
                .SetEase(_easeFloorHide);
        }

        // Window Lights
        void FadeOutWindowLights()
        {
            foreach (Light2D windowLight in _windowLights)
            {
                Color originalColor = windowLight.color;
                // Forced to fully opaque first so the fade-out always runs from alpha 1 to 0.
                originalColor.a = 1;
                windowLight.color = originalColor;

                DOTween.To(() => windowLight.color, x => windowLight.color = x, 
                    new Color(originalColor.r, originalColor.g, originalColor.b, 0f), 
                    _floorHideDuration).SetEase(_easeFloorHide);
            }
        }

        FadeOutFloorLight();
        FadeOutWindowLights();
    }

    private void NightStartHandler()
    {
        // Window
        void InitializeWindowTransparency()
        {
            Color windowNewColor = _window.color;
            windowNewColor.a = 0;
            _window.color = windowNewColor;
        }

        void FadeInWindow()
        {
            _window.DOFade(1.0f, _windowFadeDuration)
                .SetEase(_windowFadeEase);
        }

        // Global Light
        void FadeGlobalToNight()
        {
            // Snapped to the day colour before tweening so the night fade always starts from day,
            // regardless of where an earlier tween left the light.
            _globalLight.color = _globalColorDay;

            // Lasts _durationToNight real seconds; with a computed value of 90, the light reaches
            // the night colour 90 real seconds after night start.
            DOTween.To(() => _globalLight.color, x => _globalLight.color = x, _globalColorNight, _durationToNight)
                .SetEase(_easeGlobalLight);
        }

        _isNight = true;
        InitializeWindowTransparency();
        FadeInWindow();
        FadeGlobalToNight();
    }

    private void StarsShowHandler()
    {
        void InitializeStarsTransparency()
        {
            Color starsNewColor = _stars.color;
            starsNewColor.a = 0;
            _stars.color = starsNewColor;
        }

        void FadeInStars()
        {
            // Showing and hiding share _starsAnimationDuration and _starsEase.
            _stars.DOFade(1.0f, _starsAnimationDuration).SetEase(_starsEase);
        }

        InitializeStarsTransparency();
        FadeInStars();
    }

    private void StarsHideHandler()
    {
        void InitializeStarsOpaque()
        {
            Color newColor = _stars.color;
            newColor.a = 1;
            _stars.color = newColor;
        }

        void FadeOutStars()
        {
            _stars.DOFade(0, _starsAnimationDuration).SetEase(_starsEase);
        }

        InitializeStarsOpaque();
        FadeOutStars();
    }

    private void WindowDayShowHandler()
    {
        // Window
        void InitializeWindowOpaque()
        {
            Color newColor = _window.color;
            newColor.a = 1;
            _window.color = newColor;
        }

        void FadeOutWindow()
        {
            _window.DOFade(0, _windowHideDuration).SetEase(_windowHideEase);
        }

        // Global
        void FadeGlobalToDay()
        {
            // Mirrors the night fade, but its length comes from the inspector value _durationToDay
            // rather than from the time config.
            _globalLight.color = _globalColorNight;

            DOTween.To(() => _globalLight.color, x => _globalLight.color = x, _globalColorDay, _durationToDay)
                .SetEase(_easeGlobalLight);
        }

        _isNight = false;
        InitializeWindowOpaque();
        FadeOutWindow();
        FadeGlobalToDay();
    }

    /// <summary>
    /// Returns how many real seconds the game clock needs to get from the configured night start to
    /// 20:30.
    /// </summary>
    private float GetGlobalLightChangeDuration()
    {
        SO_TimeConfig timeConfig = GameItemsDatabase.Instance.GetTimeConfig();
        // Night start as minutes since midnight; 19:00 gives 19 * 60 + 0 = 1140.
        float startTime = timeConfig.StartNightHour * 60f + timeConfig.StartNightMinutes;
        // 20:30 in minutes, which is 1230.
        float endTime = 20.5f * 60;
        float timeDifference = endTime - startTime;
        // Inverse of the clock rate: with a 1440-second day, GameMinutesPerRealSecond is 1, so
        // each game minute lasts 1 real second.
        float realSecondsPerGameMinute = 1 / GameTimeSystem.Instance.GameMinutesPerRealSecond;
        // Game minutes multiplied by real seconds per game minute; 1230 − 1140 = 90 minutes at 1 s
        // each gives a 90-second fade.
        return timeDifference * realSecondsPerGameMinute;
    }
}
