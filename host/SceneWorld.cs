// The scene's world: the rooms' floor as a tile grid, the character and the cat with their animators,
// the furniture (FurnitureManager's home items, each level a RoomObject), the TV, the lights and the room-size visual.
// Animator states are clips built from the tables below; their lengths come from Data/AnimationTimingData.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Tilemaps;

public static partial class Scene
{
	/// <summary>
	/// Set by BuildWorld and its steps, then read by the rest of the scene; World must exist before
	/// any Thing, Block or Light call, because those place their objects under it.
	/// </summary>
	public static GameObject World, Character, Cat;
	public static Camera MainCamera;
	public static TransparentWindowAndDragger TransparentWindowAndDragger;
	public static ResizeVisualController ResizeVisualController;
	public static CharacterMovement CharacterMovement;
	public static AnimatorController AnimatorController;
	public static Animator CharacterAnimator;
	public static TilemapPathfinding TilemapPathfinding;
	public static TilemapPathTester TilemapPathTester;
	public static HideObjectsForAnimations HideObjectsForAnimations;
	public static TvController TvController;
	public static CatController CatController;
	/// <summary>
	/// One array per home item, indexed by level, filled from HomeItemTable in BuildRooms; BuildCat
	/// and BuildLights read entries from it, so they must run after BuildRooms.
	/// </summary>
	public static Dictionary<EHomeItem, RoomObject[]> RoomObjects;
	/// <summary>
	/// Level 0 of the Suitcase entry, which has only one level, handed to FinalSystem.
	/// </summary>
	public static RoomObject Suitcase;

	/// <summary>
	/// 24 by 6 cells of half a world unit each, so the floor covers 12 by 3 units.
	/// </summary>
	const int FloorWidth = 24, FloorDepth = 6;
	const float Cell = 0.5f;

	// Home items as FurnitureManager knows them: levels, the cell the object stands on, the cells it blocks from there
	// (w x h; 0 when it hangs on a wall or stands on a table), where the character stands to use it (px, py) and the
	// free-time action it offers at (ax, ay).
	static readonly (EHomeItem type, int levels, int x, int y, int w, int h, int px, int py, EAnyType any, int ax, int ay)[] HomeItemTable =
	{
		(EHomeItem.TV, 3, 19, 5, 2, 1, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Bed, 2, 1, 4, 3, 2, 2, 3, EAnyType.none, 0, 0),
		(EHomeItem.Photo, 3, 15, 2, 1, 1, 15, 1, EAnyType.none, 0, 0),
		(EHomeItem.Armchair, 2, 19, 2, 2, 1, 19, 1, EAnyType.none, 0, 0),
		(EHomeItem.Console, 3, 21, 5, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Computer, 1, 8, 0, 2, 2, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Coffee, 1, 23, 5, 1, 1, -1, -1, EAnyType.coffe, 23, 4),
		(EHomeItem.Fish, 1, 16, 3, 2, 2, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Cat, 1, 5, 5, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Plant, 1, 7, 5, 1, 1, -1, -1, EAnyType.plant, 7, 4),
		(EHomeItem.Alarm, 2, 11, 5, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Katana, 1, 2, 6, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Warhammer, 1, 9, 6, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.StarWars, 1, 17, 6, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Terminator, 1, 22, 6, 0, 0, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Lamp_1, 1, 0, 5, 1, 1, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Lamp_2, 1, 16, 5, 1, 1, -1, -1, EAnyType.none, 0, 0),
		(EHomeItem.Suitcase, 1, 5, 1, 1, 1, -1, -1, EAnyType.suitcase, 5, 2),
	};

	// Free-time places that need no furniture, and the points the character wanders to while thinking.
	static readonly (EAnyType type, int x, int y)[] FreeTimeSpots =
		{ (EAnyType.chips, 22, 2), (EAnyType.pushups, 18, 0), (EAnyType.read, 4, 2), (EAnyType.smoke, 0, 1), (EAnyType.warmup, 13, 1) };
	/// <summary>
	/// Each becomes a PointOfInterest object, named from 1 rather than 0 (PointOfInterest_1 to
	/// PointOfInterest_5).
	/// </summary>
	static readonly (int x, int y)[] PointsOfInterest = { (3, 1), (6, 3), (11, 1), (18, 3), (22, 1) };

