/*
 * Drives the game's FMOD audio. Awake publishes the single instance and looks up the buses. Start
 * subscribes to character, animation, work and button events, creates one event instance per
 * looping sound and starts the music playlist. Looping sounds start and stop on paired events,
 * while one-shots fire and forget. Music is steered by the global "Genre" parameter and the
 * playlist's "Track_Listing" parameter. Volumes persist 0–100 values in PlayerPrefs and reach the
 * buses as 0–1, and OnDestroy undoes the subscriptions and frees every instance.
 */
using DG.Tweening;
using FMOD.Studio;
using TMPro;
using UnityEngine;

public class SoundManager : MonoBehaviour
{        
    /// <summary>
    /// This is assigned in Awake, so other scripts may use it from their Start onward. A second
    /// SoundManager would overwrite it.
    /// </summary>
    public static SoundManager Instance;
    [SerializeField] ActionController _actionController;
    [SerializeField] FreshSystem _freshSystem;
    [SerializeField] MarketUiController _marketUiController;
    [SerializeField] RoomButtonsController _roomButtonsController;
    [SerializeField] HoverEventNotifier _buyUpgradeButton;

    /// <summary>
    /// Each of these is created in Start and stopped and released in OnDestroy. Before Start runs,
    /// they hold no created instance.
    /// </summary>
    EventInstance _mainMusicPlaylist;
    EventInstance _movement;
    EventInstance _tvLoopAnimation;
    EventInstance _sleepAnim;
    EventInstance _eatingChips;
    EventInstance _smoking;
    EventInstance _drinkingCofee;
    EventInstance _reading;
    EventInstance _pushup;
    EventInstance _thinking;
    EventInstance _warmUp;
    EventInstance _plant;

    /// <summary>
    /// These are fetched by path in Awake. The volume setters act on _music, _sfx and _interface.
    /// </summary>
    FMOD.Studio.Bus _master;
    FMOD.Studio.Bus _music;
    FMOD.Studio.Bus _sfx;
    FMOD.Studio.Bus _interface;
    
    /// <summary>
    /// SoundSettingsController uses the same key strings as its constants, so both classes read and
    /// write the same PlayerPrefs entries.
    /// </summary>
    public static readonly string SfxKey = "SfxVolume";
    public static readonly string MusicKey = "MusicVolume";
    public static readonly string InterfaceKey = "InterfaceVolume";

    public float SfxVolume
    {
        get
        {
            // GetFloat with no default returns 0 for a key that has never been written.
            return PlayerPrefs.GetFloat(SfxKey);
        }

        private set
        {
            PlayerPrefs.SetFloat(SfxKey, value);
            // Stored values use the 0–100 slider scale and the bus takes 0–1, so 80 becomes 0.8.
            // No PlayerPrefs.Save follows this write.
            var newValue = value / 100f;
            _sfx.setVolume(newValue);
        }
    }

