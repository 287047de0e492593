// The "gameplay" scene built in code: just the objects and components the
// gameplay scripts look up by name, buttons wired to the methods their names give, and the GameManager
// with every prefab. The level itself comes from the level file LevelManager.Do reads.
using UnityEngine;

public static class GameplayScenes
{
	public static void Register()
	{
		Engine.RegisterScene("gameplay", BuildGameplay);
		EditorScenes.Register();
	}

	// What the world and stage select do before loading the gameplay (worldId 1..4, package 1..2,
	// level 0..29).
	public static void SelectLevel(int worldId, int package, int level)
	{
		GameManager.LevelManager.WorldId = worldId;
		GameManager.LevelManager.SelectedPackage = package;
		GameManager.LevelManager.SelectedLevel = level;
	}

	static void BuildGameplay()
	{
		// A "load gameplay" without a stage chosen in the menu plays world 1, level 1.
		if (GameManager.LevelManager.SelectedLevel < 0)
			SelectLevel(1, 1, 0);

		// First, so that its Start (which initialises the HUD) runs before the other scripts' Start.
		var manager = Build.Obj("GameManager").AddComponent<GameManager>();
		Prefabs.Fill(manager, Prefabs.Create());

		var mainCamera = Build.Obj("Main Camera", null, 0, 0, -10);
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>().orthographicSize = 10;
		mainCamera.AddComponent<CameraFollow>();

		foreach (var name in new[] { "GamePlaySpriteManager", "GamePlayBackgroundSpriteManager", "GamePlayFrontgroundSpriteManager", "GamePlayWallBackgroundSpriteManager" })
			Build.Obj(name).AddComponent<SpriteManager>();

		// The UI camera: HUD, pause screen and level-clear panel. A point one unit in front of it is
		// at z 0, where the HUD puts its buttons (HUD.IsGameTouch compares the two).
		var menusCamera = Build.Obj("MenusCamera", null, 0, 0, -1);
		var uiCamera = menusCamera.AddComponent<Camera>();
		uiCamera.orthographicSize = 10;
		BuildHud(menusCamera);
		BuildPause(menusCamera);
		BuildLevelClear(menusCamera);
		Build.Layer(menusCamera, Build.UiLayer);

		var popupCamera = Build.Popup(Build.Obj("Popup"));
		var ui = Build.Obj("UIManager").AddComponent<UIManager>();
		ui.uiCameras = new EZCameraSettings[] { Build.CameraSettings(popupCamera, Build.PopupLayer), Build.CameraSettings(uiCamera, Build.UiLayer) };

		BuildSounds();
		BuildMusic();

		Build.Obj("WallBackgroundManager").AddComponent<WallBackgroundManager>();
		var feeling = Build.Sprite("HedgehogFeeling", null);
		feeling.SetSize(2, 2);
		feeling.Hide(true);
		for (int i = 1; i <= 3; i++)
			Anims(Build.Obj("Hedgehog" + i, feeling.gameObject), "idle0*", "idle1*", "happy*", "sad*");
		feeling.gameObject.AddComponent<HedgehogFeeling>();
		Build.Sprite("CheckPointFlag", null).Hide(true);
	}

	// Looping animations (names ending in *) or 0.5 s ones.
	static PackedSprite Anims(GameObject go, params string[] anims)
	{
		var sprite = go.AddComponent<PackedSprite>();
		foreach (var anim in anims)
			sprite.AddAnim(anim.TrimEnd('*'), anim.EndsWith("*"));
		return sprite;
	}

	// The HUD under the UI camera; HUD.Init moves its buttons to the left edge of the screen.
	static void BuildHud(GameObject menusCamera)
	{
		var hud = Build.Obj("HUD", menusCamera).AddComponent<HUD>();
		var go = hud.gameObject;
		Build.LabeledButton("PauseButton", go, hud, "PauseClick", "Pause", 0, 8.5f);
		Build.LabeledButton("RestartButton", go, hud, "RestartClick", "Restart", 0, 8.5f);
		Build.Label(Build.LabeledButton("CheckPointButton", go, hud, "CheckPointClick", "Checkpoint", 0, -8.5f).gameObject, "", "CheckpointLabel");
		Build.Label(Build.LabeledButton("ShieldButton", go, hud, "ShieldClick", "Shield", 0, -8.5f).gameObject, "", "ShieldLabel");
	}