	// Animator states: "state[=timing entry or seconds][*] | events". The length is the effectiveDuration of the timing entry
	// (the state's own name when none is given; 1 s when the data has none) or the seconds given; * loops; events are fraction-of-clip:method,
	// sent to the animator's object as Unity's animation events are. {d} stands for the eight directions.
	static readonly string[] CharacterStates =
	{
		"Idle_2*", "Idle_{d}*", "Move_{d}*", "Idle_think_{d}*", "Move_think_{d}*", "Idle_sad_{d}*", "Move_sad_{d}*", "Move_box_{d}*",
		"Think_start_{d}=Think_start_1", "Think_stop_{d}=Think_start_1", "Sad_start_{d}=Sad_start_1", "Sad_stop_{d}=Sad_stop_1",
		"Work_box | 0:HideBox 0.9:ShowBox",
		"Work_window_start | 0:HidePrimers 0.5:PlaySoundShakePaint", "Work_window_idle* | 0.5:PlaySoundSprayPaint", "Work_window_end | 0.9:ShowPrimers",
		"Work_table_place_mini_on_table", "Work_table_sit=Work_table_sit_down | 0:HideTable", "Work_table_take_brush | 0.5:PlaySoundDrippingBrush",
		"Work_table_idle=4* | 0.5:PlaySoundPainting", "Work_table_idle_look=4* | 0.5:PlaySoundDrippingBrush", "Work_table_idle_tired=4*",
		"Work_table_finish_painting | 0.5:PlayVfx 0.9:HideUnfinishedMini", "Work_table_stand=Work_table_stand_up | 0.9:ShowTable",
		"Burnout_table_stand_up | 0.9:ShowTable",
		"Work_photo_take_photo_0 | 0:HidePhotoCamera 0.9:HideMiniOnPhoto", "Work_photo_take_photo_1=Work_photo_take_photo_0 | 0:HidePhotoCamera 0.9:HideMiniOnPhoto",
		"Work_photo_take_photo_2=Work_photo_take_photo_0 | 0:HidePhotoCamera 0.9:HideMiniOnPhoto",
		"Sleep_sofa_start | 0.5:HidePlaid 0.9:PlaySoundSleep", "Sleep_sofa_idle*", "Sleep_sofa_end | 0.5:ShowPlaid", "Burnout_sleep_sofa_end | 0.5:ShowPlaid",
		"Sleep_bed_start=Sleep_sofa_start | 0.5:HidePlaidBed 0.9:PlaySoundSleep", "Sleep_bed_idle*", "Sleep_bed_end=Sleep_sofa_end | 0.5:ShowPlaidBed",
		"Burnout_sleep_bed_end=Burnout_sleep_sofa_end | 0.5:ShowPlaidBed", "Depression_idle=4* | 0.5:PlaySoundCrying", "Depression_end",
		"Chips_start", "Chips_idle | 0.95:PlayChips", "Chips_eat | 0.3:PlaySoundChips 0.95:PlayChips", "Chips_end",
		"Coffe_start", "Coffe_idle | 0.95:PlayCoffe", "Coffe_drink | 0.95:PlayCoffe", "Coffe_end",
		"Read_start", "Read_idle | 0.95:PlayRead", "Read_nextpage | 0.95:PlayRead", "Read_end",
		"Smoke_start", "Smoke_idle | 0.95:PlaySmoke", "Smoke_smoke | 0.95:PlaySmoke", "Smoke_end",
		"Pushup_start", "Pushup_idle* | 0.5:PlaySoundPushUp", "Pushup_end", "Plant_start", "Plant_idle*", "Plant_end",
		"Warmup_idle* | 0.2:PlaySoundWarmUp", "Warmup_end",
		"Suitcase | 0.1:PlaySoundThrow 0.3:PlaySoundCaseOpen 0.4:HideSuitcase 0.6:PlaySoundCharecterWow 0.8:PlaySoundThinkCloud",
		"Kevil | 0.3:PlaySoundThinkCloud 0.6:PlaySoundMiniPop",
	};
	/// <summary>
	/// BuildCharacter puts each seat in place of {s}, turning the seven TvStates lines into 21
	/// character states.
	/// </summary>
	static readonly string[] TvSeats = { "floor", "chair_blue", "chair_red" };
	static readonly string[] TvStates =
	{
		"Player_tv_start_{s}", "Player_tv_end_{s}", "Player_tv_click_{s} | 0.5:ChangeChannel", "Player_tv_watch_idle_{s}*",
		"Player_tv_gamepad_show_{s}", "Player_tv_gamepad_idle_{s}*", "Player_tv_gamepad_hide_{s}",
	};
	/// <summary>
	/// Lengths come from AnimationTimingData.catEntries; Sit_end_right, Sit_start_left and
	/// Sit_end_left have no entry of their own and borrow Sit_start_right's.
	/// </summary>
	static readonly string[] CatStates =
	{
		"Sleep_idle*", "Move_{d}*", "Sleep_start", "Sleep_end", "Sit_start_right", "Sit_idle_right*", "Sit_end_right=Sit_start_right",
		"Sit_start_left=Sit_start_right", "Sit_idle_left*", "Sit_end_left=Sit_start_right",
	};
	/// <summary>
	/// Built with no timing data and no "=seconds", so every screen clip lasts 1 s.
	/// </summary>
	static readonly string[] TvScreenStates = { "Off", "Film_1*", "Film_2*", "Film_3*", "Film_4*", "Change_channel", "Game_1*", "Game_2*", "Game_3*" };

