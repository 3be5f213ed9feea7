/*
 * Drives the game through scripted commands (waits, clicks, hovers, keys, show) passed to Type,
 * then checks scene systems, save files and the text that show returns. The static helpers parse
 * that text: Line picks a "name:" line, Digits joins a counter's digit sprites and Playing takes
 * the state after "playing". Until advances time step by step until a condition holds, and
 * DayRuleTests reuses it and Current. DayRuleTests copies save files between the data and
 * persistent folders and calls Start again to see which copy a new start restores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The day: start, schedule, work, forced work, finished miniature, TV, free time, sleep and save.</summary>
public class DayTests : GameTest
{
	/// <summary>Runs game time in steps of 0.1 s of the loop (one game second at 10x) until the condition holds.</summary>
	internal static bool Until(Func<bool> condition, float seconds)
	{
		// The condition is checked before every wait, so one that already holds costs no time; a
		// budget of 20 allows about 200 waits.
		for (float t = 0f; t < seconds && !condition(); t += 0.1f)
			Type("wait 0.1");
		// Evaluated once more after the loop, so a condition that turns true on the last wait
		// still passes, and any side effects in the lambda (sampling, show commands) run one extra
		// time.
		return condition();
	}

	/// <summary>
	/// Matches "name:" as a prefix of a trimmed line, so "Sell" would not match "SellTimer:"; a
	/// missing line gives "" rather than null, which callers compare against.
	/// </summary>
	internal static string Line(string show, string name) =>
		show.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + ":")) ?? "";

	/// <summary>
	/// Joins digits in the order they appear in the text, e.g. MoneyCounter_0 to _3 showing 1, 0,
	/// 0, 0 give "1000"; only a single-digit index after the underscore matches.
	/// </summary>
	internal static string Digits(string show, string counter) =>
		string.Concat(Regex.Matches(show, counter + @"_\d: sprite digit_(\d)").Select(m => m.Groups[1].Value));

	/// <summary>
	/// Gives the first token after "playing", or "" when the line is missing or has no such word.
	/// </summary>
	internal static string Playing(string show, string name) => Regex.Match(Line(show, name), @"playing (\S+)").Groups[1].Value;

	internal static ActionSequence Current => Scene.ActionSequenceController.CurrentActionSequence;

	/// <summary>
	/// A missing file reads as "", so a Contains check fails with a message instead of throwing.
	/// </summary>
	protected string Achievements => File.Exists(Path.Combine(Data, "persistent", "achievements.txt"))
		? File.ReadAllText(Path.Combine(Data, "persistent", "achievements.txt")) : "";

	/// <summary>Fresh enough to work long (cheat key H), the table clicked, the game at 10x.</summary>
	internal static void ForceWorkFresh()
	{
		Type(Keys("H", 20));
		Type("wait 1", "click Table", "key Alpha0");
	}

	[Fact]
	public void StartShowsMoneyClockAndDayOfNewGame()
	{
		Type("wait 1");
		// The sleep timer counts down from 400, and after the one second waited it must have lost
		// between 0.5 and 2.
		Assert.Equal(400f, Scene.SleepActionSystem.TimeToNextSleep);
		Assert.InRange(Scene.SleepActionSystem.Timer, 398f, 399.5f);
		string info = Type("click InfoButton", "wait 1", "show");
		Assert.Equal("1000", Digits(info, "MoneyCounter"));
		Assert.Equal("1", Digits(info, "CreativityCounter"));
		Assert.Matches(@"Time: ""08:0\d""", Line(info, "Time"));
		Assert.Equal("days_value: \"1\"", Line(Type("click StatisticsTab", "wait 1", "show"), "days_value"));
		// A new game writes no save before its first sleep.
		Assert.Empty(Directory.GetFiles(Data, "miniSave*", SearchOption.AllDirectories));
	}

	[Fact]
	public void DayRunsItsSequencesInOrderEachExecuted()
	{
		ActionSystem[] systems = { Scene.SleepActionSystem, Scene.WorkActionSystem, Scene.WatchTVActionSystem, Scene.AnyActionSystem };
		List<(EPlayerAction action, float time, float at, EPlayerAction executed)> log = new List<(EPlayerAction, float, float, EPlayerAction)>();
		// Single throws unless exactly one of the four systems is running when a sequence starts,
		// so each entry also proves only one activity is active.
		Scene.ActionSequenceController.OnStartSequence += action => log.Add((action, Current.time, Time.time,
			systems.Single(s => !s.IsInterrupted).PlayerActionType));
		Type("key Alpha0");
		Assert.True(Until(() => log.Count == 7, 120f));
		// Day 1 has no work: TV, free time, sleep; day 2 adds work before TV.
		Assert.Equal(new[] { EPlayerAction.watchTv, EPlayerAction.any, EPlayerAction.sleep, EPlayerAction.work, EPlayerAction.watchTv, EPlayerAction.any, EPlayerAction.sleep },
			log.Select(entry => entry.action));
		Assert.All(log, entry => Assert.Equal(entry.action, entry.executed));
		// Current.time is the length given to the sequence: TV and free time take 200 each on day
		// 1, so sleep starts near 400.
		Assert.Equal(200f, log[0].time, 1f);
		Assert.Equal(200f, log[1].time, 1f);
		Assert.InRange(log[2].at, 400f, 403f);
		Assert.InRange(log[3].time, 30f, 60f);
		// Work and TV share 200 between them, e.g. 45 of work leaves 155 of TV.
		Assert.Equal(200f, log[3].time + log[4].time, 1f);
		// Measured from the wake into work, so the length of the sleep itself is not counted in
		// the 400.
		Assert.InRange(log[6].at - log[3].at, 400f, 403f);
	}

	[Fact]
	public void WorkGoesBoxWindowTablePhotoPaintingAndTiring()
	{
		WorkActionSystem work = Scene.WorkActionSystem;
		List<string> stages = new List<string>();
		List<float> percents = new List<float>();
		work.OnStartWorkAtBox += () => stages.Add("box");
		work.OnStartWorkAtWindow += () => stages.Add("window");
		work.OnStartWorkAtTable += () => stages.Add("table");
		work.OnPhotoTakePhoto += () => stages.Add("photo");
		ForceWorkFresh();
		float fresh = Scene.FreshSystem.FreshValue;
		string painting = "";
		Assert.True(Until(() =>
		{
			// Sampled on every step, so the later ordering check sees the ready percent over the
			// whole painting.
			if (Scene.MiniaturePaintSystem.CurrentMiniatureAtWork != null)
				percents.Add(Scene.MiniaturePaintSystem.CurrentMiniatureAtWork.ReadyPercent);
			// Captures the screen once, on the first step after the table stage starts.
			if (stages.LastOrDefault() == "table" && painting == "")
				painting = Type("show");
			return stages.Contains("photo");
		}, 20f));
		Assert.Equal(new[] { "box", "window", "table", "photo" }, stages);
		Assert.Contains("UnfinishedMini: sprite mini_knight_1_grey", painting);
		// OrderBy keeps equal values, so this holds only if the percent never went down between
		// samples.
		Assert.Equal(percents.OrderBy(p => p), percents);
		Assert.True(percents.Last() >= 99f);
		Assert.Equal(1, Scene.MiniaturePaintSystem.PaintedMiniaturesCounter);
		Assert.True(Scene.FreshSystem.FreshValue < fresh - 5f);

		// The table's idle clip repeats up to its limit, then another one plays.
		string[] idles = Enumerable.Range(0, 4).Select(_ =>
		{
			AnimationMixer.Instance.PlayIdleAnimation();
			return Playing(Type("show"), "Character");
		}).ToArray();
		Assert.True(idles.Distinct().Count() > 1, string.Join(" ", idles));
	}

	[Fact]
	public void TableClickForcesWorkFromTvAndFromSleepAfterTheTutorialBlink()
	{
		Type(Keys("H", 20));
		Type("wait 1", "hover Table", "hover MarketButton", "wait 0.3");
		Transform outline = Commands.Find("TableOutline", TextWriter.Null)?.transform;
		Assert.NotNull(outline);
		// Hovering away leaves the outline present and scaled just above 1, the blink that belongs
		// to the tutorial.
		Assert.InRange(outline.localScale.x, 1.001f, 1.05f);
		float tvLeft = Current.time;
		Type("click Table");
		Assert.True(Scene.Tutorial.IsFinished);
		Assert.True(Until(() => Current.actionType == EPlayerAction.work, 5f));
		Assert.True(Current.isForcedWork);
		// Forced work from TV gets 90% of the TV time left, e.g. 150 left gives 135 of work.
		Assert.Equal(tvLeft * 0.9f, Current.time, 1f);
		Type("wait 1", "hover MarketButton", "wait 1");
		Assert.Null(Commands.Find("TableOutline", TextWriter.Null));

		Type("key Alpha0");
		Assert.True(Until(() => Scene.SleepActionSystem.SleepPhase == SleepPhases.idle, 45f));
		Type("wait 2");
		float sleepLeft = Current.time;
		Type("click Table");
		Assert.True(Until(() => Current.actionType == EPlayerAction.work, 5f));
		Assert.True(Current.isForcedWork);
		// From sleep, forced work gets only 30% of the sleep time left, e.g. 100 left gives 30.
		Assert.Equal(sleepLeft * 0.3f, Current.time, 2f);
		Assert.Equal(1.1f, Scene.ActionSequenceController.TimeWithoutSleepWhileWorkModifier, 3);
		Assert.NotEqual(SleepPhases.idle, Scene.SleepActionSystem.SleepPhase);
	}

	[Theory]
	[InlineData("SellButton", "1050", "1", 0)]
	[InlineData("KeepButton", "1000", "2", 1)]
	[InlineData(null, "1050", "1", 0)]
	public void FinishedMiniatureIsSoldKeptOrAutoSold(string button, string money, string creativity, int kept)
	{
		ForceWorkFresh();
		Assert.True(Until(() => Scene.MiniaturePaintSystem.CurrentReadyMiniature != null && Line(Type("show"), "SellTimer") != "", 20f));
		// The sell timer shows between 20 and 39 seconds when the ready miniature appears.
		Assert.Matches(@"SellTimer: ""00:[23]\d""", Line(Type("show"), "SellTimer"));
		Assert.Equal("1000", Digits(Type("show"), "MoneyCounter"));
		if (button != null)
			Type($"click {button}", "wait 0.5");
		else
		{
			// At the 10x speed set by ForceWorkFresh, the first wait brings the timer below 20 and
			// the second runs it out, so the auto-sale matches the Sell case.
			Type("wait 2");
			Assert.Matches(@"SellTimer: ""00:(0\d|1\d)""", Line(Type("show"), "SellTimer"));
			Type("wait 2");
		}
		string shown = Type("show");
		Assert.Null(Scene.MiniaturePaintSystem.CurrentReadyMiniature);
		Assert.Equal(money, Digits(shown, "MoneyCounter"));
		Assert.Equal(creativity, Digits(shown, "CreativityCounter"));
		Assert.Equal(kept, Regex.Matches(shown, @"Shelf_\d+: sprite mini_knight_1_color").Count);
		// A kept miniature is both drawn on a shelf and counted as saved; sold ones leave neither.
		Assert.Equal(kept, Scene.MiniatureSaveSystem.GetSavedMiniaturesCount());
		Assert.Null(Commands.Find("SellPanel", TextWriter.Null));
	}

	[Fact]
	public void TvSitsPlaysFilmsChangesChannelsStandsUpAndGivesItsAchievement()
	{
		// Lowers the TV-addict threshold so the achievement is reached within a single watch.
		Scene.Set(Scene.WatchTVActionSystem, "_tvAddictTime", 60f);
		HashSet<string> films = new HashSet<string>();
		HashSet<string> character = new HashSet<string>();
		bool bought = false;
		Type("key Alpha0");
		Assert.True(Until(() =>
		{
			string show = Type("show");
			films.Add(Playing(show, "TV_0"));
			character.Add(Playing(show, "Character"));
			// An armchair bought while he sits on the floor waits for the next watch.
			if (!bought && character.Contains("Player_tv_watch_idle_floor"))
			{
				ShopAndSettingsTests.Shop(("Category_furniture", 1));
				bought = true;
			}
			// Stops at the start of free time, which follows TV on day 1.
			return Current.actionType == EPlayerAction.any;
		}, 25f));
		Type("wait 0.5");
		string after = Type("show");
		Assert.True(films.Count(state => state.StartsWith("Film_")) >= 3);
		Assert.Contains("Player_tv_watch_idle_floor", character);
		Assert.Contains("Player_tv_end_floor", character);
		// No state ending in chair_blue appeared, so the purchase did not change the pose during
		// the watch already running.
		Assert.DoesNotContain(character, state => state.EndsWith("chair_blue"));
		Assert.Equal("Off", Playing(after, "TV_0"));
		Assert.Contains("tv_addict", Achievements);
	}

	[Fact]
	public void FreeTimeDoesAnActivityThenThinksAndSmokingClicksBreakTheHabit()
	{
		Scene.Set(Scene.AchievementManager, "_badHabbitCounter", 1);
		AnyActionSystem any = Scene.AnyActionSystem;
		List<string> seen = new List<string>();
		any.OnStartThink += () => seen.Add("think");
		any.OnChipsStart += () => seen.Add("chips");
		any.OnPushupsStart += () => seen.Add("pushups");
		any.OnReadStart += () => seen.Add("read");
		any.OnSmokeStart += () => seen.Add("smoke");
		any.OnWarmupIdle += () => seen.Add("warmup");
		Type("key Alpha0");
		Assert.True(Until(() => Current.actionType == EPlayerAction.sleep, 45f));
		// Day 1's free time holds exactly one activity start followed by thinking before sleep.
		Assert.Equal(2, seen.Count);
		Assert.Equal("think", seen[1]);
		// The budget spans several days, since smoking need not come up on the first one.
		Assert.True(Until(() => any.IsSmoking && any.IsInProgress, 600f));
		// A table click during smoking ends it and forces work, and that click yields bad_habit.
		Type("click Table", "wait 2");
		Assert.Contains("bad_habit", Achievements);
		Assert.Equal(EPlayerAction.work, Current.actionType);
		Assert.False(any.IsSmoking);
	}

	[Fact]
	public void SleepWakesUpSavesFourFilesAndASecondStartRestores()
	{
		Type("wait 1");
		ShopAndSettingsTests.Shop(("Category_furniture", 1));
		Type("key Alpha0");
		Assert.True(Until(() => Scene.SleepActionSystem.SleepPhase == SleepPhases.idle, 45f));
		// The sleep animation follows the furniture bought before sleeping.
		Assert.StartsWith("Sleep_sofa", Playing(Type("show"), "Character"));
		// Nothing is saved while asleep; the four files appear only at the wake into work.
		Assert.Empty(Directory.GetFiles(Data, "miniSave*", SearchOption.AllDirectories));
		Assert.True(Until(() => Current.actionType == EPlayerAction.work, 25f));
		string[] saves = { "data/miniSave.json", "data/miniSave_v2.json", "persistent/miniSave.json", "persistent/miniSave_v2.json" };
		Assert.All(saves, save => Assert.True(File.Exists(Path.Combine(Data, save))));
		Assert.Equal("Saving: \"Saving...\"", Line(Type("wait 0.04", "show"), "Saving"));
		float fresh = SaveSystem.Data.fresh;
		Assert.True(fresh > 10f);

		// A second start must load the save just written rather than begin a new game.
		Start();
		Type("wait 0.1");
		Assert.Equal(EPlayerAction.work, Current.actionType);
		Assert.Equal(fresh, Scene.FreshSystem.FreshValue, 0.5f);
		string info = Type("click InfoButton", "click StatisticsTab", "wait 1", "show");
		Assert.Equal("days_value: \"2\"", Line(info, "days_value"));
		// 1000 at the start less what the purchase took leaves 750.
		Assert.Equal("750", Digits(info, "MoneyCounter"));
	}
}

/// <summary>The rules the day rests on: which save copy loads, and the day's split when freshness is low.</summary>
public class DayRuleTests : GameTest
{
	/// <summary>
	/// Index 0 is miniSave.json and index 1 is miniSave_v2.json; later code relies on that order.
	/// </summary>
	string[] Saves(string folder) => new[] { "miniSave.json", "miniSave_v2.json" }.Select(name => Path.Combine(Data, folder, name)).ToArray();

	/// <summary>Plays on until the wake-up of that day has saved, and keeps a copy of that save.</summary>
	string SavedDay(int day)
	{
		// The null-conditional keeps this false until a first save exists.
		Assert.True(DayTests.Until(() => SaveSystem.Data?.currentDay == day, 130f));
		string copy = Path.Combine(Data, $"day{day}");
		Directory.CreateDirectory(copy);
		foreach (string save in Saves("data"))
			File.Copy(save, Path.Combine(copy, Path.GetFileName(save)));
		return copy;
	}

	[Fact]
	public void LoadTakesTheLaterDayOfLocalAndCloudCopiesAndSkipsCorruptOnes()
	{
		Type("key Alpha0");
		Dictionary<string, string> days = new Dictionary<string, string> { ["2"] = SavedDay(2), ["3"] = SavedDay(3) };
		// Each case is (local copy, cloud copy, expected day): the later day wins from either
		// side, an unreadable copy is skipped for the other, and two unreadable ones give a new
		// game on day 1.
		foreach ((string local, string cloud, int day) in new[] { ("3", "2", 3), ("2", "3", 3), ("bad", "2", 2), ("2", "bad", 2), ("bad", "bad", 1) })
		{
			foreach ((string folder, string from) in new[] { ("data", local), ("persistent", cloud) })
				foreach (string save in Saves(folder))
					if (from == "bad")
						File.WriteAllText(save, "not a save");
					else
						File.Copy(Path.Combine(days[from], Path.GetFileName(save)), save, true);
			Start();
			Type("wait 0.1");
			Assert.Equal(day, Scene.GameTimeSystem.GetCurrentDay);
			// Day 1 starts with TV, a restored later day with work.
			Assert.Equal(day == 1 ? EPlayerAction.watchTv : EPlayerAction.work, DayTests.Current.actionType);
		}

		// Good v2 copies beside unreadable v1 copies: nothing to restore, a new game.
		foreach (string folder in new[] { "data", "persistent" })
			File.Copy(Path.Combine(days["3"], "miniSave_v2.json"), Saves(folder)[1], true);
		Start();
		Type("wait 0.1");
		Assert.Equal(1, Scene.GameTimeSystem.GetCurrentDay);
		Assert.Equal(EPlayerAction.watchTv, DayTests.Current.actionType);
	}

	[Fact]
	public void ACopyThatCannotBeWrittenLeavesTheOtherCopiesSaved()
	{
		// A directory at the v1 file's path makes writing that copy fail.
		Directory.CreateDirectory(Saves("data")[0]);
		Type("key Alpha0");
		// Waiting for the persistent v2 copy shows the writes after the failed one still ran.
		Assert.True(DayTests.Until(() => File.Exists(Saves("persistent")[1]), 130f));
		Assert.True(File.Exists(Saves("persistent")[0]));
		Start();
		Type("wait 0.1");
		// The start still restores day 2 from the copies that were written.
		Assert.Equal(2, Scene.GameTimeSystem.GetCurrentDay);
	}

	/// <summary>Below the limit by more than the 0.01 tolerance the day has no work and TV takes its place; within it, work by the formula.</summary>
	[Theory]
	[InlineData(9.98f, 0f, 200f)]
	[InlineData(9.995f, 19.946f, 180.054f)]
	public void LowFreshnessDropsWorkAndGivesTvItsTime(float fresh, float work, float tv)
	{
		// Lets the scene run briefly before its freshness values are overwritten.
		Type("wait 0.04");
		foreach (string property in new[] { nameof(FreshSystem.FreshValue), nameof(FreshSystem.StartDayFresh) })
			typeof(FreshSystem).GetProperty(property).SetValue(Scene.FreshSystem, fresh);
		Scene.ActionController.CalculateActionTimeForAllActivities();
		Assert.Equal(work, Scene.WorkActionSystem.Duration, 0.01f);
		// Work and TV always sum to 200: 0 + 200, or 19.946 + 180.054.
		Assert.Equal(tv, Scene.WatchTVActionSystem.Duration, 0.01f);
		Assert.Equal(200f, Scene.AnyActionSystem.Duration, 0.01f);
		// With no work the day starts with TV instead.
		Assert.Equal(work > 0f ? EPlayerAction.work : EPlayerAction.watchTv, Scene.ActionSequenceController.NextActionSequence.actionType);
	}
}
