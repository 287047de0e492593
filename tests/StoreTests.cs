/*
 * Drives the store screen end to end through scripted commands. Each test seeds saved counts,
 * opens the menu scene and clicks into the store, then checks labels, item counts, sounds and
 * pop-ups. Store and Click pass command strings to Run. The read helpers find objects by hierarchy
 * path, so every check depends on the scene's object names staying as written. Tests that reassign
 * static billing events or ad flags restore them in finally blocks, since static fields outlive a
 * single test. A test that seeds no nut count finds 500 nuts in the store.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The store, played through the example's "menu" scene (title → Store) as a player types them.
public class StoreTests : GameTest
{
	/// <summary>
	/// Paths are slash-joined names from the scene root, and Lists and Bar are the prefixes the
	/// longer paths below are built on.
	/// </summary>
	const string Lists = "PanelManager/Store/ScrollLists/";
	const string Bar = "PanelManager/Store/BottomBar/";
	/// <summary>
	/// Unity appends "(Clone)" to instantiated objects, so these paths resolve only once the
	/// store's list entries have been created.
	/// </summary>
	const string Magnet = Lists + "MagnetScrollList/Mover/StoreMagnet(Clone)/";
	/// <summary>
	/// Ends at "Bundle0" so a test appends the bundle digit and panel: "4Panel" gives
	/// ".../Bundle04Panel".
	/// </summary>
	const string NutsBundle = Lists + "NutsScrollList/Mover/StoreNuts(Clone)/Bundle0";

	// Saved counts (key, value pairs), the menu as the program opens it, then the store.
	void Store(params object[] prefs)
	{
		// Pairs are read two at a time, so an odd-length array throws on prefs[i + 1] and a
		// non-int value throws on the cast. Keys are set before the scene loads so the loaded
		// scene sees them.
		for (int i = 0; i < prefs.Length; i += 2)
			PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
		// Waits three frames after loading the menu before clicking the title's store button.
		Run("load menu", "frames 3", "click PanelManager/Title/StoreButton");
	}

	// Clicks, then lets a pop-up slide in or out.
	void Click(params string[] paths)
	{
		// Each click gets 60 frames so a pop-up has finished moving before the next click or
		// check.
		foreach (var path in paths)
			Run("click " + path, "frames 60");
	}

	static string Text(string path)
	{
		var go = Engine.FindPath(path);
		// Returns null instead of the label's text when the object or any parent is inactive, so a
		// closed pop-up reads as null through Popup.
		return go.activeInHierarchy ? go.GetComponent<SpriteText>().Text : null;
	}

	static string Popup
	{
		get { return Text("Popup/TitleLabel"); }
	}

	static int Count(ItemType item)
	{
		return GameManager.ItemsManager[item].Quantity;
	}

	static string[] ShownLists
	{
		// Counts only active lists whose parent is ScrollLists, so the result names the tab pages
		// currently visible.
		get { return Engine.Objects.Where(o => o.name.EndsWith("ScrollList") && o.activeInHierarchy && o.transform.parent.name == "ScrollLists").Select(o => o.name).ToArray(); }
	}

	static bool StoreShown
	{
		get { return Engine.FindPath("PanelManager/Store").activeInHierarchy; }
	}

	[Fact]
	public void OpeningShowsCountsMagnetBundlesAndButtonsAtTheEdges()
	{
		// 1234 nuts should appear both in the top free-nuts label and in the bar's nut button.
		Store("Item_Nut", 1234, "Item_Shield", 7, "Item_Checkpoint", 0, "Item_Skip", 2, "Skill_MagnetArea", 3);
		Assert.Equal("1234", Text("PanelManager/Store/TopFreeNutsButton/NutsLabel"));
		Assert.Equal("1234", Text(Bar + "NutButton/QuantityLabel"));
		Assert.Equal("7", Text(Bar + "ShieldButton/QuantityLabel"));
		Assert.Equal("0", Text(Bar + "CheckpointButton/QuantityLabel"));
		Assert.Equal("2", Text(Bar + "SkipButton/QuantityLabel"));
		Assert.Equal("3 / 7", Text(Bar + "MagnetButton/QuantityLabel"));
		// The bar shows magnet points over the seven-point maximum, 3 / 7 here.
		Assert.Equal(3f / 7f, Engine.FindPath(Magnet + "MagnetProgressBar").GetComponent<UIProgressBar>().Value);
		Assert.Equal("320", Engine.FindPath(Magnet + "PriceLabel").GetComponent<SpriteText>().Text);
		Assert.Equal("10000x", Text(NutsBundle + "4Panel/QuantityLabel"));
		Assert.Equal("$" + 19.99f, Text(NutsBundle + "4Panel/PriceLabel"));
		Assert.Equal("50x", Engine.FindPath(Lists + "SkipScrollList/Mover/StoreSkip(Clone)/Bundle03Panel/QuantityLabel").GetComponent<SpriteText>().Text);
		Assert.Equal(new[] { "NutsScrollList" }, ShownLists);
		// The back and free-nuts buttons sit mirrored at half the screen width less two fixed
		// offsets, compared to three decimal places.
		var edge = GameManager.ScreenWidth / 2f - 0.5f - 0.9f;
		Assert.Equal(-edge, Engine.FindPath("PanelManager/Store/BackButton").transform.position.x, 3);
		Assert.Equal(edge, Engine.FindPath("PanelManager/Store/TopFreeNutsButton").transform.position.x, 3);
	}

	[Fact]
	public void TabsShowOneListAtATime()
	{
		Store();
		foreach (var tab in new[] { "Magnet", "Shield", "Checkpoint", "Skip", "Nut" })
		{
			Run("click " + Bar + tab + "Button");
			// The nut tab's list is named "NutsScrollList", so the tab name is mapped before
			// comparing.
			Assert.Equal(new[] { (tab == "Nut" ? "Nuts" : tab) + "ScrollList" }, ShownLists);
		}
		// Opening the magnet tab records a page view in analytics.
		Assert.Contains("page: Store_MagnetArea", Google.analytics.Events);
	}

	[Fact]
	public void BuyingBundlesWithNutsRaisesTheItemAndLowersNuts()
	{
		Store();
		Click(Bar + "ShieldButton", Lists + "ShieldScrollList/Mover/StoreShield(Clone)/Bundle02Panel/BuyButton");
		// Shield starts at 1 here. Bundle 02 adds 10 shields for 100 nuts, taking nuts from 500
		// down to 400.
		Assert.Equal(1 + 10, Count(ItemType.Shield));
		Assert.Equal(400, Count(ItemType.Nut));
		Click(Bar + "SkipButton", Lists + "SkipScrollList/Mover/StoreSkip(Clone)/Bundle01Panel/BuyButton");
		Assert.Equal(3, Count(ItemType.Skip));
		Assert.Equal("3", Text(Bar + "SkipButton/QuantityLabel"));
		// The skip bundle costs 125 nuts: 400 − 125 = 275, and the top label shows the new total.
		Assert.Equal("275", Text("PanelManager/Store/TopFreeNutsButton/NutsLabel"));
		Assert.True(Saw("sound: FX_Purchase"));
		Assert.Null(Popup);
	}

	[Fact]
	public void TooFewNutsFailsWithThePopupForBundlesAndTheMagnet()
	{
		// 40 nuts is below the price of the checkpoint bundle and of the first magnet upgrade, so
		// both purchases fail without charging.
		Store("Item_Nut", 40);
		Click(Bar + "CheckpointButton", Lists + "CheckpointScrollList/Mover/StoreCheckpoint(Clone)/Bundle01Panel/BuyButton");
		Assert.True(Saw("sound: FX_PurchaseFail"));
		Assert.Equal(Strings.Get(StringsKeys.InsufficientNutsTitle), Popup);
		Assert.Equal(1, Count(ItemType.Checkpoint));
		Assert.Equal(40, Count(ItemType.Nut));
		// On the insufficient-nuts pop-up, the center button opens the offer wall and closes the
		// pop-up.
		Click("Popup/CenterButton");
		Assert.True(Saw("tapjoy: offer wall"));
		Assert.Null(Popup);
		Click(Bar + "MagnetButton", Magnet + "UpgradeButton");
		Assert.Equal(Strings.Get(StringsKeys.InsufficientNutsTitle), Popup);
		Assert.Equal(0, GameManager.SkillsManager[SkillType.MagnetArea].Points);
		Assert.Equal(40, Count(ItemType.Nut));
	}

	[Fact]
	public void UpgradingTheMagnetRaisesPointsAndTheNutsRadiusInPlay()
	{
		Store();
		// Two upgrades from 0 points cost 60 and then 100 nuts, after which the price label shows
		// the next cost, 180.
		Click(Bar + "MagnetButton", Magnet + "UpgradeButton", Magnet + "UpgradeButton");
		Assert.Equal("2 / 7", Text(Bar + "MagnetButton/QuantityLabel"));
		Assert.Equal("180", Text(Magnet + "PriceLabel"));
		Assert.Equal(500 - 60 - 100, Count(ItemType.Nut));
		Run("click PanelManager/Store/BackButton", "click PanelManager/Title/PlayButton",
			"click PanelManager/WorldSelect/ScrollList/Mover/WorldsList(Clone)/World01", "frames 5",
			"click PanelManager/StageSelect/ScrollList/Mover/StageButton01", "frames 5");
		var nuts = Engine.Objects.Select(o => o.GetComponent<Nut>()).Where(n => n != null && n.IsActive).ToList();
		Assert.NotEmpty(nuts);
		// After two upgrades, entering stage 1 of world 1 gives every active nut a collider radius
		// of 3.
		Assert.All(nuts, n => Assert.Equal(3f, n.GetComponent<SphereCollider>().radius));
	}

	[Fact]
	public void MagnetAtTheTopReadsMaxAndOnlyPlaysTheFailSound()
	{
		// Six points is one below the top. The last upgrade takes 2000 nuts down to 120, so it
		// costs 1880.
		Store("Item_Nut", 2000, "Skill_MagnetArea", 6);
		Click(Bar + "MagnetButton", Magnet + "UpgradeButton");
		Assert.Equal("7 / 7", Text(Bar + "MagnetButton/QuantityLabel"));
		Assert.Equal("max", Text(Magnet + "PriceLabel"));
		Assert.Equal(120, Count(ItemType.Nut));
		Assert.False(Saw("sound: FX_PurchaseFail"));
		// A click at the maximum plays only the fail sound: no pop-up, no charge, and the saved
		// points stay at 7.
		Click(Magnet + "UpgradeButton");
		Assert.True(Saw("sound: FX_PurchaseFail"));
		Assert.Null(Popup);
		Assert.Equal(7, PlayerPrefs.GetInt("Skill_MagnetArea"));
		Assert.Equal(120, Count(ItemType.Nut));
	}

	[Fact]
	public void BuyingNutsWithMoneyGoesUnpaid()
	{
		Store();
		foreach (var bundle in new[] { "1", "4" })
		{
			// Money bundles fail while billing is unavailable, showing the purchase-failed pop-up
			// and leaving nuts at 500.
			Click(NutsBundle + bundle + "Panel/BuyButton");
			Assert.Equal(Strings.Get(StringsKeys.PurchaseFailedTitle), Popup);
			Click("Popup/CenterButton");
		}
		Assert.Equal(500, Count(ItemType.Nut));
	}

	[Fact]
	public void BillingSuccessAddsThePackageWithItsPopupAndRefreshesTheStore()
	{
		// Clearing the events before opening the store leaves only the handlers the store
		// registers, which the test then raises directly.
		IABAndroidManager.billingSupportedEvent = null;
		IABAndroidManager.purchaseSucceededEvent = IABAndroidManager.purchaseFailedEvent = null;
		try
		{
			Store();
			// what real billing would answer; the stand-in never does
			IABAndroidManager.billingSupportedEvent(true);
			Click(NutsBundle + "2Panel/BuyButton");
			Assert.Equal(Strings.Get(StringsKeys.PurchaseFailedTitle), Popup);
			Click("Popup/CenterButton");
			// A success for "nutspackage02" adds 800 nuts, refreshes the top label to 1300 and
			// shows the success pop-up within 60 frames.
			IABAndroidManager.purchaseSucceededEvent("nutspackage02");
			Run("frames 60");
			Assert.Equal(500 + 800, Count(ItemType.Nut));
			Assert.Equal("1300", Text("PanelManager/Store/TopFreeNutsButton/NutsLabel"));
			Assert.Equal(Strings.Get(StringsKeys.PurchaseSuccededTitle), Popup);
			Assert.Equal(string.Format(Strings.Get(StringsKeys.PurchaseSuccededContent), 800), Text("Popup/ContentLabel"));
			Click("Popup/CenterButton");
			IABAndroidManager.purchaseSucceededEvent("nutspackage04");
			// The nuts are credited at once, with no frames run: 1300 + 10000.
			Assert.Equal(1300 + 10000, Count(ItemType.Nut));
		}
		finally
		{
			IABAndroidManager.billingSupportedEvent = null;
			// Also resets CanDoIAP so later tests start with it false.
			IABAndroidManager.purchaseSucceededEvent = IABAndroidManager.purchaseFailedEvent = null;
			GameManager.CanDoIAP = false;
		}
	}

	[Fact]
	public void FreeNutsOpensTheOfferWallAndEarnedCurrencyPaysInTheStore()
	{
		Store();
		Run("click PanelManager/Store/TopFreeNutsButton");
		Assert.True(Saw("tapjoy: offer wall"));
		// A "CurrencyEarned 50" message to CallJavaCode adds 50 nuts, updates the bar label and
		// raises the prize pop-up.
		Run("send CallJavaCode CurrencyEarned 50", "frames 60");
		Assert.Equal(550, Count(ItemType.Nut));
		Assert.Equal("550", Text(Bar + "NutButton/QuantityLabel"));
		Assert.Equal(Strings.Get(StringsKeys.TapjoyPrizeTitle), Popup);
		Assert.Equal(string.Format(Strings.Get(StringsKeys.TapjoyPrizeContent), 50), Text("Popup/ContentLabel"));
		Click("Popup/CenterButton");
		// A second award of 125 is credited with no frames run: 550 + 125 = 675.
		Run("send CallJavaCode CurrencyEarned 125");
		Assert.Equal(675, Count(ItemType.Nut));
	}

	[Fact]
	public void CurrencyEarnedOutsideTheMenuDoesNothing()
	{
		Store();
		Run("click PanelManager/Store/BackButton", "click PanelManager/Title/PlayButton",
			"click PanelManager/WorldSelect/ScrollList/Mover/WorldsList(Clone)/World01", "frames 5",
			"click PanelManager/StageSelect/ScrollList/Mover/StageButton01", "frames 5");
		Assert.Equal("gameplay", Application.loadedLevelName);
		// Both logs are cleared so the checks see only what the message produces during gameplay.
		Printed.Clear();
		Engine.Exceptions.Clear();
		Run("send CallJavaCode CurrencyEarned 50", "frames 60");
		Assert.Empty(Engine.Exceptions);
		Assert.Equal(500, Count(ItemType.Nut));
		// Outside the menu, the award raises no exception, changes no nuts, and plays no
		// achievement sound or log line.
		Assert.DoesNotContain(Printed, p => p.StartsWith("sound: FX_Achievement") || p.StartsWith("log:"));
	}

	[Fact]
	public void OtherTapjoyCallbacksOnlyLogOrSetTheAdFlags()
	{
		Store();
		try
		{
			// Featured-ad callbacks only set flags, and their argument is used only in the log
			// text.
			Run("send CallJavaCode FeaturedAppLoaded x");
			Assert.True(GameManager.TapJoyFeaturedAdLoaded);
			Run("send CallJavaCode FeaturedAppError oops", "send CallJavaCode TapPointsAwarded 5");
			Assert.False(GameManager.TapJoyFeaturedAdLoaded);
			Assert.True(GameManager.TapJoyFeaturedAdError);
			Assert.True(Saw("log: FeaturedAppError: oops"));
			Assert.True(Saw("log: TapPointsAwarded: 5"));
			Assert.Equal(500, Count(ItemType.Nut));
			Assert.Null(Popup);
		}
		finally
		{
			// The flags are static on GameManager, so they are reset for later tests.
			GameManager.TapJoyFeaturedAdLoaded = GameManager.TapJoyFeaturedAdError = false;
		}
	}

	[Fact]
	public void BackAndEscapeBringInTheTitle()
	{
		Store();
		Run("click PanelManager/Store/BackButton");
		Assert.False(StoreShown);
		Assert.True(Engine.FindPath("PanelManager/Title").activeInHierarchy);
		Run("click PanelManager/Title/StoreButton", "frames 20");
		Assert.True(StoreShown);
		// Escape closes the store as the back button does, with 40 frames to slide out.
		Run("key Escape", "frames 40");
		Assert.False(StoreShown);
		Assert.True(Engine.FindPath("PanelManager/Title").activeInHierarchy);
		Assert.Null(Popup);
	}
}