	/// <summary>
	/// The step order matters: the camera and dragger first, World before everything placed in it,
	/// and the rooms before the cat and the lights, which look up RoomObjects.
	/// </summary>
	static partial void BuildWorld()
	{
		MainCamera = Add<Camera>(Obj("MainCamera"));
		// Pulled back to z -10 so the sprites, all at z 0, lie in front of it.
		MainCamera.transform.position = new Vector3(0f, 0f, -10f);
		TransparentWindowAndDragger = Add<TransparentWindowAndDragger>(Obj("TransparentWindowAndDragger"));
		// The desktop window's resizable edge: `hover WindowEdge` puts the pointer on it.
		Obj("WindowEdge");
		World = Obj("World");

		BuildFloor();
		BuildCharacter();
		BuildRooms();
		BuildCat();
		BuildLights();

		// Cell (5.5, 7) is world (-3.25, 1.75), above the floor's back row; the sprite starts
		// fully transparent.
		GameObject resize = Thing("ResizeVisual", World, 5.5f, 7f, "resize_window");
		resize.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		ResizeVisualController = Add<ResizeVisualController>(resize, "_windowAndDragger", TransparentWindowAndDragger,
			"_spriteRenderer", resize.GetComponent<SpriteRenderer>(), "_showDuration", 3f, "_animattionDuration", 0.3f);
	}

	/// <summary>
	/// The floor Tilemap and the TileNodes its "Convert Tiles To Objects" menu (TilemapToObjects) left in the scene:
	/// one per tile, at the cell's position raised by half a cell, grid position (row, column).
	/// </summary>
	static void BuildFloor()
	{
		// Lowered by half a cell so that the half-cell raise the nodes get below lands each node
		// on At(x, y).
		GameObject floor = Obj("Floor", World);
		floor.transform.localPosition = At(0, 0) - new Vector3(0f, Cell / 2f, 0f);
		Tilemap tilemap = Add<Tilemap>(floor, "cellSize", new Vector3(Cell, Cell, 0f));
		// A single TileBase shared by all 144 floor cells.
		TileBase tile = new TileBase { name = "floor" };
		for (int y = 0; y < FloorDepth; y++)
			for (int x = 0; x < FloorWidth; x++)
				tilemap.SetTile(new Vector3Int(x, y, 0), tile);
		// The prefab both TilemapToObjects and the loop below copy: a SpriteRenderer plus a
		// TileNode.
		GameObject tilePrefab = Obj("Tile", Prefabs);
		Add<SpriteRenderer>(tilePrefab);
		Add<TileNode>(tilePrefab);
		GameObject tiles = Obj("Tiles", World);
		// Given the same tilemap, prefab and parent the loop below uses, so its menu would rebuild
		// the same nodes.
		Add<TilemapToObjects>(floor, "_tilemap", tilemap, "_tilePrefab", tilePrefab, "_parent", tiles.transform);

		// Mirrors the menu's output in row-major order: row counts y from the bounds' bottom, and
		// column restarts at 0 for each row.
		List<TileNode> nodes = new List<TileNode>();
		BoundsInt bounds = tilemap.cellBounds;
		for (int y = bounds.yMin, row = 0; y < bounds.yMax; y++, row++)
			for (int x = bounds.xMin, column = 0; x < bounds.xMax; x++)
				if (tilemap.HasTile(new Vector3Int(x, y, 0)))
				{
					// Example: cell (3, 2) maps to At(3, 2) = (-4.5, -0.75), with the floor's
					// half-cell drop cancelled by this half-cell raise.
					Vector3 position = tilemap.CellToWorld(new Vector3Int(x, y, 0)) + new Vector3(0f, tilemap.cellSize.y * 0.5f, 0f);
					GameObject node = UnityEngine.Object.Instantiate(tilePrefab, position, Quaternion.identity, tiles.transform);
					// With every cell filled, row equals y and column equals x, giving names
					// Tile_0-0 to Tile_5-23.
					node.name = $"Tile_{row}-{column}";
					nodes.Add(node.GetComponent<TileNode>());
					// Row comes first in the grid position; the post-increment passes the current
					// column and only advances it when a tile exists, so gaps would not skip
					// numbers.
					nodes[^1].Initialize(new Vector2Int(row, column++));
				}
		// The pathfinder receives the nodes in the same row-major order they were built.
		TilemapPathfinding = Add<TilemapPathfinding>(Obj("TilemapPathfinding", World), "_tileNodes", nodes, "_tileParent", tiles.transform);
		TilemapPathTester = Add<TilemapPathTester>(Obj("TilemapPathTester", World));
		// Added but switched off.
		TilemapPathTester.enabled = false;
	}

