/*
 * Drives the menu scene through Run's text commands, which click paths, press keys, send messages
 * and step frames, then reads back panels, pop-up titles, item counts and saved prefs. Each test
 * seeds PlayerPrefs through Menu before the scene loads, so the menu's first frames read that
 * saved progress. The helpers keep no state of their own. Text, Popup and Panel inspect the live
 * objects when called, so a check only sees what the frames run so far have produced.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu, played through the example's "menu" scene as a player types them.
public class MenuTests : GameTest
{
	/// <summary>
	/// Tiles sit under a list object named with Unity's "(Clone)" suffix, and a tile name is
	/// appended to this path. In these tests World01Rush opens world id 2 and World02 opens world
	/// id 3.
	/// </summary>
	const string World = "PanelManager/WorldSelect/ScrollList/Mover/WorldsList(Clone)/";
	/// <summary>
	/// A stage button is addressed by appending a two-digit number, so Stage + "02" is the second
	/// button, which selects level index 1.
	/// </summary>
	const string Stage = "PanelManager/StageSelect/ScrollList/Mover/StageButton";

	// Saved progress (key, value pairs), then the menu as the program opens it.
	void Menu(params object[] prefs)
	{
		// The arguments are read in pairs, so an odd count makes prefs[i + 1] run past the end.
		// Int values go through SetInt and anything else is cast to string, which throws for any
		// other type. For example, ("ConsecutiveDays", 4) stores an int.
		for (int i = 0; i < prefs.Length; i += 2)
			if (prefs[i + 1] is int)
				PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
			else
				PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
		// The prefs are written before the scene loads, so the menu reads them as it starts.
		Run("load menu", "frames 3");
	}

	// Clicks, then lets a pop-up slide in or out.
	void Click(params string[] paths)
	{
		// Sixty frames follow every click, including the last, so a pop-up opened by the final
		// click is already in place when the test reads it.
		foreach (var path in paths)
			Run("click " + path, "frames 60");
	}

	/// <summary>
	/// Returns midnight of the day daysAgo before today, as a tick count in a string, which is the
	/// form stored under LastPlayedDate. Day(1) is yesterday and keeps a streak going, while Day(3)
	/// breaks it.
	/// </summary>
	static string Day(int daysAgo)
	{
		return DateTime.Today.AddDays(-daysAgo).Ticks.ToString();
	}

	// The text shown at path (null when not shown).
	static string Text(string path)
	{
		var go = Engine.FindPath(path);
		var text = go.GetComponent<SpriteText>();
		// A label counts as shown only when its object is active in the hierarchy and its colour
		// alpha is above zero. A faded-out label therefore reads as null, while a visible empty
		// one reads as "".
		return go.activeInHierarchy && text.Color.a > 0 ? text.Text : null;
	}

	static string Popup
	{
		get { return Text("Popup/TitleLabel"); }
	}

	static string Panel
	{
		// Single also checks that exactly one direct child of PanelManager is active; no active
		// panel, or two at once, throws and fails the test.
		get { return Engine.Objects.Single(o => o.transform.parent != null && o.transform.parent.name == "PanelManager" && o.active).name; }
	}

	static int Count(ItemType item)
	{
		// Counts come from the live items manager, so they include prefs set through Menu plus
		// anything given since. With no prefs the tests see 500 nuts and 1 checkpoint.
		return GameManager.ItemsManager[item].Quantity;
	}

	static T At<T>(string path) where T : Component
	{
		return Engine.FindPath(path).GetComponent<T>();
	}

	[Fact]
	public void EnteringTheMenuMakesPluginsMusicAndBillingOnce()
	{
		// The event is cleared first, so the later NotNull proves that entering the menu
		// subscribed to it.
		IABAndroidManager.billingSupportedEvent = null;
		Menu();
		foreach (var name in new[] { "GoogleAnalytics", "CallJavaCode", "TapjoyPlugin", "FacebookManager" })
			Assert.NotNull(GameObject.Find(name));
		Assert.NotNull(IABAndroidManager.billingSupportedEvent);
		// Loading the menu a second time must not add a second MusicMenu or CallJavaCode object;
		// the Single checks below fail on a duplicate.
		Run("load menu", "frames 3");
		Assert.True(Assert.Single(Engine.Objects, o => o.name == "MusicMenu" && o.activeInHierarchy).GetComponent<AudioSource>().isPlaying);
		Assert.Single(Engine.Objects, o => o.name == "CallJavaCode" && o.activeInHierarchy);
		// Subscribing to the billing event alone does not enable in-app purchases.
		Assert.False(GameManager.CanDoIAP);
	}

	[Fact]
	public void DailyBonusGivesTheNextItemOnTheFirstFrameAndOnResume()
	{
		// Yesterday with a streak of 4 earns the next day's bonus: two checkpoints on top of the
		// one held.
		Menu("LastPlayedDate", Day(1), "ConsecutiveDays", 4);
		Run("frames 40");
		Assert.Equal(Strings.Get(StringsKeys.ConsecutiveBonusTitle), Popup);
		Assert.Equal(1 + 2, Count(ItemType.Checkpoint));
		Click("Popup/CenterButton");
		// Moving the date back to yesterday makes the resume count as another consecutive day.
		// This second bonus gives two skips where none were held, and the streak ends at 6.
		PlayerPrefs.SetString("LastPlayedDate", Day(1));
		// the first unpause comes as the app starts
		Run("send Menu OnApplicationPause false", "send Menu OnApplicationPause false", "frames 40");
		Assert.Equal(Strings.Get(StringsKeys.ConsecutiveBonusTitle), Popup);
		Assert.Equal(2, Count(ItemType.Skip));
		Assert.Equal(6, PlayerPrefs.GetInt("ConsecutiveDays"));
	}

	[Fact]
	public void DailyBonusMissedDayResetsTheStreakSilently()
	{
		// A last play three days ago breaks the streak: the count drops to 0, no pop-up appears
		// and the held checkpoint stays at 1.
		Menu("LastPlayedDate", Day(3), "ConsecutiveDays", 4);
		Run("frames 40");
		Assert.Null(Popup);
		Assert.Equal(0, PlayerPrefs.GetInt("ConsecutiveDays"));
		Assert.Equal(1, Count(ItemType.Checkpoint));
	}

	[Fact]
	public void SoundOffIsKeptAndMutesTheListener()
	{
		Menu();
		Run("click PanelManager/Title/SoundButton");
		// Muting works through the listener's volume, so the music source keeps playing at volume
		// 0.
		Assert.Equal(0f, AudioListener.volume);
		Run("screen");
		Assert.Contains("  playing: MusicMenu (volume 0.00)", Printed); // what is heard
		// The volume is restored by hand before reloading, which shows that the menu reapplies the
		// saved mute itself.
		AudioListener.volume = 1;
		Run("load menu", "frames 3");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("off", At<UIStateToggleBtn>("PanelManager/Title/SoundButton").StateName);
		// Clicking again unmutes and writes IsMute back as 0.
		Run("click PanelManager/Title/SoundButton");
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal(0, PlayerPrefs.GetInt("IsMute"));
	}

	[Fact]
	public void PlayOpensWorldSelectButNotWhilePirated()
	{
		Menu();
		// While pirated, the Play click is ignored and the title stays the only active panel.
		GameManager.IsPirated = true;
		Run("click PanelManager/Title/PlayButton");
		Assert.Equal("Title", Panel);
		GameManager.IsPirated = false;
		Run("click PanelManager/Title/PlayButton");
		Assert.Equal("WorldSelect", Panel);
	}

	[Fact]
	public void MoreGamesOpensTheStore()
	{
		Menu();
		Run("click PanelManager/Title/MoreGamesButton");
		Assert.Contains(Printed, p => p.StartsWith("url: market://"));
	}

	[Fact]
	public void EscapeOnTheTitleAsksAndYesQuits()
	{
		Menu();
		Run("frames 20", "key Escape", "frames 40");
		Assert.Equal(Strings.Get(StringsKeys.PlayTomorrowTitle), Popup);
		// The left button closes the question without quitting, and Escape can ask again; only the
		// right button sets the engine's quit flag.
		Click("Popup/LeftButton");
		Assert.False(Engine.Quit);
		Run("key Escape", "frames 40");
		Click("Popup/RightButton");
		Assert.True(Engine.Quit);
	}

	[Fact]
	public void CreditsGoesBackByButtonAndByEscape()
	{
		Menu();
		Run("click PanelManager/Title/CreditsButton");
		Assert.Equal("Credits", Panel);
		Run("click PanelManager/Credits/BackButton");
		Assert.Equal("Title", Panel);
		// Escape from the credits returns to the title, just as the back button does.
		Run("click PanelManager/Title/CreditsButton", "key Escape");
		Assert.Equal("Title", Panel);
	}

	[Fact]
	public void FacebookLikeGives25NutsOnceWhenThePopupCloses()
	{
		Menu();
		// The like alone gives no nuts. The 25 are added only when its pop-up is closed, taking
		// 500 to 525.
		Click("PanelManager/Title/CreditsButton", "PanelManager/Credits/FacebookButton");
		Assert.True(Saw("facebook: like"));
		Assert.Equal(500, Count(ItemType.Nut));
		Click("PanelManager/Credits/FacebookButton"); // under the pop-up
		// While a pop-up is up, buttons beneath it report that they can't be reached instead of
		// firing.
		Assert.Contains("error: PanelManager/Credits/FacebookButton can't be reached", Printed);
		Click("Popup/CenterButton");
		Assert.Equal(525, Count(ItemType.Nut));
		// Printed is cleared so the checks below see only what the third click prints. The like is
		// not offered again and no pop-up opens.
		Printed.Clear();
		Click("PanelManager/Credits/FacebookButton");
		Assert.False(Saw("facebook"));
		Assert.Null(Popup);
	}

	[Fact]
	public void TwitterFollow()
	{
		Menu();
		Run("click PanelManager/Title/CreditsButton", "click PanelManager/Credits/TwitterButton");
		Assert.True(Saw("twitter: follow"));
	}

	[Fact]
	public void WorldTilesShowLockGoldenNutsAndCompletion()
	{
		// Level 1 of world 1 is completed with both golden nuts and level 2 without any, which the
		// first tile shows as 2/90. World02 stays locked, and its label is empty rather than
		// hidden.
		Menu("BestClock_1_1_1", 20, "GoldenNutA_1_1_1", 1, "GoldenNutB_1_1_1", 1, "BestClock_1_1_2", 30);
		Run("click PanelManager/Title/PlayButton");
		Assert.Equal("2/90", Text(World + "World01/GoldenNutsLabel"));
		Assert.Equal("GoldenNuts, Battery 0.06", Screen(World + "World01"));
		Assert.Equal("", Text(World + "World02/GoldenNutsLabel"));
		Assert.Equal("Locker", Screen(World + "World02"));
	}

	[Fact]
	public void WorldArrowsScrollAndBackReturnsToTitle()
	{
		Menu();
		// Each arrow click, given sixty frames, moves the world list between the 0.00 and 1.00
		// scroll positions.
		Run("click PanelManager/Title/PlayButton", "click PanelManager/WorldSelect/RightButton", "frames 60");
		Assert.Equal("scrolled 1.00", Screen("PanelManager/WorldSelect/ScrollList"));
		Run("click PanelManager/WorldSelect/LeftButton", "frames 60");
		Assert.Equal("scrolled 0.00", Screen("PanelManager/WorldSelect/ScrollList"));
		Run("click PanelManager/WorldSelect/BackButton");
		Assert.Equal("Title", Panel);
		// Escape on the world select also returns to the title.
		Run("click PanelManager/Title/PlayButton", "frames 20", "key Escape");
		Assert.Equal("Title", Panel);
	}

	[Fact]
	public void RushWorldStartsItsFirstLevel()
	{
		// Unlocking world id 2 through prefs lets its World01Rush tile start level 0 directly,
		// passing through the loading scene into gameplay.
		Menu("WorldUnlocked_2_1", 1);
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01Rush", "frames 3");
		Assert.True(Saw("scene: loading"));
		Assert.Equal("gameplay", Application.loadedLevelName);
		Assert.Equal(2, GameManager.LevelManager.WorldId);
		Assert.Equal(0, GameManager.LevelManager.SelectedLevel);
	}

	[Fact]
	public void LockedWorldIsUnlockedWithEnoughNuts()
	{
		// Unlocking World02 costs 110 * 19 nuts, so 3000 leaves 910. The tile then shows 0/90, and
		// a second click opens its stages as world id 3.
		Menu("Item_Nut", 3000);
		Click("PanelManager/Title/PlayButton", World + "World02");
		Assert.Equal(Strings.Get(StringsKeys.WorldUnlockTitle), Popup);
		Click("Popup/RightButton");
		Assert.Equal(3000 - 110 * 19, Count(ItemType.Nut));
		Assert.Equal("0/90", Text(World + "World02/GoldenNutsLabel"));
		Run("click " + World + "World02");
		Assert.Equal("StageSelect", Panel);
		Assert.Equal(3, GameManager.LevelManager.WorldId);
	}

	[Fact]
	public void LockedWorldWithTooFewNutsOnlyTells()
	{
		Menu();
		// With the default 500 nuts the rush world can't be bought. The pop-up hides its right
		// button and offers only the centre one, which leaves the nuts and the lock unchanged.
		Click("PanelManager/Title/PlayButton", World + "World01Rush");
		Assert.Equal(Strings.Get(StringsKeys.WorldUnlockTitle), Popup);
		Assert.Null(Text("Popup/RightButton/RightLabel"));
		Click("Popup/CenterButton");
		Assert.Equal(500, Count(ItemType.Nut));
		Assert.False(GameManager.LevelManager.WorldStatistics[2].IsUnlocked);
	}

	[Fact]
	public void RateAsksOnce()
	{
		Menu();
		Click("PanelManager/Title/PlayButton", "PanelManager/WorldSelect/RateButton");
		Assert.Equal(Strings.Get(StringsKeys.AskRatingTitle), Popup);
		// Accepting opens the rate link, and a later click on the rate button asks nothing more.
		Click("Popup/RightButton");
		Assert.True(Saw("url: " + Constants.RateUrl));
		Click("PanelManager/WorldSelect/RateButton");
		Assert.Null(Popup);
	}

	[Fact]
	public void StageTilesShowLockTrophyAndGoldenNuts()
	{
		// Level 1, completed with a total of 210, earns gold. Level 2 is open because level 1 is
		// completed, but it has no trophy yet. Level 3 is locked and hides its number.
		Menu("BestClock_1_1_1", 20, "BestTotalScore_1_1_1", 210, "GoldenNutA_1_1_1", 1);
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01");
		Assert.Equal("Trophy gold, StageGoldenNut01 on, StageGoldenNut02 off, StageGoldenNut03 off", Screen(Stage + "01"));
		Assert.Equal("StageGoldenNut01 off, StageGoldenNut02 off, StageGoldenNut03 off", Screen(Stage + "02")); // no trophy yet, no locker
		Assert.Equal("Locker", Screen(Stage + "03"));
		Assert.Null(Text(Stage + "03/LevelLabel"));
	}

	[Fact]
	public void UnlockedStageStartsThroughLoading()
	{
		Menu("BestClock_1_1_1", 20);
		// Stage button 02 selects level index 1, since SelectedLevel counts from zero.
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01", "click " + Stage + "02", "frames 3");
		Assert.True(Saw("scene: loading"));
		Assert.Equal("gameplay", Application.loadedLevelName);
		Assert.Equal(1, GameManager.LevelManager.SelectedLevel);
	}

	[Fact]
	public void LockedStageIsOpenedWithSkips()
	{
		// Opening stage 03 with two skips marks both earlier levels skipped at one skip each, so
		// both Skipped keys are set and no skips remain. The lock sprite then fades to alpha 0.
		Menu("Item_Skip", 2);
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01");
		Click(Stage + "03");
		Assert.Equal(Strings.Get(StringsKeys.LevelUnlockTitle), Popup);
		Click("Popup/RightButton");
		Assert.Equal(0, Count(ItemType.Skip));
		Assert.Equal(1, PlayerPrefs.GetInt("Skipped_1_1_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Skipped_1_1_2"));
		Assert.Equal(0f, At<PackedSprite>(Stage + "03/Locker").Color.a);
	}

	[Fact]
	public void LockedStageWithoutSkipsBuysThemWithNutsThenOffersThem()
	{
		Menu();
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01");
		// With no skips, the first right button buys three for 125 nuts (500 to 375), and the
		// unlock question is asked again. Accepting then spends one skip on level 1.
		Click(Stage + "02", "Popup/RightButton");
		Assert.Equal(500 - 125, Count(ItemType.Nut));
		Assert.Equal(3, Count(ItemType.Skip));
		Assert.True(Saw("sound: FX_Purchase"));
		Assert.Equal(Strings.Get(StringsKeys.LevelUnlockTitle), Popup);
		Click("Popup/RightButton");
		Assert.Equal(2, Count(ItemType.Skip));
		Assert.Equal(1, PlayerPrefs.GetInt("Skipped_1_1_1"));
	}

	[Fact]
	public void LockedStageWithoutNutsOffersBillingWhichAnswersUnpaid()
	{
		// 50 nuts are short of the 125 price, so the purchase goes to billing. Billing answers
		// unpaid here and leaves both counts as they were.
		Menu("Item_Nut", 50);
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01");
		Click(Stage + "02", "Popup/RightButton");
		Assert.Equal(Strings.Get(StringsKeys.PurchaseFailedTitle), Popup);
		Assert.Equal(50, Count(ItemType.Nut));
		Assert.Equal(0, Count(ItemType.Skip));
	}

	[Fact]
	public void StageArrowsScrollAndBackReturnsToWorldSelect()
	{
		Menu();
		Run("click PanelManager/Title/PlayButton", "click " + World + "World01");
		// The stage list scrolls in halves: two right clicks reach 1.00 and one left click comes
		// back to 0.50.
		foreach (var (arrow, shown) in new[] { ("Right", "0.50"), ("Right", "1.00"), ("Left", "0.50") })
		{
			Run("click PanelManager/StageSelect/" + arrow + "Button", "frames 40");
			Assert.Equal("scrolled " + shown, Screen("PanelManager/StageSelect/ScrollList"));
		}
		Run("click PanelManager/StageSelect/BackButton");
		Assert.Equal("WorldSelect", Panel);
		// Escape from the stage select goes back one panel, to the world select, not to the title.
		Run("click " + World + "World01", "key Escape");
		Assert.Equal("WorldSelect", Panel);
	}

	[Fact]
	public void PopupsQueueAndEscapeWaitsWhileOneIsShown()
	{
		Menu();
		Click("PanelManager/Title/PlayButton", "PanelManager/WorldSelect/RateButton");
		// Escape is ignored while the rating question is up, so the panel does not change.
		Run("key Escape");
		Assert.Equal("WorldSelect", Panel);
		// back the next day while the question is still shown
		PlayerPrefs.SetString("LastPlayedDate", Day(1));
		// The bonus earned on resume waits behind the open question and appears only after it
		// closes. Declining the rating leaves DoneRating at 0.
		Run("send Menu OnApplicationPause false", "send Menu OnApplicationPause false", "frames 40");
		Assert.Equal(Strings.Get(StringsKeys.AskRatingTitle), Popup);
		Click("Popup/LeftButton");
		Assert.Equal(Strings.Get(StringsKeys.ConsecutiveBonusTitle), Popup);
		Click("Popup/CenterButton");
		Assert.Null(Popup);
		Assert.Equal(0, PlayerPrefs.GetInt("DoneRating"));
	}
}
