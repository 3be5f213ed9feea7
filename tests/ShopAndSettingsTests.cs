/*
 * Drives the running game through typed UI commands (clicks, key presses, waits, hovers) and
 * checks the resulting screen dump, logs, saved prefs and scene state for freshness and mood, the
 * alarm, the clock, the market, miniatures, the info window, sound and language. Type returns the
 * text a command sequence prints and Logged returns what was logged while it ran. Scene exposes
 * the live systems, so assertions can read values the UI only shows. Tests that call Start()
 * restart the game over the same data folder, which is how they check that saved settings are read
 * back. The second class covers the numeric rules behind these screens.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>Freshness and mood, alarm clock, clock and day/night, market, miniatures, info, sound, language.</summary>
public class ShopAndSettingsTests : GameTest
{
	/// <summary>
	/// Finds the named scene object with the command layer's lookup, discards its printed output,
	/// and returns one of its components.
	/// </summary>
	internal static T Get<T>(string name) => Commands.Find(name, TextWriter.Null).GetComponent<T>();

	/// <summary>
	/// Reads the text of a TextMeshPro label, so assertions compare exactly what the player sees.
	/// </summary>
	internal static string Label(string name) => Get<TextMeshProUGUI>(name).text;

	/// <summary>Opens the market and buys, in each category, the item that many clicks to the right.</summary>
	internal static void Shop(params (string category, int right)[] buys)
	{
		// Each category is entered from the market's category list, so every purchase ends with
		// MarketBack and only the final step closes the market.
		Type("click MarketButton", "wait 0.5");
		foreach (var (category, right) in buys)
		{
			Type("click " + category, "wait 2");
			// Zero clicks buys the first item in the category, so ("Category_tech", 0) buys that
			// category's first item.
			for (int i = 0; i < right; i++)
				Type("click MarketRight", "wait 0.5");
			// The waits let the panel animations finish before the next click, because a click on
			// an object that is still animating in may not land.
			Type("click BuyButton", "wait 0.5", "click MarketBack", "wait 2");
		}
		Type("click MarketClose", "wait 1");
	}

	[Fact]
	public void BurnoutShowsItsMoodTooltipAndBarThenRecovers()
	{
		// Alpha0 and the six-second wait bring freshness down to zero, which the next asserts
		// check as burnout.
		Type("wait 1", "click Table", "key Alpha0", "click InfoButton", "wait 6");
		Assert.True(Scene.FreshSystem.IsBurnOut);
		Assert.Equal(0f, Scene.FreshSystem.FreshValue);
		// Hovering Mood opens its tooltip, and show dumps every visible object with its sprite or
		// text.
		string burnt = Type("hover Mood", "wait 0.1", "show");
		Assert.Contains("Mood: sprite mood_burnout", burnt);
		Assert.Contains("MoodBurnout: \"", burnt);
		Assert.Contains("FreshName: \"Burnout\"", burnt);
		Assert.Contains("Avatar: image avatar_burnout", burnt);

		// Forty seconds of idling recovers freshness above 5 and ends the burnout. The hover moves
		// off Mood so the burnout tooltip is no longer shown.
		string recovered = Type("hover MarketButton", "wait 40", "show");
		Assert.False(Scene.FreshSystem.IsBurnOut);
		Assert.True(Scene.FreshSystem.FreshValue > 5f);
		Assert.Contains("FreshName: \"Fresh\"", recovered);
		Assert.Contains("Avatar: image avatar_normal", recovered);
		Assert.DoesNotContain("mood_burnout", recovered);

		// Pressing H raises freshness by 5 each time, as the cheat-key check in WorldTests shows.
		// This run of presses pushes it into the range the mood shows as lazy.
		string lazy = Type(Keys("H", 22).Append("show").ToArray());
		Assert.Contains("Mood: sprite mood_lazy", lazy);
		Assert.Contains("FreshName: \"Lazy\"", lazy);
		Assert.Contains("LazyIcon: image lazy_percent", lazy);
	}

	[Fact]
	public void AlarmClockForcesWorkOnceTheCharacterIsLazy()
	{
		bool forced = false;
		// Records whether any sequence started while forced work was on, so the check can tell
		// that the alarm triggered it and not the normal routine.
		Scene.ActionSequenceController.OnStartSequence += action => forced |= Scene.ActionSequenceController.IsForcedWork;
		Type("key Alpha0", "wait 15", "click MarketButton", "wait 0.2", "click Category_tech", "wait 0.3");
		// Four clicks to the right in the tech category reach the alarm clock, which is then
		// bought at level 0.
		Type(Enumerable.Repeat(new[] { "click MarketRight", "wait 0.1" }, 4).SelectMany(l => l).Append("click BuyButton").ToArray());
		// The alarm is expected to go off 600 seconds of game time after purchase.
		float ring = Time.time + 600f;
		Assert.Equal(0, Scene.FurnitureManager.GetItemsLevel(EHomeItem.Alarm));
		// Dividing by 10 turns the 620-second span to the ring time plus 20 into about 62 seconds
		// of waiting. Invariant formatting keeps a dot as the decimal mark for the command parser.
		// While the character is not lazy, the alarm sound must not play.
		Assert.DoesNotContain("An_AlarmClock", Logged("click MarketClose", FormattableString.Invariant($"wait {(ring + 20f - Time.time) / 10f:0.00}")));
		Assert.False(forced);

		// Once H has made the character lazy, the alarm's one-shot sound plays within a second and
		// the next sequence starts as forced work.
		Assert.Contains("one-shot event:/An_AlarmClock", Logged(Keys("H", 21).Append("wait 1").ToArray()));
		Assert.True(forced);
		string lazy = Type("hover Mood", "wait 0.1", "show");
		Assert.Contains("Mood: sprite mood_lazy", lazy);
		Assert.Contains("MoodLazy: \"Too lazy to work\"", lazy);
	}

	[Fact]
	public void ClockRunsTheDayAndNightFollowsIt()
	{
		// The global 2D light's starting colour is the daytime reference that the night and
		// next-morning checks compare against.
		Light2D global = Get<Light2D>("GlobalLight");
		Color day = global.color;
		Type("click InfoButton", "wait 0.1");
		Assert.Equal("08:00", Label("Time"));

		// Thirty seconds move the clock from 08:00 to about 20:00, so a game day lasts about 60
		// seconds.
		string evening = Type("key Alpha0", "wait 30", "show");
		Assert.StartsWith("20:0", Label("Time"));
		Assert.Equal(1, Scene.GameTimeSystem.GetCurrentDay);
		Assert.Contains("NightWindow: sprite window_night", evening);
		Assert.Contains("FloorLight: sprite floor_light", evening);
		Assert.True(global.color.r < day.r - 0.2f);

		string night = Type("wait 5", "show");
		Assert.Contains("Stars: sprite stars", night);

		// After 30 + 5 + 27 = 62 seconds in total the clock has passed midnight into day 2, at
		// 08:xx.
		Type("wait 27");
		Assert.Equal(2, Scene.GameTimeSystem.GetCurrentDay);
		Assert.StartsWith("08:", Label("Time"));
		// Night sprites are faded to almost zero alpha and not removed, so they are still found by
		// name.
		Assert.All(new[] { "NightWindow", "Stars", "FloorLight" }, name => Assert.True(Get<SpriteRenderer>(name).color.a < 0.001f));
		Assert.Equal(day, global.color);
	}

	[Fact]
	public void MarketSellsAnUpgradeThatTakesItsPlaceInTheRoom()
	{
		// Counts the blocked tiles first, so that after the purchase the armchair's footprint can
		// be checked as exactly two more blocked tiles.
		int blocked = Scene.TilemapPathfinding.GetAllNodes().Count(n => n.IsBlocked);
		Type("wait 1", "click MarketButton", "wait 0.5", "click Category_furniture", "wait 2");
		Assert.Equal("Furniture", Label("CategoryTitle"));
		Assert.Equal("Comfy bed", Label("ItemTitle"));
		Assert.Equal("600$", Label("Price"));
		// The first item has nothing to its left, so the left arrow starts out disabled.
		Assert.False(Get<UnityEngine.UI.Button>("MarketLeft").interactable);

		Type("click MarketRight", "wait 0.5");
		Assert.Equal("Armchair", Label("ItemTitle"));
		Assert.Equal("250$", Label("Price"));
		// The armchair costs 250 out of a starting 1000, which leaves 750.
		string bought = Type("click BuyButton", "wait 1", "show");
		Assert.Equal(750, Scene.MoneyService.CurrentMoney);
		Assert.Contains("Armchair_0: sprite armchair_0", bought);
		// The armchair must occupy two tiles, so paths have to go around it.
		Assert.Equal(blocked + 2, Scene.TilemapPathfinding.GetAllNodes().Count(n => n.IsBlocked));
		Assert.Equal(4, Scene.PlayerStatsSystem.OverallCreativity);
		Assert.Equal(1.3f, Scene.PlayerStatsSystem.RestFromTV, 3);
		// After a purchase the panel advances to the next level of the same item, which the rule
		// table lists at level 1 as 500$ with creativity 6.
		Assert.Equal("Soft armchair", Label("ItemTitle"));
		Assert.Equal("500$", Label("Price"));

		// MarketBack returns to the category list and is hidden there itself.
		string back = Type("click MarketBack", "wait 2", "show");
		Assert.Contains("Category_furniture: \"Furniture\", button", back);
		Assert.DoesNotContain("MarketBack", back);
	}

	[Fact]
	public void CreativityOpensAGroupWhoseMiniatureIsBoughtAndChosen()
	{
		Type("wait 1");
		// The armchair (250) and the first tech item together take creativity to 8 and open the
		// jedi group. Money goes 1000 → 750 → 350, so that tech item costs 400.
		Shop(("Category_furniture", 1), ("Category_tech", 0));
		Assert.Equal(8, Scene.PlayerStatsSystem.OverallCreativity);
		Assert.True(Scene.MiniaturesSystem.IsGroupOpened(EMiniatureType.jedi));
		Assert.Contains("NewGroupBadge: \"New!\"", Type("show"));

		string groups = Type("click MiniaturesButton", "wait 1", "show");
		Assert.DoesNotContain("NewGroupBadge", groups);
		// Carriage returns are stripped so the trailing newline check works on any line-ending
		// style. An enabled button prints no "(off)" suffix.
		Assert.Contains("Group_jedi: \"Space Knights\", button\n", groups.Replace("\r", ""));
		Assert.Contains("Group_pudge: \"Fantasy\", button (off)", groups);
		Assert.Contains("Creativity: \"8/18\"", groups);

		// MiniRight moves from the first miniature of the group to the second, "2/4".
		Type("click Group_jedi", "wait 2", "click MiniRight", "wait 1");
		Assert.Equal("Space Knights 2/4", Label("GroupName"));
		Assert.Equal("Space Knight II", Label("MiniatureName"));
		Assert.Equal("250$", Label("Price"));
		string unboxed = Type("click MiniBuyButton", "wait 2", "show");
		// The 250$ miniature leaves 350 − 250 = 100.
		Assert.Equal(100, Scene.MoneyService.CurrentMoney);
		Assert.True(Scene.MiniaturesSystem.IsMiniatureOpended(EMiniatureModelType.jedi_SpaceKnights2));
		Assert.Contains("MiniPaintThis: \"Paint this\", button", unboxed);

		string chosen = Type("click MiniPaintThis", "wait 0.5", "show");
		Assert.Equal(EMiniatureModelType.jedi_SpaceKnights2, Scene.MiniaturesSystem.GetMiniatureToPaint().miniatureModelType);
		Assert.Contains("SelectedToPaint: image selected_to_paint", chosen);
	}

	[Fact]
	public void InfoWindowShowsStatsAndStatistics()
	{
		string stats = Type("wait 1", "key H", "click InfoButton", "wait 1", "show");
		// The freshness percent divides by MaxFreshOverLimit − 1 and floors the result, so the
		// label is an integer and can be compared as a string.
		int fresh = Mathf.FloorToInt(Scene.FreshSystem.FreshValue / (Scene.ActionFreshConfig.MaxFreshOverLimit - 1) * 100);
		Assert.Equal(fresh.ToString(), Label("FreshPercent"));
		Assert.Contains($"FreshBar: fill {fresh / 100f:0.###}", stats);
		Assert.Equal("1", Label("CreativityPercent"));
		Assert.StartsWith("08:0", Label("Time"));
		Assert.DoesNotContain("days_value", stats);

		// The statistics tab swaps its content with the stats tab, so freshness labels disappear
		// and the statistics values appear. opened_packs starts at 1 of 25.
		string statistics = Type("click StatisticsTab", "wait 1", "show");
		Assert.Equal("1", Label("days_value"));
		Assert.Equal("0/24", Label("bought_items_value"));
		Assert.Equal("0", Label("painted_miniatures_value"));
		Assert.Equal("0/12", Label("saved_miniatures_value"));
		Assert.Equal("1/25", Label("opened_packs_value"));
		Assert.DoesNotContain("FreshPercent", statistics);

		Assert.Contains("FreshPercent", Type("click StatsTab", "wait 1", "show"));
	}

	[Fact]
	public void SoundSettingsReachTheBusesAndAreKept()
	{
		Type("click SettingsButton", "wait 0.5", "click SoundTab", "wait 0.5");
		Assert.Equal("Lo-fi", Label("PlaylistName"));
		// Slider values are percentages. The playlist arrow moves from Lo-fi to Soft rock and sets
		// the Genre parameter, which shows in the log.
		string heard = Logged("set MusicSlider 40", "set SfxSlider 25", "set InterfaceSlider 70", "click PlaylistRight");
		Assert.Equal("40%", Label("MusicPercent"));
		Assert.Equal(0.4f, Volume("bus:/Music"), 3);
		Assert.Equal(0.25f, Volume("bus:/SFX/An"), 3);
		Assert.Equal(0.7f, Volume("bus:/SFX/UI"), 3);
		Assert.Contains("Genre = softrock", heard);
		Assert.Equal("Soft rock", Label("PlaylistName"));
		// PlayerPrefs are written as JSON with type-prefixed values: "f:" for floats and "i:" for
		// ints.
		string prefs = File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json"));
		Assert.Contains("\"MusicVolume\":\"f:40\"", prefs);
		Assert.Contains("\"CurrentPlaylistIndex\":\"i:1\"", prefs);

		// The restart reads the saved prefs back, so bus volumes and the genre must come back
		// without reopening the settings.
		Start();
		Assert.Equal(0.4f, Volume("bus:/Music"), 3);
		Assert.Equal(0.25f, Volume("bus:/SFX/An"), 3);
		Assert.Equal(0.7f, Volume("bus:/SFX/UI"), 3);
		Assert.Equal("softrock", Scene.SoundManager.GenreIdString);
		Type("click SettingsButton", "wait 0.5", "click SoundTab", "wait 0.5");
		Assert.Equal("70%", Label("InterfacePercent"));
		Assert.Equal(70f, Get<UnityEngine.UI.Slider>("InterfaceSlider").value);
		// The on-top toggle lives on another settings tab, so it cannot be clicked from the sound
		// tab.
		Assert.Contains("no active object named OnTopToggle", Type("click OnTopToggle"));
	}

	static float Volume(string bus)
	{
		// Reads the live FMOD bus volume through its out parameter, a 0–1 value, so 40% on a
		// slider should read back as 0.4.
		FMODUnity.RuntimeManager.GetBus(bus).getVolume(out float volume);
		return volume;
	}

	[Fact]
	public void LanguageSwitcherChangesTextsAndFontsAndIsKeptForTheNextStart()
	{
		Type("click SettingsButton", "wait 0.5");
		Assert.Equal("English", Label("LanguageName"));
		Assert.Equal("Market", Label("MarketButton"));

		// One step right from English switches every label to a Chinese font.
		Type("click LanguageRight", "wait 0.1");
		Assert.Equal("NotoSansSC", Get<TextMeshProUGUI>("MarketButton").font.name);
		Type("click LanguageRight", "wait 0.1");
		Assert.Equal("Русский", Label("LanguageName"));
		Assert.Equal("Магазин", Label("MarketButton"));
		Assert.Equal("Roboto", Get<TextMeshProUGUI>("LanguageName").font.name);

		// Three steps left from Russian land on Thai and three steps right come back to Russian,
		// so the language list wraps around at both ends.
		Type("click LanguageLeft", "click LanguageLeft", "click LanguageLeft", "wait 0.1");
		Assert.Equal("Thai", Label("LanguageName"));
		Assert.Equal("NotoSansThai", Get<TextMeshProUGUI>("MarketButton").font.name);
		Type("click LanguageRight", "click LanguageRight", "click LanguageRight", "wait 0.1");
		Assert.Equal("Русский", Label("LanguageName"));

		// After a restart the stored language and its Roboto font are applied at startup, before
		// the settings window is opened.
		Start();
		Type("wait 0.5");
		Assert.Equal("Магазин", Label("MarketButton"));
		Assert.Equal("Roboto", Get<TextMeshProUGUI>("MarketButton").font.name);
		Type("click SettingsButton", "wait 0.5");
		Assert.Equal("Русский", Label("LanguageName"));
	}
}

/// <summary>The rules the shop and settings rest on: item formulas, float comparison, freshness bounds and burnout, buying without money.</summary>
public class ShopAndSettingsRuleTests : GameTest
{
	[Theory]
	[InlineData(EHomeItem.Bed, 0, 300, 0, 1f)]
	[InlineData(EHomeItem.Bed, 1, 600, 5, 1.3f)]
	[InlineData(EHomeItem.Armchair, 1, 500, 6, 1.56f)]
	[InlineData(EHomeItem.Walls, 0, 0, 0, 1f)]
	public void ItemPriceCreativityAndRest(EHomeItem item, int level, int price, int creativity, float rest)
	{
		// Each row gives a price, creativity and rest multiplier for one item level. Walls at
		// level 0 cost nothing and add nothing.
		Assert.Equal(price, Scene.GameItemsDatabase.GetHomeItemPrice(item, level));
		Assert.Equal(creativity, Scene.GameItemsDatabase.GetCreativity(item, level));
		Assert.Equal(rest, Scene.GameItemsDatabase.GetRest(item, level), 3);
	}

	[Theory]
	[InlineData("<", 1f, 1.005f, false)]
	[InlineData("<", 1f, 1.02f, true)]
	[InlineData(">", 1.005f, 1f, false)]
	[InlineData(">", 1.02f, 1f, true)]
	[InlineData("<=", 1.005f, 1f, true)]
	[InlineData("<=", 1.02f, 1f, false)]
	[InlineData(">=", 0.995f, 1f, true)]
	[InlineData(">=", 0.98f, 1f, false)]
	[InlineData("==", 1f, 1.005f, true)]
	[InlineData("==", 1f, 1.02f, false)]
	public void FloatComparerWithinATolerance(string op, float a, float b, bool expected)
	{
		// The tolerance is 0.01: 1 and 1.005 count as equal, so neither is strictly less or
		// greater, while 1 and 1.02 differ.
		bool result = op switch
		{
			"<" => a.IsLessThan(b, 0.01f),
			">" => a.IsGreaterThan(b, 0.01f),
			"<=" => a.IsLessThanOrEqual(b, 0.01f),
			">=" => a.IsGreaterThanOrEqual(b, 0.01f),
			_ => a.IsApproximatelyEquals(b, 0.01f),
		};
		Assert.Equal(expected, result);
	}

	[Theory]
	[InlineData(0f, 50f, 0f)]
	[InlineData(10f, 100f, -0.653f)]
	[InlineData(10f, 2f, -70.267f)]
	public void WorkTiresFasterFromALowerStart(float time, float startFresh, float expected)
	{
		// Ten seconds of work from freshness 100 cost about 0.653, but from freshness 2 they cost
		// about 70.267, so a low start tires far faster. Zero time costs nothing.
		Assert.Equal(expected, Scene.FreshSystem.CalculateWorkFreshDecrease(time, startFresh), 2);
	}

	[Fact]
	public void FreshnessStaysInBoundsAndABurnoutFoundAtWakeUpRunsFromWork()
	{
		// Twenty-five presses of H exceed the ceiling, and the value is clamped to
		// MaxFreshOverLimit.
		Type(Keys("H", 25));
		Assert.Equal(Scene.ActionFreshConfig.MaxFreshOverLimit, Scene.FreshSystem.FreshValue);

		// Twenty-five presses of J leave freshness just above zero, between 0.0001 and 1, without
		// starting a burnout.
		Type(Keys("J", 25).Append("wait 0.1").ToArray());
		Assert.False(Scene.FreshSystem.IsBurnOut);
		Assert.InRange(Scene.FreshSystem.FreshValue, 0.0001f, 1f);

		// Alpha0 starts the day's routine, and the loop below waits for the sleep phase to return
		// to idle, which is the wake-up.
		Type("key Alpha0");
		Assert.True(DayTests.Until(() => Scene.SleepActionSystem.SleepPhase == SleepPhases.idle, 45f));
		// Freshness held at zero on every frame through the wake-up.
		for (int frame = 0; frame < 1500 && !Scene.FreshSystem.IsBurnOut; frame++)
			Type("key J");
		Assert.True(Scene.FreshSystem.IsBurnOut);
		Assert.Equal(EPlayerAction.work, DayTests.Current.actionType);
		Assert.True(DayTests.Until(() => Scene.ActionSequenceController.IsPaused, 30f));
		// While burnt out, H presses do not lift freshness off zero.
		Type(Keys("H", 3).Append("wait 2").ToArray());
		Assert.Equal(0f, Scene.FreshSystem.FreshValue);
	}

	[Fact]
	public void BuyingWithoutEnoughMoneyIsRefused()
	{
		Type("wait 1", "click MarketButton", "wait 0.5", "click Category_special", "wait 2");
		Assert.Equal("3000$", ShopAndSettingsTests.Label("Price"));
		// At 3000$ against 1000 the Buy button shows as disabled, and clicking it changes neither
		// money nor furniture.
		Assert.Contains("BuyButton: \"Buy\", button (off)", Type("show"));
		Type("click BuyButton", "wait 0.5");
		Assert.Equal(1000, Scene.MoneyService.CurrentMoney);
		Assert.False(Scene.FurnitureManager.HasItem(EHomeItem.Suitcase));

		// Buying above the balance throws and leaves the balance untouched. Buying exactly the
		// balance is allowed and leaves 0.
		Assert.Throws<Exception>(() => Scene.MoneyService.Buy(1001));
		Assert.Equal(1000, Scene.MoneyService.CurrentMoney);
		Scene.MoneyService.Buy(1000);
		Assert.Equal(0, Scene.MoneyService.CurrentMoney);
	}
}
