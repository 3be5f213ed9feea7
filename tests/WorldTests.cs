/*
 * Exercises window and quit settings, achievements, the two-part finale, the cat, character
 * movement and animation, cheat keys and pathfinding by typing UI commands into the running game
 * and restarting it over prepared save files. Write encodes a SaveData or SaveDataV2 into the
 * persistent folder before Start(), so a test can begin from any day, balance or shelf. ShowWhen
 * polls the screen dump until a pattern appears and gives up with the last screen. Returning
 * supplies a baseline save that each test modifies before writing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>On top and quit, achievements, finale, cat, movement and animation, debug, and the rules they rest on.</summary>
public class WorldTests : GameTest
{
	/// <summary>
	/// Buys the first pet from the market, which costs nothing that later balance checks account
	/// for, and closes the market.
	/// </summary>
	static readonly string[] BuyCat = { "wait 1", "click MarketButton", "click Category_pets", "wait 1", "click BuyButton", "click MarketClose" };

	/// <summary>A returning player's save (miniSave.json as SaveSystem writes it): the starting furniture, a full day's freshness.</summary>
	static SaveData Returning(int money, int creativity) => new SaveData
	{
		money = money, overallCreativity = creativity, fresh = 100f, currentDay = 2, selectedToPaint = EMiniatureModelType.knight_Medieval1, shouldWePlayStartAnimationForPaint = true,
		purchaisedItems = new Dictionary<EHomeItem, int> { [EHomeItem.TV] = 0, [EHomeItem.Bed] = 0, [EHomeItem.Photo] = 0 },
		shelfPlaces = Enumerable.Repeat(new ShelfPlace(), 12).ToList(), savedMiniatures = new List<SavedMiniature>(),
		opendMiniatures = new List<EMiniatureModelType>(), paintedMiniatures = new HashSet<EMiniatureModelType>(), notifierCreativityList = new List<int>(),
		coffeRestModificator = 1f, fishRestModificator = 1f, catRestModificator = 1f,
	};

	void Write(object save, string file = "miniSave.json")
	{
		// The save is JSON, with each character XORed against a repeating key, then UTF-8 encoded
		// and Base64 written.
		string json = JsonConvert.SerializeObject(save), key = "myXorKey123";
		// The key index wraps with i % key.Length, so the key repeats over the whole JSON text.
		string xored = new string(json.Select((c, i) => (char)(c ^ key[i % key.Length])).ToArray());
		Directory.CreateDirectory(Path.Combine(Data, "persistent"));
		File.WriteAllText(Path.Combine(Data, "persistent", file), Convert.ToBase64String(Encoding.UTF8.GetBytes(xored)));
	}

	/// <summary>Lets time pass in steps until the screen matches the pattern; returns that screen.</summary>
	static string ShowWhen(string pattern, float step = 0.1f, int tries = 400)
	{
		// With step 1 and 40 tries, for example, up to 40 seconds of game time pass before giving
		// up.
		for (int i = 0; i < tries; i++)
		{
			string screen = Type($"wait {step.ToString(System.Globalization.CultureInfo.InvariantCulture)}", "show");
			if (Regex.IsMatch(screen, pattern))
				return screen;
		}
		// The failure message includes the last screen, to show what was visible instead.
		throw new Xunit.Sdk.XunitException($"never shown: {pattern}\n{Type("show")}");
	}

	static Vector3 PositionOf(string name) => Commands.Find(name, TextWriter.Null).transform.position;

	[Fact]
	public void OnTopChoiceIsKeptAcrossStartsAndQuitButtonQuits()
	{
		Assert.Contains("window on top", Type("wait 1", "show"));
		Type("click SettingsButton", "wait 1", "click OnTopToggle");
		Assert.False(DesktopWindow.IsOnTop);
		// Unticking the toggle stores 0 under PlayOnTopEnabled at once, so the next start reads it
		// as off.
		Assert.Contains("\"PlayOnTopEnabled\":\"i:0\"", File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json")));

		Start();
		string settings = Type("wait 1", "click SettingsButton", "wait 1", "show");
		Assert.Contains("window not on top", settings);
		Assert.Contains("OnTopToggle: toggle off", settings);
		// Quitting marks the application as quitting, and the quit button is no longer found.
		Type("click QuitButton");
		Assert.True(Application.IsQuitting);
		Assert.Null(Commands.Find("QuitButton", TextWriter.Null));
	}

	[Fact]
	public void AchievementUnlockedInOneStartIsReadBackByTheNext()
	{
		Assert.Contains("Unlocked achievement: not_alone", Logged(BuyCat));
		Assert.Contains("not_alone", File.ReadAllLines(Path.Combine(Data, "persistent", "achievements.txt")));

		// After the restart the achievement file has been read back, so buying the cat again
		// unlocks nothing.
		Start();
		string again = Logged(BuyCat);
		Assert.Contains("Cat_0: sprite cat_0", Type("show"));
		Assert.DoesNotContain("Unlocked achievement", again);
	}

	[Fact]
	public void SuitcaseFinaleThenTheLastMiniatureKeptBringsFreedom()
	{
		Write(Returning(5000, 100));
		Start();
		// The special category's first item, the suitcase, costs 3000 out of 5000, leaving 2000.
		Type("wait 1", "click MarketButton", "click Category_special", "wait 1", "click BuyButton", "click MarketClose", "key Alpha0");
		Assert.Equal(2000, Scene.MoneyService.CurrentMoney);
		// Polls once a second, up to 40 seconds, for the Opus Magnum button, and by then the
		// suitcase is gone from the room.
		string opus = ShowWhen("KevilButton: \"Opus Magnum\"", 1f, 40);
		Assert.DoesNotContain("Suitcase_0", opus);
		Assert.True(Scene.FinalSystem.IsFinalFirstPartCompleted);
		Type("click KevilButton", "wait 1", "click Group_opusMagnum", "wait 1", "click KevilPaintThis");
		Assert.Contains("SelectedToPaint: image selected_to_paint", Type("show"));
		string v2 = Path.Combine(Data, "persistent", "miniSave_v2.json");
		// Waits up to 60 seconds for the second save file, so the restart below loads the finale
		// state.
		for (int i = 0; i < 60 && !File.Exists(v2); i++)
			Type("wait 1");
		Start();
		string next = Type("wait 1", "show");
		Assert.Contains("KevilButton: \"Opus Magnum\"", next);
		Assert.DoesNotContain("Suitcase_0", next);

		// Days of painting later: the last miniature is nearly done.
		SaveData save = Returning(2000, 100);
		// The miniature is built and painted directly, then stored in the save as the work in
		// progress for day 9.
		PaintingMiniature kevil = new PaintingMiniature(EMiniatureModelType.kevil, 7, 0, 1, 300);
		kevil.Paint(295);
		(save.currentMiniatureAtWork, save.isMiniatureInProgress, save.paintPhase, save.selectedToPaint) = (kevil, true, EWorkPhase.tableStart, EMiniatureModelType.kevil);
		(save.currentDay, save.purchaisedItems[EHomeItem.Suitcase]) = (9, 0);
		Write(save);
		// The second save file holds the finale flags, so the first part counts as completed at
		// load.
		Write(new SaveDataV2 { currentDay = 9, isNoMoreSuitcase = true, isButtonKevilActive = true, isFinalFirstPartCompleted = true }, "miniSave_v2.json");
		Start();
		Type("key Alpha0");
		ShowWhen("KeepButton: \"Keep\"", 0.5f, 40);
		Assert.True(Scene.FinalSystem.IsFinalSecondPartCompleted);
		string freedom = Type("click KeepButton", "wait 1", "show");
		Assert.Contains("KevilMini: sprite mini_kevil_color", freedom);
		Assert.Contains(Scene.MiniaturePaintSystem.SavedMiniatures, m => m.MiniatureModelType == EMiniatureModelType.kevil);
		string info = Type("click InfoButton", "wait 1", "show");
		Assert.DoesNotContain("CreativityName", info);
		Assert.Contains("FreshName: \"Freedom\"", info);
		// Polls up to 130 seconds for day 10, and the next day's action must not be work.
		Assert.True(DayTests.Until(() => SaveSystem.Data.currentDay == 10, 130f));
		Assert.NotEqual(EPlayerAction.work, DayTests.Current.actionType);
	}

	[Fact]
	public void CatAppearsWalksWhileTheCharacterPaintsAndAfterABurnoutWakeUp()
	{
		Write(Returning(1000, 0));
		Start();
		// The walk's chance roll would depend on every random draw made before it; always-start skips the roll.
		Scene.Set(Scene.CatController, "_isStartAlways", true);
		Type(BuyCat);
		Vector3 bed = PositionOf("CatBedPoint");
		// Each ShowWhen waits for the next stage in order: the cat appears, the character starts
		// at the table, the cat moves away from its bed.
		ShowWhen("Cat: sprite cat", 0.5f, 4);
		ShowWhen(@"Character: .* playing Work_table", 0.5f, 60);
		ShowWhen(@"Cat: sprite cat, at .* playing Move_\d", 0.5f, 10);
		Assert.NotEqual(bed, Scene.Cat.transform.position);

		ShowWhen(@"Character: .* playing Work_table_idle", 0.5f, 20);
		Type(Keys("J", 21));
		Assert.True(Scene.FreshSystem.IsBurnOut);
		Type("key Alpha0");
		ShowWhen(@"Character: .* playing Burnout_sleep_sofa_end", 0.2f, 150);
		Vector3 red = PositionOf("CatSecondRedPoint");
		// The position is formatted to two decimals as the dump prints it, and Regex.Escape makes
		// its brackets and dots match literally.
		ShowWhen(Regex.Escape($"Cat: sprite cat, at ({red.x:0.##}, {red.y:0.##}) playing Sleep_idle"), 0.2f, 150);

		// The cat halves the burnout, whose timer then runs out in the low mood after that wake-up: the low mood ends there.
		Assert.True(DayTests.Until(() => Scene.BurnOutSystem.IsReadyToEnd, 30f));
		Assert.True(DayTests.Until(() => !Scene.FreshSystem.IsBurnOut, 1f));
	}

	[Fact]
	public void CharacterWalksTilePathsFacingItsWayHidesPropsAndFurnitureDrops()
	{
		Write(Returning(1000, 0));
		Start();
		// Move_6 and Move_9 are direction-specific walk animations, so they show the character
		// facing along its path.
		Assert.Matches(@"Character: .* playing Move_6", Type("wait 0.5", "show"));
		// The photo, still dropping in when the save loads, blocks its own tile and not the one in front.
		Assert.False(Scene.TilemapPathfinding.GetNodeAt(new Vector2Int(3, 15)).IsBlocked);
		// The path's last tile is the box spot, and when the character arrives the box sprite is
		// hidden.
		Assert.Equal(PositionOf("BoxSpot"), Scene.CharacterMovement.CurrentPath.Last().transform.position);
		Assert.Contains("Box: sprite box", ShowWhen(@"Character: .* playing Move_9"));
		ShowWhen(@"Character: .* playing Work_box");
		string atBox = Type("wait 0.2", "show");
		Assert.DoesNotContain("Box: sprite box", atBox);
		Assert.Equal(PositionOf("BoxSpot"), Scene.Character.transform.position);
		Assert.DoesNotContain("Primers: sprite primers", ShowWhen(@"Character: .* playing Work_window_idle"));

		Assert.Contains("ResizeVisual: sprite resize_window", Type("hover WindowEdge", "wait 1", "show"));
		Assert.Contains("ResizeVisual: sprite resize_window", Type("wait 4", "show"));
		Type("click MarketButton", "click Category_furniture", "wait 1", "click MarketRight", "wait 1");
		Assert.Contains("ItemTitle: \"Armchair\"", Type("show"));
		Transform armchair = Scene.RoomObjects[EHomeItem.Armchair][0].transform;
		float rest = armchair.position.y;
		Type("click BuyButton");
		// A newly bought item starts more than 0.2 above its resting height and drops into place
		// within a second, with a dust animation.
		Assert.True(armchair.position.y > rest + 0.2f);
		Assert.Matches(@"Armchair_0: sprite armchair_0\s+Dust: .* playing Dust", Type("wait 1", "show"));
		Assert.Equal(rest, armchair.position.y, 3);
		Assert.True(Scene.TilemapPathfinding.GetNodeAt(new Vector2Int(2, 19)).IsBlocked);
		Assert.True(Scene.TilemapPathfinding.GetNodeAt(new Vector2Int(2, 20)).IsBlocked);
	}

	[Fact]
	public void CheatKeysSavingLabelAndPathTester()
	{
		TileNode tile = Scene.TilemapPathfinding.GetNodeAt(new Vector2Int(0, 5));
		// With the path tester on, clicking a tile sends the character there and marks the tiles
		// of its path.
		Assert.Contains($"{tile.name}: tile on path", Type("switch TilemapPathTester on", "wait 1", $"click {tile.name}", "show"));
		Assert.Same(tile, Scene.CharacterMovement.CurrentPath.Last());
		TileNode wall = Scene.CharacterMovement.CurrentPath[^2];
		// Right-clicking a tile on the path blocks it, and the path is recomputed without it.
		Assert.Contains($"{wall.name}: tile blocked", Type($"rightclick {wall.name}", "show"));
		Assert.DoesNotContain(wall, Scene.CharacterMovement.CurrentPath);

		// P pauses: Time.time stays still through a wait, and Alpha3 during the pause does not
		// move it.
		Type("key P");
		float paused = Time.time;
		Type("wait 1", "key Alpha3");
		Assert.Equal(paused, Time.time);
		Type("key P");
		Assert.Equal(1f, Time.timeScale);
		Type("key Alpha3");
		// With Alpha3 the game runs at three times speed, so one second of waiting advances game
		// time by about 3.
		float fast = Time.time;
		Type("wait 1");
		Assert.Equal(fast + 3f, Time.time, 2);
		float fresh = Scene.FreshSystem.FreshValue;
		Type("key H");
		// H adds 5 freshness and J takes the same 5 away.
		Assert.Equal(fresh + 5f, Scene.FreshSystem.FreshValue, 1);
		Type("key J");
		Assert.Equal(fresh, Scene.FreshSystem.FreshValue, 1);

		string save = Path.Combine(Data, "persistent", "miniSave.json");
		Type("key Alpha0");
		// Waits up to 80 seconds in 0.02-second steps for the save file, then checks that the
		// Saving label is up briefly and gone after half a second.
		for (int i = 0; i < 4000 && !File.Exists(save); i++)
			Type("wait 0.02");
		string saving = Type("wait 0.02", "show");
		Assert.Contains("Saving: \"Saving...\"", saving);
		Assert.DoesNotContain("Saving...", Type("wait 0.5", "show"));
	}

	[Fact]
	public void PathGoesAroundBlockedTilesWithoutCuttingTheirCorners()
	{
		TilemapPathfinding map = Scene.TilemapPathfinding;
		// Node takes (x, y) but passes them to GetNodeAt swapped, so gridPosition.x equals the
		// second argument.
		TileNode Node(int x, int y) => map.GetNodeAt(new Vector2Int(y, x));
		for (int y = 0; y < 5; y++)
			Node(6, y).IsBlocked = true;
		// Blocking the column at 6 for rows 0–4 forces the route through row 5.
		List<TileNode> path = map.FindPath(Node(4, 1), Node(8, 1));
		Assert.Same(Node(8, 1), path.Last());
		Assert.DoesNotContain(path, n => n.IsBlocked);
		// The path crosses the wall line only along row 5, through (5,5), (6,5) and (7,5), with no
		// diagonal step past the blocked corner at (6,4).
		Assert.Equal(new[] { Node(5, 5), Node(6, 5), Node(7, 5) }, path.Where(n => n.gridPosition.x == 5));
		// A path from a tile to itself is empty, not null.
		Assert.Empty(map.FindPath(Node(4, 1), Node(4, 1)));
		// A path may start on a blocked tile and still leave it.
		List<TileNode> fromBlocked = map.FindPath(Node(6, 2), Node(3, 2));
		Assert.Same(Node(6, 2), fromBlocked[0]);
		Assert.Same(Node(3, 2), fromBlocked.Last());
		Node(6, 5).IsBlocked = true;
		// With (6,5) blocked as well there is no route, and FindPath returns null.
		Assert.Null(map.FindPath(Node(4, 1), Node(8, 1)));
	}

	[Fact]
	public void FullShelfRefusesToKeepAndTheMiniatureIsSoldInstead()
	{
		SaveData save = Returning(1000, 100);
		// Twelve consecutive miniature types starting at knight_Medieval2 fill every shelf place,
		// so the knight_Medieval1 being painted cannot be kept.
		List<EMiniatureModelType> kept = Enumerable.Range((int)EMiniatureModelType.knight_Medieval2, 12).Cast<EMiniatureModelType>().ToList();
		save.shelfPlaces = kept.Select(t => new ShelfPlace { miniatureType = t, isOcupied = true }).ToList();
		save.savedMiniatures = kept.Select(t => new SavedMiniature(t, 1)).ToList();
		Write(save);
		Start();
		Type("wait 0.1");
		// The loaded save shows all 12 saved miniatures and the twelfth shelf place has a sprite.
		Assert.Equal(12, Scene.MiniatureSaveSystem.GetSavedMiniaturesCount());
		Assert.Contains("Shelf_12: sprite", Type("show"));
		Type("key Alpha0");
		// A figure that can't be kept is sold 5 s (0.5 s at 10x) after the panel shows.
		ShowWhen("KeepButton: \"Keep\"", 0.1f, 300);
		Type("click KeepButton");
		Assert.False(Scene.MiniaturePaintSystem.IsContainsSameType(EMiniatureModelType.knight_Medieval1));
		Assert.NotNull(Scene.MiniaturePaintSystem.CurrentReadyMiniature);
		Type("wait 3");
		Assert.Null(Scene.MiniaturePaintSystem.CurrentReadyMiniature);
		// The refused miniature is sold for 50, taking the balance from 1000 to 1050, while the
		// shelf stays at 12.
		Assert.Equal(1050, Scene.MoneyService.CurrentMoney);
		Assert.Equal(12, Scene.MiniatureSaveSystem.GetSavedMiniaturesCount());
	}
}