    public float MusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat(MusicKey);
        }

        private set
        {
            PlayerPrefs.SetFloat(MusicKey, value);
            var newValue = value / 100f;
            _music.setVolume(newValue);
        }
    }

    public float InterfaceVolume
    {
        get
        {
            return PlayerPrefs.GetFloat(InterfaceKey);
        }

        private set
        {
            PlayerPrefs.SetFloat(InterfaceKey, value);
            var newValue = value / 100f;
            _interface.setVolume(newValue);
        }
    }

    /// <summary>
    /// These hold the last id passed to the matching change method. The string form is the enum
    /// name sent to FMOD as a parameter label.
    /// </summary>
    public string GenreIdString { get; private set; }    

    public string LofiTrackIdString { get; private set; }

    public string BossaTrackIdString { get; private set; }

    public string AmbientTrackIdString { get; private set; }

    public MusicGenreSoundId GenreIdEnum { get; private set; }

    public LofiTrackListingEnum LofiTrackIdEnum { get; private set; }

    public BossaTrackListingEnum BossaTrackIdEnum { get; private set; }

    public AmbientTrackListingEnum AmbientTrackIdEnum { get; private set; }

    void Awake()
    {
        Instance = this;
        _music = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        _sfx = FMODUnity.RuntimeManager.GetBus("bus:/SFX/An");
        _master = FMODUnity.RuntimeManager.GetBus("bus:/");
        _interface = FMODUnity.RuntimeManager.GetBus("bus:/SFX/UI");
        // Only the string is seeded here. GenreIdEnum keeps its zero default until
        // ChangeGenreAmbient runs.
        GenreIdString = MusicGenreSoundId.lofi.ToString();
    }

    #region SoundManager Soundgame
    void Start()
    {
        // These subscriptions reach into other singletons, so CharacterMovement,
        // AnimatorController and ActionController must have set Instance before this Start runs.
        CharacterMovement.Instance.OnStartMove += StartMove;
        CharacterMovement.Instance.OnStopMove += StopMove;

        AnimatorController.Instance.OnStartChips += StartChips;
        AnimatorController.Instance.OnStopChips += StopChips;

        AnimatorController.Instance.OnStartSmoke += StartSmoke;
        AnimatorController.Instance.OnStopSmoke += StopSmoke;

        AnimatorController.Instance.OnStartCoffe += StartCoffee;
        AnimatorController.Instance.OnStopCoffe += StopCoffee;

        AnimatorController.Instance.OnStartRead += StartRead;
        AnimatorController.Instance.OnStopRead += StopRead;

        AnimatorController.Instance.OnStartThink += StartThink;
        AnimatorController.Instance.OnStopThink += StopThink;

        AnimatorController.Instance.OnStartPlant += StartPlant;
        AnimatorController.Instance.OnStopPlant += StopPlant;

        AnimatorController.Instance.OnStartWorkTable += StartWorkTable;
        AnimatorController.Instance.OnStopWorkTable += StopWorkTable;

        ActionController.Instance.WorkActionSystem.OnStartWorkAtBox += WorkAtBoxSound;
        ActionController.Instance.WorkActionSystem.OnTableStandUpBurnOut += BurnoutSound;
        ActionController.Instance.WorkActionSystem.OnTableFinishPaintingMini += FinishWorkTableSound;

        // Market and room buttons share the same two handlers. OnDestroy walks the same
        // collections to unsubscribe, so they must still hold the same buttons then.
        foreach (var button in _marketUiController.MarketButtonUis)
        {
            button.HoverEventNotifier.OnPointerEnterSound += HoverOverButtonChanged;
            button.HoverEventNotifier.OnClicked += ClickedOnButton;
        }      
        
        foreach (var button in _roomButtonsController.HoverEventNotifiers)
        {
            button.OnPointerEnterSound += HoverOverButtonChanged;
            button.OnClicked += ClickedOnButton;
        }

        _buyUpgradeButton.OnPointerEnterSound += HoverOverButtonChanged;
        _buyUpgradeButton.OnClicked += ClickedOnButton;

        // Only the playlist is started here, and the rest start in their Start handlers.
        // _tvLoopAnimation, _eatingChips, _drinkingCofee and _reading all load "event:/An_Tv" but
        // are separate instances.
        _mainMusicPlaylist = FMODUnity.RuntimeManager.CreateInstance("event:/Music/Main_Music_Playlist");
        _tvLoopAnimation = FMODUnity.RuntimeManager.CreateInstance("event:/An_Tv");
        _sleepAnim = FMODUnity.RuntimeManager.CreateInstance("event:/An_Sleeping");
        _eatingChips = FMODUnity.RuntimeManager.CreateInstance("event:/An_Tv");
        _smoking = FMODUnity.RuntimeManager.CreateInstance("event:/An_Smoke");
        _drinkingCofee = FMODUnity.RuntimeManager.CreateInstance("event:/An_Tv");
        _reading = FMODUnity.RuntimeManager.CreateInstance("event:/An_Tv");
        _pushup = FMODUnity.RuntimeManager.CreateInstance("event:/An_PushUp");
        _thinking = FMODUnity.RuntimeManager.CreateInstance("event:/An_Think");
        _warmUp = FMODUnity.RuntimeManager.CreateInstance("event:/An_WarmUp");
        _movement = FMODUnity.RuntimeManager.CreateInstance("event:/An_Walk");
        _plant = FMODUnity.RuntimeManager.CreateInstance("event:/An_Plant");
        MusicStart();
    }

    void MusicStart()
    {
        _mainMusicPlaylist.start();        
        // Random.Range with int arguments excludes the maximum, so this picks an enum value from 0
        // to 5. The playlist track is then labelled by that value's name.
        SetRandomTrack((AmbientTrackListingEnum)Random.Range(0,6));
    }

    void MusicStop()
    {
        _mainMusicPlaylist.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    public void FinaleTheme()
    {
        // This sets a global parameter on the Studio system, so it affects every event that uses
        // "Finale", not only the playlist.
        FMODUnity.RuntimeManager.StudioSystem.setParameterByNameWithLabel("Finale", "FinaleStart");
    }

    public void FinaleSong()
    {
        // Writes the same global "Genre" parameter as ChangeGenreAmbient but leaves GenreIdString
        // and GenreIdEnum unchanged.
        FMODUnity.RuntimeManager.StudioSystem.setParameterByNameWithLabel("Genre", "FinaleTrack");
    }

    public void ChangeGenreAmbient(MusicGenreSoundId genreId)
    {
        GenreIdString = genreId.ToString();
        GenreIdEnum = genreId;

        // The enum name is passed as a label, so each MusicGenreSoundId name has to match a label
        // of "Genre" in the FMOD project.
        FMODUnity.RuntimeManager.StudioSystem.setParameterByNameWithLabel("Genre", GenreIdString);
    }

    public void ChangeTrackLofi(LofiTrackListingEnum lofiTrackId)
    {
        LofiTrackIdString = lofiTrackId.ToString();
        LofiTrackIdEnum = lofiTrackId;

        // The lofi, ambient and bossa methods all write the same "Track_Listing" parameter on the
        // playlist, so the last call decides the track. Each genre's stored id stays as it was
        // last set.
        _mainMusicPlaylist.setParameterByNameWithLabel("Track_Listing", LofiTrackIdString);
    }
    public void ChangeTrackAmbient(AmbientTrackListingEnum ambientTrackId)
    {
        AmbientTrackIdString = ambientTrackId.ToString();
        AmbientTrackIdEnum = ambientTrackId;

        _mainMusicPlaylist.setParameterByNameWithLabel("Track_Listing", AmbientTrackIdString);
    }    
    
    /// <summary>
    /// Does the same work as ChangeTrackAmbient. MusicStart calls this one with a random id.
    /// </summary>
    public void SetRandomTrack(AmbientTrackListingEnum ambientTrackId)
    {
        AmbientTrackIdString = ambientTrackId.ToString();
        AmbientTrackIdEnum = ambientTrackId;
        _mainMusicPlaylist.setParameterByNameWithLabel("Track_Listing", AmbientTrackIdString);
    }

    public void ChangeTrackBossa(BossaTrackListingEnum bossaTrackId)
    {
        BossaTrackIdString = bossaTrackId.ToString();
        BossaTrackIdEnum = bossaTrackId;

        _mainMusicPlaylist.setParameterByNameWithLabel("Track_Listing", BossaTrackIdString);
    }

    /// <summary>
    /// These are public entry points for the private volume setters. SoundSettingsController calls
    /// them on load and on every slider change.
    /// </summary>
    public void ChangeSfxVolume(float value)
    {
        SfxVolume = value;
    }

    public void ChangeMusicVolume(float value)
    {
        MusicVolume = value;
    }

    public void ChangeInterfaceVolume(float value)
    {
        InterfaceVolume = value;
    }

    void OnDestroy()
    {
        CharacterMovement.Instance.OnStartMove -= StartMove;
        CharacterMovement.Instance.OnStopMove -= StopMove;

        AnimatorController.Instance.OnStartChips -= StartChips;
        AnimatorController.Instance.OnStopChips -= StopChips;

        AnimatorController.Instance.OnStartSmoke -= StartSmoke;
        AnimatorController.Instance.OnStopSmoke -= StopSmoke;

        AnimatorController.Instance.OnStartCoffe -= StartCoffee;
        AnimatorController.Instance.OnStopCoffe -= StopCoffee;

        AnimatorController.Instance.OnStartRead -= StartRead;
        AnimatorController.Instance.OnStopRead -= StopRead;

        AnimatorController.Instance.OnStartThink -= StartThink;
        AnimatorController.Instance.OnStopThink -= StopThink;

        AnimatorController.Instance.OnStartPlant -= StartPlant;
        AnimatorController.Instance.OnStopPlant -= StopPlant;

        AnimatorController.Instance.OnStartWorkTable -= StartWorkTable;
        AnimatorController.Instance.OnStopWorkTable -= StopWorkTable;

        ActionController.Instance.WorkActionSystem.OnStartWorkAtBox -= WorkAtBoxSound;
        ActionController.Instance.WorkActionSystem.OnTableStandUpBurnOut -= BurnoutSound;
        ActionController.Instance.WorkActionSystem.OnTableFinishPaintingMini -= FinishWorkTableSound;

        foreach (var button in _marketUiController.MarketButtonUis)
        {
            button.HoverEventNotifier.OnPointerEnterSound -= HoverOverButtonChanged;
            button.HoverEventNotifier.OnClicked -= ClickedOnButton;
        }

        foreach (var button in _roomButtonsController.HoverEventNotifiers)
        {
            button.OnPointerEnterSound -= HoverOverButtonChanged;
            button.OnClicked -= ClickedOnButton;
        }

        _buyUpgradeButton.OnPointerEnterSound -= HoverOverButtonChanged;
        _buyUpgradeButton.OnClicked -= ClickedOnButton;

        // EventInstance values are handles, so stopping and releasing each array element acts on
        // the same FMOD event as the field. This frees all twelve instances created in Start.
        foreach (var instance in new[] { _mainMusicPlaylist, _movement, _tvLoopAnimation, _sleepAnim, _eatingChips, _smoking,
                     _drinkingCofee, _reading, _pushup, _thinking, _warmUp, _plant })
        {
            instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            instance.release();
        }
    }

    void ClickedOnButton()
    {
        TransparentWindowAndDragger.Instance.IsOtherWindowOnTop();
    }

    void HoverOverButtonChanged(bool isOverButton)
    {
        var isBlocked = TransparentWindowAndDragger.Instance.IsOtherWindowOnTop();

        if (isBlocked)
            return;

        // Plays whenever the hover event fires, whether isOverButton is true or false, unless
        // another window is on top. PlayOneShot creates, starts and releases a fresh instance each
        // time.
        FMODUnity.RuntimeManager.PlayOneShot("event:/UI_Market_Hoover");
    }

    void ChangeFresh(float freshValue) 
    {
    }

    void StopMove()
    {
        // ALLOWFADEOUT lets the walk event fade out, whereas StopSleep uses IMMEDIATE.
        _movement.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    void StartMove()
    {
        // Calling start on an instance that is already playing restarts it from the beginning.
        _movement.start();
    }

    void StopSleep()
    {
        _sleepAnim.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// StartSleep, StartPushup and StartWarmup are public and not subscribed in Start, so other
    /// scripts call them directly.
    /// </summary>
    public void StartSleep()
    {
        _sleepAnim.start();
    }

    void StopPushup()
    {
        _pushup.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void StartPushup()
    {
        _pushup.start();
    }

    void StopWarmup()
    {
        _warmUp.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void StartWarmup()
    {
        _warmUp.start();
    }

    /// <summary>
    /// The smoke, chips, read, coffee and work-table handlers are subscribed in Start, but their
    /// bodies are empty, so those events play no sound.
    /// </summary>
    void StopSmoke()
    {
    }

    void StartSmoke()
    {
    }
    void StopChips() 
    { 
    }

    void StartChips()
    {
    }

    void StopPlant() 
    {
        _plant.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    void StartPlant() 
    { 
        _plant.start();
    }

    void StopRead()
    {
    }

    void StartRead() 
    { 
    }
    void StopCoffee() 
    { 
    }

    void StartCoffee() 
    { 
    }

    void StopWorkTable() 
    { 
    }

    void StartWorkTable() 
    {        
    }

    void StopThink() 
    {
        _thinking.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    void StartThink() 
    { 
        _thinking.start();
    }

    void StopWorkWindow() { }
    void StartWorkWindow() { }


    /// <summary>
    /// These one-shot handlers keep no instance, so OnDestroy only has to unsubscribe them.
    /// </summary>
    void BurnoutSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/An_BurnOut");
    }
    void WorkAtBoxSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/An_Miniature_PickUp");
    }

    #endregion
    
    void FinishWorkTableSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/UI_Work_Done");
    }

    /// <summary>
    /// This is not subscribed here; callers invoke it directly to play the painting sound.
    /// </summary>
    public void PaintingTableSound()
    {
        FMODUnity.RuntimeManager.PlayOneShot("event:/An_Painting");
    }
}