	static void BuildCharacter()
	{
		// Starts on cell (2, 3), the same cell HomeItemTable gives as the spot for using the bed.
		Character = Thing("Character", World, 2, 3, "character");
		SpriteRenderer sprite = Character.GetComponent<SpriteRenderer>();
		// Sorting base 100 and multiplier 10; the cat gets the same values, so the two sort
		// against each other by the same rule.
		Add<YSort>(Character, "_sortingOrderBase", 100, "_multiplier", 10f, "_spriteRenderer", sprite, "_transformParent", Character.transform);
		// A copy, so adding TV and miniature states never changes the shared table.
		List<string> states = new List<string>(CharacterStates);
		foreach (string seat in TvSeats)
			states.AddRange(TvStates.Select(s => s.Replace("{s}", seat)));
		foreach (MiniatureData mini in MiniaturesData.miniatures)
		{
			// Every miniature borrows the knight's timing entries for standing up and putting
			// down; only the state names differ.
			states.Add($"{mini.standUpWithMini}=Work_table_stand_up_with_knight_1 | 0:HideMinisOnTable");
			states.Add($"{mini.placeMiniToPhoto}=Work_photo_put_down_knight_1 | 0.9:ShowMiniOnPhoto");
			// The doubled braces leave a literal {d}, which Controller expands into eight looping
			// move clips for this miniature.
			states.Add($"{mini.moveAnimationPrefix}{{d}}*");
		}
		// Miniatures sharing a state name yield only one clip, because Controller keeps the first
		// clip of each name.
		CharacterAnimator = Add<Animator>(Character, "runtimeAnimatorController", Controller("Character", states, AnimationTimingData.entries));
		CharacterMovement = Add<CharacterMovement>(Character);
		// Painting idles at the table: name, weight, freshness at or below which it may play, repeats in a row, paints.
		List<RandomAnimation> idles = new[] { ("Work_table_idle", 3f, 1000f, 3, true), ("Work_table_idle_look", 1f, 1000f, 1, true), ("Work_table_idle_tired", 2f, 30f, 2, false) }
			.Select(i => new RandomAnimation { name = i.Item1, weight = i.Item2, limitFresh = i.Item3, maxRepeatTimes = i.Item4, canPaint = i.Item5 }).ToList();
		// Weights 3, 1 and 2 sum to 6; the tired idle is limited to freshness 30 or below and is
		// the only one that does not paint.
		AnimationMixer mixer = Add<AnimationMixer>(Character, "_animator", CharacterAnimator, "_idleClips", idles);
		AnimatorController = Add<AnimatorController>(Character, "_animator", CharacterAnimator, "_mixer", mixer, "_movement", CharacterMovement);
		Add<AnyAnimationMixer>(Character, "_animator", CharacterAnimator);
		Add<SleepAnimationMixer>(Character, "_animator", CharacterAnimator);
		Add<TakePhotoAnimationMixer>(Character, "_animator", CharacterAnimator);
		Add<WatchTvAnimationMixer>(Character, "_animator", CharacterAnimator);
		// The receivers of the clips' events sit beside the Animator.
		Add<HideObjectForAnimationsProxy>(Character);
		Add<ChannelChanger>(Character);
		// At (10.5, 5), the same cell as the minis on the table; its controller has two 1 s clips,
		// since no timing is given.
		GameObject vfx = Thing("TableVfx", World, 10.5f, 5f, null);
		Add<AnimatorControllerVfx>(Character, "_animator", Add<Animator>(vfx, "runtimeAnimatorController", Controller("Vfx", new[] { "Empty", "Work_table_finished_vfx" }, null)));
	}

