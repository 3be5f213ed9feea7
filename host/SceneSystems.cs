// The scene's game systems: the objects the systems live on with their serialized fields, the
// ScriptableObject data (Data/*.json) and the prefab templates. Fields that point at the world's or the UI's
// objects are set by SceneWorld.cs and SceneUi.cs, which are built after this part.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Data assets loaded once by BuildSystems; all seven go to GameItemsDatabase, and
	/// ActionsConfig also goes to ActionSequenceController.
	/// </summary>
	public static GameItemsData GameItemsData;
	public static SO_MarketPreviews MarketPreviews;
	public static SO_ActionFreshConfig ActionFreshConfig;
	public static SO_TimeConfig TimeConfig;
	public static SO_ActionsConfig ActionsConfig;
	public static SO_MiniaturesData MiniaturesData;
	public static AnimationTimingData AnimationTimingData;

	/// <summary>
	/// Root of the prefab templates, made inactive, so every template parented under it is inactive
	/// in the hierarchy.
	/// </summary>
	public static GameObject Prefabs;
	public static Preview PreviewPrefab;
	public static MiniaturePreview MiniaturePreviewPrefab, MiniatureBoxPreviewPrefab;

	/// <summary>
	/// Static, so the UI builder and other parts can reach each system once BuildSystems has run;
	/// BuildSystems assigns every one of them exactly once.
	/// </summary>
	public static GameItemsDatabase GameItemsDatabase;
	public static ActionController ActionController;
	public static SleepActionSystem SleepActionSystem;
	public static WorkActionSystem WorkActionSystem;
	public static WatchTVActionSystem WatchTVActionSystem;
	public static AnyActionSystem AnyActionSystem;
	public static ActionSequenceController ActionSequenceController;
	public static WorkButtonController WorkButtonController;
	public static TableButtonWork TableButtonWork;
	public static SaveSystem SaveSystem;
	public static MoneyService MoneyService;
	public static FreshSystem FreshSystem;
	public static BurnOutSystem BurnOutSystem;
	public static GameTimeSystem GameTimeSystem;
	public static DayNightSystem DayNightSystem;
	public static PlayerStatsSystem PlayerStatsSystem;
	public static MiniaturesSystem MiniaturesSystem;
	public static MiniaturePaintSystem MiniaturePaintSystem;
	public static MiniatureSaveSystem MiniatureSaveSystem;
	public static FurnitureManager FurnitureManager;
	public static FinalSystem FinalSystem;
	public static Tutorial Tutorial;
	public static AlarmController AlarmController;
	public static AlarmActivator AlarmActivator;
	public static AchievementManager AchievementManager;
	public static SteamManager SteamManager;
	public static SoundManager SoundManager;
	public static StatsDebugger StatsDebugger;
	public static Debugger Debugger;
	public static QuitManager QuitManager;
	public static CoroutineHandler CoroutineHandler;
	public static NewGroupOpenNotifier NewGroupOpenNotifier;

	/// <summary>
	/// Order matters here: every value passed as a field must already exist. So the assets and
	/// templates come before GameItemsDatabase, and ActionController comes before the systems that
	/// take it.
	/// </summary>
	static partial void BuildSystems()
	{
		GameItemsData = Asset<GameItemsData>("GameItemsData");
		MarketPreviews = Asset<SO_MarketPreviews>("SO_MarketPreviews");
		ActionFreshConfig = Asset<SO_ActionFreshConfig>("SO_ActionFreshConfig");
		TimeConfig = Asset<SO_TimeConfig>("SO_TimeConfig");
		ActionsConfig = Asset<SO_ActionsConfig>("SO_ActionsConfig");
		MiniaturesData = Asset<SO_MiniaturesData>("SO_MiniaturesData");
		AnimationTimingData = Asset<AnimationTimingData>("AnimationTimingData");

		// Made before the templates because each of them is parented under it.
		Prefabs = Obj("Prefabs", active: false);
		GameObject preview = Obj("Preview", Prefabs, ui: true);
		// The Preview template is two objects: the root carrying Preview, and a child named Image
		// whose Image fills Preview's _image field.
		PreviewPrefab = Add<Preview>(preview, "_image", Add<Image>(Obj("Image", preview, ui: true)));
		// Both miniature templates get one layout from MiniaturePreviewTemplate and differ only in
		// their object names.
		MiniaturePreviewPrefab = MiniaturePreviewTemplate("MiniaturePreview");
		MiniatureBoxPreviewPrefab = MiniaturePreviewTemplate("MiniatureBoxPreview");

		// Sys passes a system's serialized fields as name and value pairs; the database gets all
		// the data assets and the three preview templates.
		GameItemsDatabase = Sys<GameItemsDatabase>("_data", GameItemsData, "_previewsData", MarketPreviews,
			"_actionFreshData", ActionFreshConfig, "_timeConfig", TimeConfig, "_miniaturesConfig", MiniaturesData,
			"_animationTimingData", AnimationTimingData, "_previewPrefab", PreviewPrefab,
			"_miniaturePreviewPrefab", MiniaturePreviewPrefab, "_miniatureBoxPreviewPrefab", MiniatureBoxPreviewPrefab);

		// The four action systems share ActionController's object, and each is told its
		// EPlayerAction through _actionType.
		GameObject actions = Obj("ActionController");
		ActionController = Add<ActionController>(actions);
		SleepActionSystem = Add<SleepActionSystem>(actions, "_actionType", EPlayerAction.sleep);
		WorkActionSystem = Add<WorkActionSystem>(actions, "_actionType", EPlayerAction.work);
		WatchTVActionSystem = Add<WatchTVActionSystem>(actions, "_actionType", EPlayerAction.watchTv);
		AnyActionSystem = Add<AnyActionSystem>(actions, "_actionType", EPlayerAction.any);
		// Follows ActionController because it takes that controller together with the actions
		// config.
		ActionSequenceController = Sys<ActionSequenceController>("_actionController", ActionController, "_actionsConfig", ActionsConfig);

		GameObject table = Obj("Table");
		// The outline sprite sits on a child made with false in the active slot, the slot UiObj
		// also uses, so it starts hidden. Both UnityEvents are new, so the two fields hold event
		// objects.
		TableButtonWork = Add<TableButtonWork>(table, "_outline", Add<SpriteRenderer>(Obj("TableOutline", table, false), "sprite", Blank("table_outline")),
			"_onClick", new UnityEvent(), "_onHover", new UnityEvent());
		// Needs both the sequence controller and the table button, so it waits until both exist.
		WorkButtonController = Sys<WorkButtonController>("_actionSequenceController", ActionSequenceController, "_tableButtonWork", TableButtonWork);

		MoneyService = Sys<MoneyService>();
		FreshSystem = Sys<FreshSystem>("_actionController", ActionController, "_actionSequenceController", ActionSequenceController);
		BurnOutSystem = Sys<BurnOutSystem>();
		GameTimeSystem = Sys<GameTimeSystem>();
		DayNightSystem = Sys<DayNightSystem>();
		PlayerStatsSystem = Sys<PlayerStatsSystem>();
		MiniaturesSystem = Sys<MiniaturesSystem>();
		MiniaturePaintSystem = Sys<MiniaturePaintSystem>();
		MiniatureSaveSystem = Sys<MiniatureSaveSystem>();
		FurnitureManager = Sys<FurnitureManager>();
		AlarmController = Sys<AlarmController>();
		AlarmActivator = Sys<AlarmActivator>();
		// FinalSystem and SaveSystem both take AlarmController, which is made just above them.
		FinalSystem = Sys<FinalSystem>("_alarmController", AlarmController);
		Tutorial = Sys<Tutorial>("_tableButtonWork", TableButtonWork);
		AchievementManager = Sys<AchievementManager>();
		SteamManager = Sys<SteamManager>();
		// Comes after FreshSystem and ActionController, the two systems it is given.
		SoundManager = Sys<SoundManager>("_actionController", ActionController, "_freshSystem", FreshSystem);
		StatsDebugger = Sys<StatsDebugger>("_useCheats", true);
		Debugger = Sys<Debugger>("_actionController", ActionController);
		QuitManager = Sys<QuitManager>();
		CoroutineHandler = Sys<CoroutineHandler>();
		NewGroupOpenNotifier = Sys<NewGroupOpenNotifier>();
		// Made last because it takes NewGroupOpenNotifier, AchievementManager and AlarmController,
		// all created above.
		SaveSystem = Sys<SaveSystem>("_newGroupOpenNotifier", NewGroupOpenNotifier, "_achievementManager", AchievementManager,
			"_alarmController", AlarmController);
	}

	/// <summary>A system component on its own object, named after its class.</summary>
	static T Sys<T>(params object[] fields) where T : Component => Add<T>(Obj(typeof(T).Name), fields);

	/// <summary>
	/// Builds one miniature preview under Prefabs: an Icon image, a Sparks image with the sparks
	/// sprite on a child made inactive, and a CanvasGroup on the root, all wired into
	/// MiniaturePreview.
	/// </summary>
	static MiniaturePreview MiniaturePreviewTemplate(string name)
	{
		GameObject go = Obj(name, Prefabs, ui: true);
		return Add<MiniaturePreview>(go, "_image", Add<Image>(Obj("Icon", go, ui: true)),
			"_sparks", Add<Image>(Obj("Sparks", go, false, true), "sprite", Blank("sparks")), "_canvasGroup", Add<CanvasGroup>(go));
	}
}
