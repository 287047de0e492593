/*
 * Plays the example game's HUD, pause screen, level-clear tally and editor scene through the base
 * class's Play, Run and Until, and checks the results in labels, PlayerPrefs, GameManager state
 * and the Printed log of sounds, scenes, urls and posts. The small static helpers each resolve a
 * path with Engine.FindPath and read one thing from it: a label's text, a sprite's current
 * animation, or whether it is active. UntilTallied waits on the level-clear screen until its clock
 * has run up, and the level-clear tests call it before clicking that screen's buttons.
 * Example.NewRun is used to check what PlayerPrefs keeps for the next run, and the editor test
 * points Application.dataPath at a temporary folder and restores it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using FrozenFramework.Patterns;
using UnityEngine;
using Xunit;

// The HUD while playing, the level-clear tally and the level editor button, played through the
// example's scenes on the shipped level files.
public class HudTests : GameTest
{
	/// <summary>
	/// Hud already carries the "click " prefix, so it goes straight into Run; Pause and Clear are
	/// bare paths, so they also work with Text and Shown.
	/// </summary>
	const string Hud = "click MenusCamera/HUD/";
	const string Pause = "MenusCamera/Pause/";
	const string Clear = "MenusCamera/LevelClear/";

	static int Quantity(ItemType item)
	{
		return GameManager.ItemsManager[item].Quantity;
	}

	static string Text(string path)
	{
		return Engine.FindPath(path).GetComponent<SpriteText>().Text;
	}

	/// <summary>
	/// Null when nothing is playing, so a frame with no trophy animation adds null to the tally's
	/// list.
	/// </summary>
	static string Anim(string path)
	{
		var anim = Engine.FindPath(path).GetComponent<PackedSprite>().GetCurAnim();
		return anim == null ? null : anim.name;
	}

	/// <summary>
	/// activeInHierarchy, so an object under an inactive parent counts as hidden.
	/// </summary>
	static bool Shown(string path)
	{
		return Engine.FindPath(path).activeInHierarchy;
	}

	// Plays on until the tally has run up to the level's time.
	static void UntilTallied()
	{
		// The clock is formatted as the label shows it: 83450 ms gives "01:23.45", and the wait
		// ends only when the running-up label reaches that exact string.
		Until(() => Shown(Clear + "Script"));
		var clock = TimeSpan.FromMilliseconds(GameManager.Score.CurrentClock).ToString(@"mm\:ss\.ff");
		Until(() => Text(Clear + "RightPanel/ClockLabel") == clock);
		// A few more frames let the tally finish what it does after the clock stops.
		Engine.Frames(5);
	}

	/// <summary>
	/// Counts exact matches, for checks where a repeat must be ruled out, such as a post made once
	/// or one failure sound per button.
	/// </summary>
	int Count(string line)
	{
		return Printed.Count(p => p == line);
	}

	[Fact]
	public void PauseStopsTimeMutesAndShowsTheLevelResumeUndoesItAndTheSoundChoiceIsKept()
	{
		Play(1, 1);
		Run("frames 60", Hud + "PauseButton");
		var at = Player.transform.position;
		Assert.True(GameManager.IsPaused);
		Assert.Equal(new[] { 0f, 0f }, new[] { Time.timeScale, AudioListener.volume });
		Assert.Equal("World 1 1", Text(Pause + "MainPanel/LevelLabel"));
		Assert.Equal("0", Text(Pause + "LeftPanel/SkipButton/SkipLabel"));
		Assert.False(Shown("MenusCamera/HUD/PauseButton"));
		// The player's position does not change over these 30 frames, which shows that the pause
		// froze play and not only the HUD.
		Run("frames 30");
		Assert.Equal(at, Player.transform.position);

		// The sound button mutes, so after the resume the time scale is back to 1 but the listener
		// volume stays at 0, and IsMute is saved as 1.
		Run("click " + Pause + "LeftPanel/SoundButton", "click " + Pause + "MainPanel/ResumeButton", "frames 5");
		Assert.Equal(1, PlayerPrefs.GetInt("IsMute"));
		Assert.Equal(new[] { 1f, 0f }, new[] { Time.timeScale, AudioListener.volume }); // sound stays off
		Assert.False(Shown(Pause + "MainPanel") || GameManager.IsPaused);
		Assert.True(Shown("MenusCamera/HUD/PauseButton"));
		Assert.True(Player.transform.position.x > at.x);

		// Escape pauses, and a moment later resumes; the sound button shows the kept choice
		Run("key Escape");
		Assert.True(GameManager.IsPaused);
		Assert.Equal("off", Engine.FindPath(Pause + "LeftPanel/SoundButton").GetComponent<UIStateToggleBtn>().StateName);
		// An Escape right after the pause does not resume; one sent 12 frames later does.
		Run("key Escape");
		Assert.True(GameManager.IsPaused);
		Run("frames 12", "key Escape");
		Assert.False(GameManager.IsPaused);
		Assert.Equal(1f, Time.timeScale);

		// the OS pausing the app; another level, with skips
		PlayerPrefs.SetInt("Item_Skip", 2);
		Example.NewRun();
		Play(3, 2);
		// Sends OnApplicationPause to the HUD as the OS would, and the pause screen opens as it
		// does for the button.
		Run("send HUD OnApplicationPause true");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("World 2 2", Text(Pause + "MainPanel/LevelLabel"));
		Assert.Equal("2", Text(Pause + "LeftPanel/SkipButton/SkipLabel"));
		// Toggling sound again unmutes, so after the resume both the time scale and the volume are
		// 1.
		Run("click " + Pause + "LeftPanel/SoundButton", "click " + Pause + "MainPanel/ResumeButton");
		Assert.Equal(0, PlayerPrefs.GetInt("IsMute"));
		Assert.Equal(new[] { 1f, 1f }, new[] { Time.timeScale, AudioListener.volume });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RestartReplaysSkipUsesASkipOrSellsSomeForNutsAndMenuGoesBackToTheMenu()
	{
		Play(1, 1);
		var start = Player.transform.position;
		// After 90 frames of running, the restart puts the player back at his start x with no time
		// spent.
		Run("frames 90", Hud + "RestartButton");
		Assert.Equal(start.x, Player.transform.position.x, 3);
		Assert.Equal(0f, GameManager.Score.TimeSpent);

		// no skips: 3 for 125 of the 500 nuts
		Run(Hud + "PauseButton", "click " + Pause + "LeftPanel/SkipButton", "frames 30");
		Assert.Equal("Buy 3 skips for 125 nuts? You have 500 nuts.", Text("Popup/ContentLabel"));
		Run("click Popup/RightButton", "frames 30");
		// 3 skips cost 125 of the 500 nuts, which leaves 375.
		Assert.Equal(new[] { 375, 3 }, new[] { Quantity(ItemType.Nut), Quantity(ItemType.Skip) });
		Assert.Equal("3", Text(Pause + "LeftPanel/SkipButton/SkipLabel"));
		// SelectedLevel counts from 0, so level 1 is 0 and the skip moves it to 1, while
		// LevelStatistics[1][1] marks world 1, level 1 as skipped.
		Assert.Equal(0, GameManager.LevelManager.SelectedLevel);
		Run("click " + Pause + "LeftPanel/SkipButton");
		Assert.Equal(1, GameManager.LevelManager.SelectedLevel);
		Assert.Equal(2, Quantity(ItemType.Skip));
		Assert.True(GameManager.LevelManager.LevelStatistics[1][1].Skipped);
		Assert.False(GameManager.IsPaused || Shown(Pause + "MainPanel"));
		Run("frames 60"); // past the level's start lock
		Assert.Equal(1f, Time.timeScale);

		Printed.Clear();
		Run(Hud + "PauseButton", "click " + Pause + "LeftPanel/MenuButton", "frames 3");
		// The menu is reached through the loading scene, in that order.
		Assert.Equal(new[] { "scene: loading", "scene: menu" }, Printed.Where(p => p.StartsWith("scene: ")));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);

		// a rush world has no restart
		Play(2, 1);
		Assert.False(Shown("MenusCamera/HUD/RestartButton"));
		// Run refuses an inactive button and prints an error instead of clicking it.
		Run(Hud + "RestartButton");
		Assert.True(Saw("error: MenusCamera/HUD/RestartButton is inactive"));
	}

	[Fact]
	public void NoSkipsAndTooFewNutsOffersNutsThatTheBillingNeverSells()
	{
		// 100 nuts is less than the 125 that 3 skips cost, so the popup offers nuts for money
		// instead.
		PlayerPrefs.SetInt("Item_Nut", 100);
		Play(1, 1);
		Run(Hud + "PauseButton", "click " + Pause + "LeftPanel/SkipButton", "frames 30");
		Assert.Equal("You don't have enough nuts. Buy 800 nuts for $4.99?", Text("Popup/ContentLabel"));
		Run("click Popup/RightButton", "frames 60");
		Assert.Equal("Purchase failed", Text("Popup/TitleLabel"));
		Run("click Popup/CenterButton", "frames 60");

		// billing that says it is supported: the purchase goes to it and comes back unpaid
		GameManager.CanDoIAP = true;
		IABAndroidManager.purchaseFailedEvent = GameManager.NutsPurchaseFailed;
		try
		{
			Run("click " + Pause + "LeftPanel/SkipButton", "frames 30", "click Popup/RightButton", "frames 60");
		}
		finally
		{
			GameManager.CanDoIAP = false;
			IABAndroidManager.purchaseFailedEvent = null;
		}
		Assert.Equal("Purchase failed", Text("Popup/TitleLabel"));
		// After the failed purchase, the nuts, skips and level are unchanged and the game is still
		// paused.
		Assert.Equal(new[] { 100, 0, 0 }, new[] { Quantity(ItemType.Nut), Quantity(ItemType.Skip), GameManager.LevelManager.SelectedLevel });
		Assert.True(GameManager.IsPaused);
		Run("click " + Pause + "MainPanel/ResumeButton");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ShieldAndCheckpointUseTheirItemsOrFailAndTapsOnHudButtonsDoNotReachThePlayer()
	{
		Play(1, 5);
		// He waits on a direction switch so that any tap reaching the player would reverse him,
		// which shows up in velocity.x.
		Until(() => Player.LastActivePlatform != null && Player.LastActivePlatform.name == "DirectionSwitchPlatform");
		Run(Hud + "ShieldButton");
		Assert.True(Input.GetMouseButtonDown(0)); // the finger was down, on the button
		Run(Hud + "CheckPointButton", "frames 2");
		Assert.True(GameManager.IsShieldOn && GameManager.CheckPoint.HaveCheckPoint);
		Assert.True(Saw("sound: FX_ShieldOn") && Saw("sound: FX_Checkpoint"));
		// Both drop to 0, so each began this run with exactly one.
		Assert.Equal(new[] { 0, 0 }, new[] { Quantity(ItemType.Shield), Quantity(ItemType.Checkpoint) });
		Assert.Equal("0", Text("MenusCamera/HUD/ShieldButton/ShieldLabel"));
		Assert.Equal("0", Text("MenusCamera/HUD/CheckPointButton/CheckpointLabel"));
		// the taps were on the buttons: the direction switch under the player was not used
		Assert.Equal(6f, Player.rigidbody.velocity.x, 2);

		// none left
		Run(Hud + "ShieldButton", Hud + "CheckPointButton");
		// Two failure sounds, one for each button.
		Assert.Equal(2, Count("sound: FX_PurchaseFail"));
		Assert.Equal(6f, Player.rigidbody.velocity.x, 2);
		Run("touch", "release");
		Assert.Equal(-6f, Player.rigidbody.velocity.x, 2); // a tap elsewhere is the player's

		// the banners on the pause screen open their ads' pages
		Run(Hud + "PauseButton", "frames 1", "click " + Pause + "LeftBanner/Button", "click " + Pause + "RightBanner/Button");
		// Sorted, so the check holds whichever banner's page was printed first.
		Assert.Equal(new[] { "url: " + Constants.SoccerUrl, "url: " + Constants.SwampUrl }, Printed.Where(p => p.StartsWith("url: ")).OrderBy(p => p));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TallyCountsUpTheTrophyRisesTheClockRunsUpAndNewRecordsAreKeptAndPostedOnce()
	{
		Play(1, 1);
		Until(() => Shown(Clear + "Script"));
		var trophies = new List<string>();
		var totals = new List<int>();
		var score = GameManager.Score;
		var clock = TimeSpan.FromMilliseconds(score.CurrentClock).ToString(@"mm\:ss\.ff");
		// Each frame while the clock runs up, the trophy animation and the running total are
		// sampled.
		Until(() =>
		{
			trophies.Add(Anim(Clear + "RightPanel/Trophy"));
			totals.Add(int.Parse(Text(Clear + "LeftPanel/TotalLabel")));
			return Text(Clear + "RightPanel/ClockLabel") == clock;
		});
		Engine.Frames(5);
		// Distinct keeps first-seen order, so the trophy must rise bronze, silver, gold, diamond
		// with nothing else in between.
		Assert.Equal(new[] { "bronze", "silver", "gold", "diamond" }, trophies.Distinct());
		// The running total never goes down.
		Assert.Equal(totals.OrderBy(t => t), totals);
		Assert.Equal(new[] { score.CurrentAgility, score.CurrentNuts, score.CurrentEfficiency, score.CurrentTotalscore },
			new[] { "TimeLabel", "NutsLabel", "PlatformsLabel", "TotalLabel" }.Select(l => int.Parse(Text(Clear + "LeftPanel/" + l))));
		Assert.Equal(score.CurrentTotalscore, totals.Last());
		Assert.Equal("(" + score.CurrentTotalscore + ")", Text(Clear + "LeftPanel/BestTotalLabel"));
		Assert.Equal(clock, Text(Clear + "RightPanel/BestClockLabel"));
		Assert.Equal("GoldenNutA on, GoldenNutB on, GoldenNutC on, Trophy diamond, ClockEffect effect", Screen(Clear + "RightPanel"));
		Assert.True(Saw("sound: FX_Record_Points") && Saw("sound: FX_Record_Time"));

		// Each button is clicked twice, yet the Count checks below expect each post only once.
		Run("click " + Clear + "TwitterButton", "click " + Clear + "TwitterButton", "click " + Clear + "FacebookButton", "click " + Clear + "FacebookButton");
		var time = TimeSpan.FromMilliseconds(score.CurrentClock);
		// Minutes and seconds come from the clock: 83450 ms gives "1'23''".
		var message = "I cleared level 1-1 with " + score.CurrentTotalscore + " points in " + time.Minutes + "'" + time.Seconds + "'' in " + Constants.DisplayName + "! " + Constants.Url;
		Assert.Equal(1, Count("twitter: " + message));
		Assert.Equal(1, Count("facebook: " + message));
		Assert.Empty(Engine.Exceptions);

		// kept for the next run: bests, golden nuts, and the three nuts collected added to the player's 500
		Example.NewRun();
		var best = GameManager.LevelManager.LevelStatistics[1][1];
		Assert.Equal(new[] { score.CurrentTotalscore, score.CurrentClock, 3, 3, 503 },
			new[] { best.BestTotalScore, best.BestClock, best.GoldenNutsCollected, Quantity(ItemType.GoldenNut), Quantity(ItemType.Nut) });
	}

	[Fact]
	public void ReplayNextAndMenuDoWhatTheySay()
	{
		Play(1, 1);
		var start = Player.transform.position;
		UntilTallied();
		Run("click " + Clear + "ReplayButton");
		Assert.False(Shown(Clear + "Script"));
		Assert.True(Shown("MenusCamera/HUD/PauseButton"));
		// Replay returns the player to his start and keeps the same level (index 0); Next moves to
		// index 1, page Game_1_2.
		Assert.Equal(start.x, Player.transform.position.x, 3);
		Assert.Equal(0, GameManager.LevelManager.SelectedLevel);
		UntilTallied();
		Run("click " + Clear + "NextButton", "frames 2");
		Assert.Equal(1, GameManager.LevelManager.SelectedLevel);
		Assert.Equal("Game_1_2", GameManager.LevelManager.Page);
		Assert.False(Shown(Clear + "Script"));
		Assert.True(Shown("MenusCamera/HUD/PauseButton"));

		Play(1, 3);
		UntilTallied();
		Printed.Clear();
		Run("click " + Clear + "MenuButton", "frames 3");
		Assert.Equal(new[] { "scene: loading", "scene: menu" }, Printed.Where(p => p.StartsWith("scene: ")));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RecordsAreKeptOnlyWhenBetter()
	{
		// The stored records are better than this play's, so neither is replaced; BestClock 1000
		// ms shows as "00:01.00", and with GoldenNutA already stored only B and C are added.
		PlayerPrefs.SetInt("BestTotalScore_1_1_1", 999);
		PlayerPrefs.SetInt("BestClock_1_1_1", 1000);
		PlayerPrefs.SetInt("GoldenNutA_1_1_1", 1);
		Play(1, 1);
		UntilTallied();
		Assert.False(Saw("sound: FX_Record_Points") || Saw("sound: FX_Record_Time"));
		Assert.Equal("(999)", Text(Clear + "LeftPanel/BestTotalLabel"));
		Assert.Equal("00:01.00", Text(Clear + "RightPanel/BestClockLabel"));
		Assert.Equal(new[] { 999, 1000 }, new[] { PlayerPrefs.GetInt("BestTotalScore_1_1_1"), PlayerPrefs.GetInt("BestClock_1_1_1") });
		Assert.Equal(2, Quantity(ItemType.GoldenNut)); // B and C are new
		Assert.Equal(503, Quantity(ItemType.Nut));

		// worse bests are beaten
		PlayerPrefs.SetInt("BestTotalScore_1_1_3", 10);
		PlayerPrefs.SetInt("BestClock_1_1_3", 99999);
		Example.NewRun();
		Play(1, 3);
		UntilTallied();
		Assert.True(Saw("sound: FX_Record_Points") && Saw("sound: FX_Record_Time"));
		var best = GameManager.LevelManager.LevelStatistics[1][3];
		Assert.Equal(new[] { GameManager.Score.CurrentTotalscore, GameManager.Score.CurrentClock }, new[] { best.BestTotalScore, best.BestClock });
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnAdShowsEveryFourthClearTakingTurnsBetweenTheAdStandIns()
	{
		Run("load menu", "frames 3"); // the menu caches an interstitial
		Play(1, 1);
		// Nine clears, each followed by a replay: clear 4 shows the interstitial, clear 8 the
		// featured app, and clear 9 adds neither, so each count stays at 1.
		for (int clears = 1; clears <= 9; clears++)
		{
			Until(() => Shown(Clear + "Script"));
			// 4th: ChartBoost's cached interstitial; 8th: Tapjoy's featured app
			Assert.Equal(clears < 4 ? 0 : 1, Count("chartboost: interstitial shown"));
			Assert.Equal(clears < 8 ? 0 : 1, Count("tapjoy: featured app ad, none loaded"));
			Run("click " + Clear + "ReplayButton");
		}
		Assert.False(Saw("chartboost: nothing cached"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CreateLevelWritesTheSceneLevelFileRefusesAnObjectWithoutOriginatorAndRestartKillsThePlayer()
	{
		Play(1, 1); // a level played before, in the same run: the editor scene still starts afresh
		Run("frames 60");
		// Application's private static _dataPath is set by reflection, so that the level file is
		// written under the temporary folder; the finally block puts it back.
		var field = typeof(Application).GetField("_dataPath", BindingFlags.NonPublic | BindingFlags.Static);
		var dataPath = Application.dataPath;
		var temp = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
		var levels = Path.Combine(temp, "Resources", "SerializadedLevels");
		Directory.CreateDirectory(levels);
		field.SetValue(null, temp);
		try
		{
			foreach (var scene in new[] { "01_05", "02_30" })
			{
				Run("load " + scene);
				// The query is deferred, so it runs at the comparison below, after the level was
				// created.
				var placed = Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponents(typeof(IOriginator)).Length > 0).Select(o => o.name);
				Run("gui Create Level");
				var file = Path.Combine(levels, scene + ".bytes");
				Assert.True(Saw("log: Serialization complete:" + temp + "/Resources/SerializadedLevels/" + scene + ".bytes"));
				List<string> saved;
				// The file holds a binary-formatted list of mementos, and their names are compared
				// with what the scene had placed.
				using (var stream = File.OpenRead(file))
					saved = ((IList<IMemento>)new BinaryFormatter().Deserialize(stream)).Select(m => ((BasicMemento)m).Name).ToList();
				// The player comes first, the set of names matches the scene, and the bytes equal
				// the shipped level file.
				Assert.Equal("Player", saved[0]);
				Assert.Equal(placed.OrderBy(n => n), saved.OrderBy(n => n));
				Assert.Equal(File.ReadAllBytes(Path.Combine(dataPath, "Resources", "SerializadedLevels", scene + ".bytes")), File.ReadAllBytes(file));
			}

			Run("load 01_05");
			// A scene object without an IOriginator; the old file is deleted first, so its absence
			// afterwards shows that nothing was written.
			new GameObject("Stray");
			File.Delete(Path.Combine(levels, "01_05.bytes"));
			Run("gui Create Level");
			Assert.Equal("Stray dont have originator", Assert.Single(Engine.Exceptions).Message);
			Assert.False(File.Exists(Path.Combine(levels, "01_05.bytes")));
			Engine.Exceptions.Clear();

			// the player's death reloads the scene
			var player = GameObject.Find("Player");
			// The player is moved away before the restart, so the new player's x of 0 shows it
			// came from a reload.
			player.transform.position = new Vector3(7, 3, 0);
			Printed.Clear();
			Run("gui restart");
			Assert.Equal(new[] { "scene: 01_05" }, Printed.Where(p => p.StartsWith("scene: ")));
			// The old player was destroyed by the scene reload, which Unity's == null reports.
			Assert.True(player == null);
			Assert.Equal(Vector3.zero.x, GameObject.Find("Player").transform.position.x);
			Assert.Empty(Engine.Exceptions);
		}
		finally
		{
			field.SetValue(null, dataPath);
			Directory.Delete(temp, true);
		}
	}
}