	static void BuildRooms()
	{
		// The workshop's fixed furniture: placed by their RoomObject on start, blocking their tiles.
		GameObject table = Thing("WorkTable", World, 10.5f, 4.5f, "work_table");
		// The table's centre (10.5, 4.5) sits midway across its 2 by 2 footprint, cells 10 to 11
		// by 4 to 5.
		GameObject box = Thing("Box", World, 8, 5, "box");
		GameObject photoStand = Thing("PhotoStand", World, 15, 5, "photo_stand");
		GameObject window = Thing("Window", World, 13.5f, 6f, "window");
		// Only these three block tiles; the window and the primers stand without blocking.
		foreach (var (go, x, y, w, h) in new[] { (table, 10, 4, 2, 2), (box, 8, 5, 1, 1), (photoStand, 15, 5, 1, 1) })
			Add<RoomObject>(go, "_isPlacedOnStart", true, "_blockingObjectByCorners", Block(go, x, y, w, h));
		// A child of the table, but Thing sets the world position, so (11, 3.5) holds whatever the
		// parent.
		SpriteRenderer chair = Thing("Chair", table, 11, 3.5f, "chair").GetComponent<SpriteRenderer>();
		GameObject primers = Thing("Primers", World, 14, 5, "primers");
		SpriteRenderer unfinishedMini = Thing("UnfinishedMini", table, 10.5f, 5f, null).GetComponent<SpriteRenderer>();
		SpriteRenderer finishedMini = Thing("FinishedMini", table, 10.5f, 5f, null).GetComponent<SpriteRenderer>();
		SpriteRenderer miniOnPhoto = Thing("MiniOnPhoto", photoStand, 15, 5.3f, null).GetComponent<SpriteRenderer>();
		// Hidden until the painting and photo animations show them.
		unfinishedMini.enabled = finishedMini.enabled = miniOnPhoto.enabled = false;

		RoomObjects = new Dictionary<EHomeItem, RoomObject[]>();
		List<HomeItem> homeItems = new List<HomeItem>();
		List<AnyActionPlace> places = new List<AnyActionPlace>();
		Dictionary<EHomeItem, List<ActionPlace>> actionPlaces = new Dictionary<EHomeItem, List<ActionPlace>>();
		foreach (var item in HomeItemTable)
		{
			// Every level is a separate, inactive object; which one shows is left to the
			// RoomObjects, not to this code.
			RoomObject[] levels = new RoomObject[item.levels];
			for (int level = 0; level < item.levels; level++)
			{
				string name = $"{item.type}_{level}";
				// Centred on the footprint: TV (19, w 2) lands at x 19.5; an item with w 0, such
				// as Console at 21, lands half a cell left at 20.5.
				GameObject go = Thing(name, World, item.x + (item.w - 1) / 2f, item.y + (item.h - 1) / 2f, name.ToLowerInvariant(), false);
				// Made per level and inactive; in the table only one-level items offer a free-time
				// action, so each adds one place.
				AnyActionPlace any = item.any == EAnyType.none ? null : FreeTimePlace(item.any, item.ax, item.ay, false);
				if (any != null)
					places.Add(any);
				// Each level gets its own corner markers; items with w 0 block nothing.
				levels[level] = Add<RoomObject>(go, "_blockingObjectByCorners", item.w > 0 ? Block(go, item.x, item.y, item.w, item.h) : null, "_anyActionPlace", any);
				Add<SpriteDropAndSquash>(go, "_homeItem", item.type, "_spriteRanderer", go.GetComponent<SpriteRenderer>(), "_dustGameObject", Dust(go));
				// Only Bed, Photo and Armchair give px of 0 or more, so only they get per-level
				// ActionPlaces; the PlacesParent calls below expect those keys to exist.
				if (item.px >= 0)
				{
					if (!actionPlaces.ContainsKey(item.type))
						actionPlaces[item.type] = new List<ActionPlace>();
					actionPlaces[item.type].Add(ActionPlace(go, item.type, item.px, item.py));
				}
			}
			RoomObjects[item.type] = levels;
			// homeItems keeps HomeItemTable's order, each upgrade wrapping one level.
			homeItems.Add(new HomeItem { type = item.type, upgrades = levels.Select(r => new Upgrade { roomObject = r }).ToArray() });
		}
		Suitcase = RoomObjects[EHomeItem.Suitcase][0];
		// Indexes must stay below the level counts in HomeItemTable, or the lookup runs past the
		// array.
		SpriteRenderer RendererOf(EHomeItem type, int level) => RoomObjects[type][level].GetComponent<SpriteRenderer>();

		// Things inside the furniture that the animations hide and show.
		SpriteRenderer plaidSofa = Thing("PlaidSofa", RoomObjects[EHomeItem.Bed][0].gameObject, 2, 4.5f, "plaid_sofa").GetComponent<SpriteRenderer>();
		SpriteRenderer plaidBed = Thing("PlaidBed", RoomObjects[EHomeItem.Bed][1].gameObject, 2, 4.5f, "plaid_bed").GetComponent<SpriteRenderer>();
		// 3 and the 2 below match the TV and Alarm level counts in HomeItemTable; changing a count
		// there means changing these loops and the fixed arrays below.
		for (int level = 0; level < 3; level++)
		{
			GameObject tv = RoomObjects[EHomeItem.TV][level].gameObject;
			// Each TV level has its own animator with the screen states, and its light starts
			// inactive.
			Add<Animator>(tv, "runtimeAnimatorController", Controller("Tv", TvScreenStates, null));
			Add<TvShow>(tv, "_animator", tv.GetComponent<Animator>(), "_screen", Thing("Screen", tv, 19.5f, 5.2f, null).GetComponent<SpriteRenderer>(),
				"_light", Light("TvLight", tv, 19.5f, 4.5f, false).gameObject);
		}
		for (int level = 0; level < 2; level++)
		{
			GameObject alarm = RoomObjects[EHomeItem.Alarm][level].gameObject;
			Add<AlarmAnimationController>(alarm, "_animator", Add<Animator>(alarm, "runtimeAnimatorController", Controller("Alarm", new[] { "Idle*", "Ring*" }, null)));
		}
		// The three TV levels' shows, lowest level first.
		TvController = Add<TvController>(Obj("TvController", World), "_tvShow_1", RoomObjects[EHomeItem.TV][0].GetComponent<TvShow>(),
			"_tvShow_2", RoomObjects[EHomeItem.TV][1].GetComponent<TvShow>(), "_tvShow_3", RoomObjects[EHomeItem.TV][2].GetComponent<TvShow>());
		// Layer 10 to show and 0 to hide; the photo and armchair arrays name every level of those
		// items, in order.
		HideObjectsForAnimations = Add<HideObjectsForAnimations>(Obj("HideObjectsForAnimations", World), "_primers", primers,
			"_plaidSofa", plaidSofa, "_plaidBed", plaidBed, "_box", box.GetComponent<SpriteRenderer>(),
			"_table", table.GetComponent<SpriteRenderer>(), "_chair", chair, "_unfinishedMini", unfinishedMini, "_finishedMini", finishedMini,
			"_miniOnPhoto", miniOnPhoto, "_photos", new[] { RendererOf(EHomeItem.Photo, 0), RendererOf(EHomeItem.Photo, 1), RendererOf(EHomeItem.Photo, 2) },
			"_tvChairs", new[] { RendererOf(EHomeItem.Armchair, 0), RendererOf(EHomeItem.Armchair, 1) }, "_layerShow", 10, "_layerHide", 0,
			"_suitcase", RendererOf(EHomeItem.Suitcase, 0));
		Add<MiniatureAnimationsController>(Obj("MiniatureAnimationsController", World), "_finishedMiniatureOnTable", finishedMini,
			"_unFinishedMiniatureOnTable", unfinishedMini, "_finishedMiniatureOnPhoto", miniOnPhoto);

		// Where the action systems send the character.
		ActionPlace tablePlace = ActionPlace(table, EHomeItem.Table, 11, 3);
		// A TV viewing spot with no furniture, given below as the TV places' empty entry in place
		// of the first armchair.
		ActionPlace tvFloor = ActionPlace(Obj("TvFloorPlace", World), EHomeItem.TV, 19, 4);
		// Without an empty argument, PlacesParent falls back to the first place, here bed level 0.
		Set(SleepActionSystem, "_bedPlace", PlacesParent("BedPlaces", actionPlaces[EHomeItem.Bed]),
			"_depressionBedPlace", ActionPlace(Obj("DepressionBedPlace", World), EHomeItem.Bed, 2, 3));
		Set(WorkActionSystem, "_boxPlace", ActionPlace(box, EHomeItem.Table, 8, 4), "_windowPlace", ActionPlace(window, EHomeItem.Window, 13, 5),
			"_tablePlace", PlacesParent("TablePlaces", new List<ActionPlace> { tablePlace }),
			"_photoPutDownMiniPlace", ActionPlace(photoStand, EHomeItem.Photo, 15, 4),
			"_photoTakePhotoPlace", PlacesParent("PhotoPlaces", actionPlaces[EHomeItem.Photo]));
		Set(WatchTVActionSystem, "_tvPlace", PlacesParent("TvPlaces", actionPlaces[EHomeItem.Armchair], tvFloor));

		// These spots are created active, unlike the furniture-bound places, which start hidden
		// with their objects.
		places.AddRange(FreeTimeSpots.Select(s => FreeTimePlace(s.type, s.x, s.y, true)));
		// Inactive at (4, 4); the same object goes to AnyActionSystem and to FinalSystem.
		AnyActionPlace kevilPlace = FreeTimePlace(EAnyType.kevil, 4, 4, false);
		places.Add(kevilPlace);
		List<Transform> points = PointsOfInterest.Select((p, i) => Add<PointOfInterest>(Thing($"PointOfInterest_{i + 1}", World, p.x, p.y, null)).transform).ToList();
		Set(AnyActionSystem, "_pointsOfInterest", points, "_places", places);

		// The shelves that kept miniatures go on (hidden until one is placed), the last miniature's spot, and the furniture list.
		GameObject shelves = Obj("Shelves", World);
		// Two rows of six, half a cell apart: i % 6 * 0.5 gives x 1 to 3.5, and i / 6 is integer
		// division, so i = 7 lands at (1.5, 8).
		List<MiniatureShelfPlace> shelfPlaces = Enumerable.Range(0, 12)
			.Select(i => Add<MiniatureShelfPlace>(Thing($"Shelf_{i + 1}", shelves, 1 + i % 6 * 0.5f, 7 + i / 6, null, false))).ToList();
		Set(MiniatureSaveSystem, "_shelfPlaces", shelfPlaces);
		// Stands inactive on the shelves at (4.5, 7.5), between the two shelf rows.
		Set(FinalSystem, "_suitcase", Suitcase, "_kevilActionPlace", kevilPlace, "_kevilMini", Thing("KevilMini", shelves, 4.5f, 7.5f, "mini_kevil_color", false));
		Set(AlarmController, "_alarmAnimationControllerFirst", RoomObjects[EHomeItem.Alarm][0].GetComponent<AlarmAnimationController>(),
			"_alarmAnimationControllerSecond", RoomObjects[EHomeItem.Alarm][1].GetComponent<AlarmAnimationController>());
		// Last, once every level has its RoomObject and upgrades.
		Set(FurnitureManager, "_homeItems", homeItems);
	}

