// The "menu" and "loading" scenes built in code: just the objects and components
// that the menu scripts look up, buttons wired to the methods their names give.
using UnityEngine;

static class MenuScenes
{
	/// <summary>
	/// Maps the scene names "menu" and "loading" to their builders; GameplayScenes.Register does
	/// the same for the gameplay and editor scenes, so both calls are needed for every scene to
	/// exist.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("menu", BuildMenu);
		Engine.RegisterScene("loading", BuildLoading);
	}

	/// <summary>
	/// Builds the camera, then the Loading object with its label child, and adds LoadingScript
	/// last, when the label already exists under it.
	/// </summary>
	static void BuildLoading()
	{
		MainCamera();
		var loading = Build.Obj("Loading");
		Build.Label(loading, "Loading...");
		loading.AddComponent<LoadingScript>();
	}

	/// <summary>
	/// Every panel is built as a child of PanelManager before UIPanelManager is added and before
	/// the layer is set. The popup has its own root and stays off the panels' layer.
	/// </summary>
	static void BuildMenu()
	{
		var mainCamera = MainCamera();
		var panels = Build.Obj("PanelManager");
		BuildTitle(Build.Obj("Title", panels));
		BuildCredits(Build.Obj("Credits", panels));
		BuildWorldSelect(Build.Obj("WorldSelect", panels));
		BuildStageSelect(Build.Obj("StageSelect", panels));
		BuildStore(Build.Obj("Store", panels));
		// "Title" is the name given to the first child built above, so the manager starts on the
		// title panel.
		panels.AddComponent<UIPanelManager>().initialPanel = "Title";
		// Runs after all five panels exist, so every object under them, including the button
		// labels, gets UiLayer (10). That is the layer the main camera's UIManager entry masks (1
		// << 10 = 1024).
		Build.Layer(panels, Build.UiLayer);

		var popupCamera = Build.Popup(Build.Obj("Popup"));
		var ui = Build.Obj("UIManager").AddComponent<UIManager>();
		// Same order as the gameplay scene: the popup camera's entry (mask 1 << 11 = 2048) comes
		// before the main camera's. Both get ray depth 100.
		ui.uiCameras = new EZCameraSettings[] { Build.CameraSettings(popupCamera, Build.PopupLayer), Build.CameraSettings(mainCamera, Build.UiLayer) };

		// Plain AudioSources with blank 0.5 s clips; unlike the gameplay effects, none gets a
		// DefaultFX.
		foreach (var fx in new[] { "FX_ButtonForward", "FX_ButtonBackward", "FX_Purchase", "FX_PurchaseFail", "FX_Achievement" })
			Build.Sound(fx, null, 0.5f);

		BuildMenuObject();
	}

	/// <summary>
	/// Shared by both scenes. The camera is tagged MainCamera and sits at z -10, in front of the
	/// objects built at z 0.
	/// </summary>
	static Camera MainCamera()
	{
		var go = Build.Obj("Main Camera", null, 0, 0, -10);
		go.tag = "MainCamera";
		var camera = go.AddComponent<Camera>();
		camera.orthographicSize = 10;
		return camera;
	}

	static void BuildTitle(GameObject title)
	{
		var script = Build.Obj("Script", title).AddComponent<TitleScript>();
		Build.Sprite("Logo", title, "pt");
		Build.Obj("ResetButton", title);
		// This toggle has three states ("on", "off", "disabled"), where the pause screen's sound
		// toggle has two.
		var sound = Build.Button<UIStateToggleBtn>("SoundButton", title, script, "SoundClick", -12, -7);
		sound.states = new[] { "on", "off", "disabled" };
		Build.LabeledButton("PlayButton", title, script, "PlayClick", "Play", 0, -3);
		Build.LabeledButton("CreditsButton", title, script, "CreditsClick", "Credits", -6, -7);
		Build.LabeledButton("StoreButton", title, script, "StoreClick", "Store", 6, -7);
		Build.LabeledButton("MoreGamesButton", title, script, "MoreGamesClick", "More Games", 12, -7);
	}

	static void BuildCredits(GameObject credits)
	{
		var script = Build.Obj("Script", credits).AddComponent<CreditsScript>();
		Build.Label(credits, "Credits");
		Build.LabeledButton("BackButton", credits, script, "BackClick", "Back", -12, 7);
		Build.LabeledButton("FacebookButton", credits, script, "FacebookClick", "Like", -3, -7);
		Build.LabeledButton("TwitterButton", credits, script, "TwitterClick", "Follow", 3, -7);
	}

	static void BuildWorldSelect(GameObject panel)
	{
		var script = Build.Obj("Script", panel).AddComponent<WorldSelectScript>();
		Build.Obj("SpriteManager", panel).AddComponent<SpriteManager>();
		var scroll = Build.Obj("ScrollList", panel);
		// The buttons go under ScrollList/Mover/WorldsList(Clone), the same list/Mover/content
		// nesting the store's ScrollList helper builds.
		var worlds = Build.Obj("WorldsList(Clone)", Build.Obj("Mover", scroll));
		var names = new[] { StringsKeys.World01Name, StringsKeys.World01RushName, StringsKeys.World02Name, StringsKeys.World02RushName };
		for (int i = 0; i < 4; i++)
		{
			// i 0..3 gives "World01", "World01Rush", "World02", "World02Rush" at x -15, -5, 5, 15.
			// The button calls "GoTo" plus that name, and names[i] follows the same order.
			var world = "World0" + (i / 2 + 1) + (i % 2 == 1 ? "Rush" : "");
			var button = Build.Button(world, worlds, script, "GoTo" + world, i * 10 - 15, 0).gameObject;
			Build.Text("NameLabel", button).gameObject.AddComponent<AutoSetString>()._key = names[i];
			Build.Text("CompleteLabel", button);
			Build.Text("GoldenNutsLabel", button);
			Build.Sprite("GoldenNuts", button);
			Build.Sprite("Locker", button);
			Build.Obj("Battery", button).AddComponent<UIProgressBar>();
		}
		scroll.AddComponent<UIScrollList>();
		scroll.AddComponent<WorldSelectSlider>();
		Build.LabeledButton("LeftButton", panel, script, "LeftClick", "<", -14, 0);
		Build.LabeledButton("RightButton", panel, script, "RightClick", ">", 14, 0);
		Build.LabeledButton("BackButton", panel, script, "BackClick", "Back", -12, 7);
		Build.LabeledButton("RateButton", panel, script, "RateClick", "Rate", 12, 7);
	}

	static void BuildStageSelect(GameObject panel)
	{
		var script = Build.Obj("Script", panel).AddComponent<StageSelectScript>();
		Build.Obj("SpriteManager", panel).AddComponent<SpriteManager>();
		var scroll = Build.Obj("ScrollList", panel);
		var mover = Build.Obj("Mover", scroll);
		for (int i = 1; i <= 30; i++)
		{
			var n = i.ToString("00");
			// Pages of ten stages in two rows of five, 5 units apart, with each page 30 units to
			// the right. Stage 1 sits at (0, 4), stage 6 at (0, -2), stage 11 at (30, 4) and stage
			// 30 at (80, -2).
			var button = Build.Button("StageButton" + n, mover, script, "GoToStage" + n, (i - 1) % 5 * 5 + (i - 1) / 10 * 30, 4 - (i - 1) % 10 / 5 * 6).gameObject;
			// The trophy animations are added in rank order, from none to diamond.
			Build.Sprite("Trophy", button, "none", "bronze", "silver", "gold", "diamond");
			for (int g = 1; g <= 3; g++)
				Build.Sprite("StageGoldenNut0" + g, button, "on", "off");
			Build.Sprite("Locker", button);
			Build.Label(button, i.ToString(), "LevelLabel");
		}
		scroll.AddComponent<UIScrollList>();
		scroll.AddComponent<Slider>();
		Build.LabeledButton("LeftButton", panel, script, "LeftClick", "<", -14, 0);
		Build.LabeledButton("RightButton", panel, script, "RightClick", ">", 14, 0);
		Build.LabeledButton("BackButton", panel, script, "BackClick", "Back", -12, 7);
	}

	static void BuildStore(GameObject store)
	{
		var script = Build.Obj("Script", store).AddComponent<StoreScript>();
		Build.Obj("SpriteManager", store).AddComponent<SpriteManager>();
		Build.LabeledButton("BackButton", store, script, "BackClick", "Back", -12, 7);
		var top = Build.Button("TopFreeNutsButton", store, script, "FreeNutsClick", 12, 7).gameObject;
		Build.Text("NutsLabel", top);
		var bar = Build.Obj("BottomBar", store, 0, -7);
		var tabs = new[] { "Nut", "Magnet", "Shield", "Checkpoint", "Skip" };
		for (int i = 0; i < tabs.Length; i++)
		{
			// The five tab buttons are radio buttons at x -12, -6, 0, 6 and 12 on the bar at y -7.
			// Each calls its name plus "Click", such as "NutClick".
			var tab = Build.Button<UIRadioBtn>(tabs[i] + "Button", bar, script, tabs[i] + "Click", i * 6 - 12, 0).gameObject;
			Build.Label(tab, tabs[i]);
			Build.Text("QuantityLabel", tab);
		}
		var lists = Build.Obj("ScrollLists", store);
		// The nuts list has four bundles, while shield, checkpoint and skip have three each. Only
		// the nuts list gets the free-nuts banner.
		var nuts = Bundles(lists, script, "Nuts", "StoreNuts(Clone)", 4, "BuyNut{0}Click");
		Build.LabeledButton("FreeNutsBanner", nuts, script, "FreeNutsBannerClick", "Free nuts", 0, -4);
		var magnet = ScrollList(lists, "Magnet", "StoreMagnet(Clone)");
		Build.Label(magnet, "Magnet");
		Build.Obj("MagnetProgressBar", magnet).AddComponent<UIProgressBar>();
		Build.Text("PriceLabel", magnet);
		Build.LabeledButton("UpgradeButton", magnet, script, "UpgradeMagnetClick", "Upgrade");
		Bundles(lists, script, "Shield", "StoreShield(Clone)", 3, "BuyShield{0}Click");
		Bundles(lists, script, "Checkpoint", "StoreCheckpoint(Clone)", 3, "BuyCheckpoint{0}Click");
		Bundles(lists, script, "Skip", "StoreSkip(Clone)", 3, "BuySkip{0}Click");
	}

	// lists/<name>ScrollList (UIScrollList + StoreScriptSlider)/Mover/<content>; returns the content.
	static GameObject ScrollList(GameObject lists, string name, string content)
	{
		var list = Build.Obj(name + "ScrollList", lists);
		var root = Build.Obj(content, Build.Obj("Mover", list));
		list.AddComponent<UIScrollList>();
		list.AddComponent<StoreScriptSlider>();
		return root;
	}

	/// <summary>
	/// Bundle i sits at x 7i - 17 (-10, -3, 4, 11) and its Buy button calls method with i filled
	/// in, for example "BuyShield{0}Click" with i 2 gives "BuyShield2Click".
	/// </summary>
	static GameObject Bundles(GameObject lists, StoreScript script, string name, string content, int count, string method)
	{
		var root = ScrollList(lists, name, content);
		for (int i = 1; i <= count; i++)
		{
			var bundle = Build.Obj("Bundle0" + i + "Panel", root, i * 7 - 17, 0);
			Build.Text("QuantityLabel", bundle);
			Build.Text("PriceLabel", bundle);
			Build.LabeledButton("BuyButton", bundle, script, string.Format(method, i), "Buy");
		}
		return root;
	}

	// Menu (MenuScript) and its prefabs, kept under an inactive root "Prefabs" outside the panels.
	static void BuildMenuObject()
	{
		var prefabs = Build.Obj("Prefabs");
		// Set before the children are added, so the music source (playOnAwake) and the other
		// components under this root stay inactive in the hierarchy while the root is inactive.
		prefabs.active = false;
		var music = Build.Sound("MusicMenu", prefabs, 120f);
		music.loop = true;
		music.playOnAwake = true;
		music.gameObject.AddComponent<MusicMenu>();
		var callJavaCode = Build.Obj("CallJavaCode", prefabs);
		callJavaCode.AddComponent<CallJavaCode>();

		// The Menu object sits outside the inactive root, so MenuScript itself is active. Its
		// fields get the objects under the root; the last six are bare objects carrying only their
		// names.
		var script = Build.Obj("Menu").AddComponent<MenuScript>();
		script._musicMenu = music.gameObject;
		script._callJavaCode = callJavaCode;
		script._googleAnalytics = Build.Obj("GoogleAnalytics", prefabs);
		script._tapjoyPlugin = Build.Obj("TapjoyPlugin", prefabs);
		script._facebookManager = Build.Obj("FacebookManager", prefabs);
		script._iABAndroidManager = Build.Obj("IABAndroidManager", prefabs);
		script._chartBoostAndroidManager = Build.Obj("ChartBoostAndroidManager", prefabs);
		script._twitterAndroidManager = Build.Obj("TwitterAndroidManager", prefabs);
	}
}