	static void BuildPause(GameObject menusCamera)
	{
		var hud = menusCamera.transform.FindChild("HUD").GetComponent<HUD>();
		var pause = Build.Obj("Pause", menusCamera);
		var left = Build.Obj("LeftPanel", pause);
		var sound = Build.Button<UIStateToggleBtn>("SoundButton", left, hud, "SoundClick");
		sound.states = new[] { "on", "off" };
		Build.Label(sound.gameObject, "Sound");
		Build.Label(Build.LabeledButton("SkipButton", left, hud, "SkipClick", "Skip").gameObject, "", "SkipLabel");
		Build.LabeledButton("MenuButton", left, hud, "MenuClick", "Menu");
		var main = Build.Obj("MainPanel", pause);
		Build.Label(main, "", "LevelLabel");
		Build.LabeledButton("ResumeButton", main, hud, "ResumeClick", "Resume");
		// Ad banners (two ads each) with their badges; a tap on a banner opens its ad.
		foreach (var side in new[] { "Left", "Right" })
		{
			var banner = Anims(Build.Obj(side + "Banner", pause), "swamp*", "soccer*");
			banner.SetSize(4, 2);
			Anims(Build.Obj(side + "Badge", banner.gameObject), "google_en*", "google_br*");
			Anims(Build.Obj(side + "WebBadge", banner.gameObject), "idle*");
			Build.Button("Button", banner.gameObject, hud, side + "BannerClick");
		}
	}

	// The level-clear panel: active at load, so that LevelClearScript.Start registers it (and then
	// hides the panel).
	static void BuildLevelClear(GameObject menusCamera)
	{
		var panel = Build.Obj("LevelClear", menusCamera);
		var script = Build.Obj("Script", panel).AddComponent<LevelClearScript>();
		Build.Label(panel, "Level clear!", "TitleLabel");
		var left = Build.Obj("LeftPanel", panel);
		foreach (var name in new[] { "NutsLabel", "TimeLabel", "PlatformsLabel", "TotalLabel", "BestTotalLabel" })
			Build.Text(name, left);
		Anims(Build.Obj("TotalScoreEffect", left), "effect");
		var right = Build.Obj("RightPanel", panel);
		Build.Text("ClockLabel", right);
		Build.Text("BestClockLabel", right);
		foreach (var name in new[] { "GoldenNutA", "GoldenNutB", "GoldenNutC" })
			Anims(Build.Obj(name, right), "on*", "off*");
		Anims(Build.Obj("Trophy", right), "bronze*", "silver*", "gold*", "diamond*");
		Anims(Build.Obj("ClockEffect", right), "effect");
		Build.LabeledButton("NextButton", panel, script, "NextEvent", "Next");
		Build.LabeledButton("ReplayButton", panel, script, "ReplayEvent", "Replay");
		Build.LabeledButton("MenuButton", panel, script, "MenuEvent", "Menu");
		Build.LabeledButton("TwitterButton", panel, script, "TwitterEvent", "Twitter");
		Build.LabeledButton("FacebookButton", panel, script, "FacebookEvent", "Facebook");
	}

	// An effect: an AudioSource and the DefaultFX that plays its one clip.
	static void Fx(string name, float length = 0.5f)
	{
		var source = Build.Sound(name, null, length);
		source.gameObject.AddComponent<DefaultFX>()._fxs = new AudioClip[] { source.clip };
	}

	static void BuildSounds()
	{
		foreach (var name in new[] { "Toin", "Jump", "Choque", "Speed", "Explosion", "Power", "Teleport", "TNT_Explosion",
			"Wait", "Bridge", "Door", "Trap", "GravitySwitch", "WallWalk", "ShieldOn", "ShieldOff", "ShieldDamage",
			"Checkpoint", "Checkpoint2", "Record_Points", "Record_Time", "X1", "X2_Damage", "X2_Horn", "X2_LethalDamage",
			"X2_Saw", "X2_Haha", "Nuts", "X3_BeamAlert", "X3_BeamFire", "X3_MissileAlert", "X3_MissileExplosion",
			"X3_MissileFire", "X3_Death", "X3_Damage", "X3_Speak" })
			Fx("FX_" + name);
		Fx("FX_TNT_Timer", 2);
		Fx("FX_LevelCleared", 2);
		Fx("FX_Count", 1);
		Fx("FX_Hedgehog_Happy", 1.5f);
		Fx("FX_Hedgehog_Sad", 1.5f);

		var shock = Build.Sound("FX_ShockArea", null, 2);
		shock.loop = true;
		shock.gameObject.AddComponent<FX_ShockArea>();
		var saw = Build.Sound("FX_SawArea", null, 2);
		saw.loop = true;
		saw.gameObject.AddComponent<FX_SawArea>()._audioClip = saw.clip;

		foreach (var name in new[] { "FX_ButtonBackward", "FX_ButtonForward", "FX_Purchase", "FX_PurchaseFail" })
			Build.Sound(name, null, 0.5f);
	}

	static void BuildMusic()
	{
		// The menu's music is kept from the menu (DontDestroyOnLoad); a gameplay loaded first makes it.
		if (GameObject.Find("MusicMenu") == null)
		{
			var menu = Build.Sound("MusicMenu", null, 120);
			menu.loop = true;
			menu.gameObject.AddComponent<MusicMenu>();
		}
		var gameplay = Build.Sound("MusicGamePlay", null, 120);
		gameplay.loop = true;
		gameplay.gameObject.AddComponent<MusicGamePlay>();
		var boss = Build.Obj("MusicBoss");
		Build.Sound("Intro", boss, 5);
		Build.Sound("Music", boss, 120).loop = true;
		boss.AddComponent<MusicBoss>();
	}
}