	/// <summary>The cat: asleep in its bed, shown by CatSummoner once the Cat item is placed; its walks go through these points.</summary>
	static void BuildCat()
	{
		// Starts inactive at cell (5, 5), where the Cat item stands and where _bedPoint lies.
		Cat = Thing("Cat", World, 5, 5, "cat", false);
		Add<YSort>(Cat, "_sortingOrderBase", 100, "_multiplier", 10f, "_spriteRenderer", Cat.GetComponent<SpriteRenderer>(), "_transformParent", Cat.transform);
		Animator animator = Add<Animator>(Cat, "runtimeAnimatorController", Controller("Cat", CatStates, AnimationTimingData.catEntries));
		// The movement component is created inline and handed straight to the cat's controller.
		Add<CatAnimatorController>(Cat, "_animator", animator, "_movement", Add<CatCharacterMovement>(Cat));
		GameObject catBed = RoomObjects[EHomeItem.Cat][0].gameObject;
		// The dust is made under World rather than under the cat bed, then moved to the bed's
		// cell.
		GameObject dust = Dust(World);
		dust.transform.position = At(5, 5);
		Add<CatSummoner>(catBed, "_cat", Cat, "_dust", dust);
		// Flattened into name/value pairs; each point's object name drops the underscore and
		// capitalises, so "_bedPoint" becomes CatBedPoint.
		object[] points = new (string field, int x, int y)[]
		{
			("_bedPoint", 5, 5), ("_firstBlackPoint", 6, 3), ("_secondBlackPoint", 9, 2), ("_firstRedPoint", 12, 2), ("_secondRedPoint", 13, 3),
			("_thirdRedPoint", 12, 3), ("_firstGreenPoint", 7, 0), ("_secondGreenPoint", 4, 0), ("_thirdGreenPoint", 2, 1),
		}.SelectMany(p => new object[] { p.field, Thing("Cat" + p.field.Substring(1, 1).ToUpperInvariant() + p.field.Substring(2), World, p.x, p.y, null).transform }).ToArray();
		// The two Prepends run in reverse, so the list starts with "_cat" followed by Cat, then
		// the point pairs.
		CatController = Add<CatController>(Obj("CatController", World), points.Prepend(Cat).Prepend("_cat").ToArray());
	}

	/// <summary>The room's lights: day and night (DayNightSystem), the desk lamp (LightSwitcher) and the floor lamps.</summary>
	static void BuildLights()
	{
		// The night overlays begin fully transparent.
		GameObject nightWindow = Thing("NightWindow", World, 13.5f, 6f, "window_night");
		GameObject floorLight = Thing("FloorLight", World, 13.5f, 3f, "floor_light");
		GameObject stars = Thing("Stars", World, 13.5f, 6.2f, "stars");
		foreach (GameObject go in new[] { nightWindow, floorLight, stars })
			go.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
		Light2D global = Add<Light2D>(Obj("GlobalLight", World), "color", new Color(0.92941177f, 1f, 0.98039216f));
		Set(DayNightSystem, "_globalLight", global, "_window", nightWindow.GetComponent<SpriteRenderer>(),
			"_windowLights", new[] { Light("WindowLight_1", World, 13, 4, true), Light("WindowLight_2", World, 14, 4, true) },
			"_lightOnTheFloor", floorLight.GetComponent<SpriteRenderer>(), "_stars", stars.GetComponent<SpriteRenderer>());
		// The component starts disabled while its object stays active, so LightSwitcher has a live
		// object to turn on.
		Light2D deskLamp = Light("DeskLamp", World, 10, 5, true);
		deskLamp.enabled = false;
		Add<LightSwitcher>(deskLamp.gameObject, "_light2D", deskLamp);
		// The lamp lights sit under level-0 lamp objects that Thing made inactive, so each light
		// appears with its lamp.
		foreach (var (lamp, x) in new[] { (EHomeItem.Lamp_1, 0), (EHomeItem.Lamp_2, 16) })
			Light("LampLight", RoomObjects[lamp][0].gameObject, x, 6, true);
	}

	/// <summary>A light whose radius follows the world's scale.</summary>
	static Light2D Light(string name, GameObject parent, float x, float y, bool active)
	{
		// Objects made with active false stay hidden until something activates them.
		GameObject go = Thing(name, parent, x, y, null, active);
		Light2D light = Add<Light2D>(go);
		// The radius is scaled against World's transform.
		Add<LightRadiusScaler>(go, "_light2D", light, "_target", World.transform);
		return light;
	}

	/// <summary>The world position of floor cell (x, y), where its TileNode stands.</summary>
	static Vector3 At(float x, float y) => new Vector3(-6f + x * Cell, -1.75f + y * Cell, 0f);

	/// <summary>An object at cell (x, y) (world position, whatever the parent) with a sprite renderer, blank when no sprite is named.</summary>
	static GameObject Thing(string name, GameObject parent, float x, float y, string sprite, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		go.transform.position = At(x, y);
		// With a null name the sprite is set to null, so the renderer exists but draws nothing.
		Add<SpriteRenderer>(go, "sprite", sprite == null ? null : Blank(sprite));
		return go;
	}

	/// <summary>
	/// Blocks the cells x..x+w-1, y..y+h-1 with four corner markers around them, in the world beside the object:
	/// its drop moves its sprite, not the tiles it stands on.
	/// </summary>
	static BlockingObjectByCorners Block(GameObject go, int x, int y, int w, int h)
	{
		// Corners lie half a cell outside the edge cells' centres: the box (8, 5, 1, 1) gets (7.5,
		// 4.5), (8.5, 4.5), (8.5, 5.5) and (7.5, 5.5).
		List<Transform> corners = new[] { (x - 0.5f, y - 0.5f), (x + w - 0.5f, y - 0.5f), (x + w - 0.5f, y + h - 0.5f), (x - 0.5f, y + h - 0.5f) }
			.Select((c, i) => Thing($"{go.name}Corner_{i + 1}", World, c.Item1, c.Item2, null).transform).ToList();
		return Add<BlockingObjectByCorners>(go, "_corners", corners);
	}

	/// <summary>
	/// The spot is a separate World child named after the object plus "Spot", so it stays put when
	/// the object's sprite moves.
	/// </summary>
	static ActionPlace ActionPlace(GameObject go, EHomeItem type, int x, int y) =>
		Add<ActionPlace>(go, "_homeItemType", type, "_actionTransform", Thing(go.name + "Spot", World, x, y, null).transform);

	/// <summary>
	/// Needs at least one place when no empty is given, since the fallback reads places[0].
	/// </summary>
	static ActionPlacesParent PlacesParent(string name, List<ActionPlace> places, ActionPlace empty = null) =>
		Add<ActionPlacesParent>(Obj(name, World), "_places", places.ToArray(), "_empty", empty ?? places[0]);

	/// <summary>
	/// Named after the type, for example chipsPlace.
	/// </summary>
	static AnyActionPlace FreeTimePlace(EAnyType type, int x, int y, bool active) =>
		Add<AnyActionPlace>(Thing($"{type}Place", World, x, y, null, active), "_type", type);

	/// <summary>A dust puff, hidden until something shows it.</summary>
	static GameObject Dust(GameObject parent)
	{
		// Inactive, with one 1 s clip, since no timing is passed.
		GameObject dust = Obj("Dust", parent, false);
		Add<Animator>(dust, "runtimeAnimatorController", Controller("Dust", new[] { "Dust" }, null));
		return dust;
	}

	/// <summary>An animator controller whose states are clips built from the state lines described above.</summary>
	static RuntimeAnimatorController Controller(string name, IEnumerable<string> states, List<AnimationEntry> timing)
	{
		// {d} expands to 1 to 4 and 6 to 9, skipping 5.
		List<AnimationClip> clips = new List<AnimationClip>();
		foreach (string line in states)
			foreach (string state in line.Contains("{d}") ? new[] { 1, 2, 3, 4, 6, 7, 8, 9 }.Select(d => line.Replace("{d}", d.ToString())) : new[] { line })
			{
				string[] parts = state.Split('|');
				string head = parts[0].Trim();
				// Read before the trim below; a '*' is only seen at the very end of the head, as
				// in "Work_table_idle=4*".
				bool loop = head.EndsWith("*");
				string[] names = head.TrimEnd('*').Split('=');
				// A repeated name is skipped, so the first line defining a state wins.
				if (clips.Any(c => c.name == names[0]))
					continue;
				// "Work_table_idle=4" parses to 4 s; "Sit_end_right=Sit_start_right" fails to
				// parse and looks up Sit_start_right; a bare name looks up itself; no timing or no
				// entry gives 1 s.
				float length = names.Length > 1 && float.TryParse(names[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) ? seconds
					: timing?.Find(e => e.animationName == names[names.Length - 1])?.effectiveDuration ?? 1f;
				AnimationClip clip = new AnimationClip { name = names[0], length = length, isLooping = loop };
				// Each event is a fraction of the clip: on Work_table_idle_look, 4 s long,
				// 0.5:PlaySoundDrippingBrush fires at 2 s.
				foreach (string e in parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0])
					clip.AddEvent(new AnimationEvent
					{
						time = float.Parse(e.Split(':')[0], CultureInfo.InvariantCulture) * clip.length,
						functionName = e.Split(':')[1],
					});
				clips.Add(clip);
			}
		return new RuntimeAnimatorController { name = name, animationClips = clips.ToArray() };
	}
}
