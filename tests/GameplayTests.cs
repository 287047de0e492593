using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using FrozenFramework.Patterns;
using UnityEngine;
using Xunit;

// Gameplay, played with touch/release and frames through the example's scenes on the
// shipped level files. Levels are numbered as the stage select shows them (1..30).
public class GameplayTests : GameTest
{
	const string Hud = "MenusCamera/HUD/";
	const string World = "PanelManager/WorldSelect/ScrollList/Mover/WorldsList(Clone)/";
	int _mark;

	static Vector3 Velocity
	{
		get { return Player.rigidbody.velocity; }
	}

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static string Anim(GameObject go)
	{
		var anim = go.GetComponent<PackedSprite>().GetCurAnim();
		return anim == null ? "" : anim.name;
	}

	static int Quantity(ItemType item)
	{
		return GameManager.ItemsManager[item].Quantity;
	}

	static List<Nut> Nuts()
	{
		return Engine.Objects.Select(o => o.GetComponent<Nut>()).Where(n => n != null && n.IsActive).OrderBy(n => n.transform.position.x).ToList();
	}

	static bool Alive
	{
		get { return Player.MyActionState == Player.ActionState.NotDie; }
	}

	// Runs until the player touches the named platform (its power is armed then).
	static void OnPlatform(string name)
	{
		Until(() => Player.LastActivePlatform != null && Player.LastActivePlatform.name == name);
	}

	static void ToX(float x)
	{
		Until(() => Pos.x >= x);
	}

	// Sounds heard from here on.
	void Mark()
	{
		_mark = Printed.Count;
	}

	int Heard(string sound)
	{
		return Printed.Skip(_mark).Count(p => p == "sound: " + sound);
	}

	[Fact]
	public void LevelStartsFromTheStageSelectPlacedFromItsFileLockedThenRunsRightWithItsMusic()
	{
		PlayerPrefs.SetInt("BestClock_1_1_29", 9000);
		Run("load menu", "frames 3", "click PanelManager/Title/PlayButton", "click " + World + "World01",
			"click PanelManager/StageSelect/ScrollList/Mover/StageButton30", "frames 3");
		Assert.Equal(new[] { "scene: menu", "scene: loading", "scene: gameplay" }, Printed.Where(p => p.StartsWith("scene: ")));
		Assert.True(Engine.FindPath(Hud + "PauseButton").activeInHierarchy);
		// every platform of the level file stands where the file says; the bounds are its extremes (and
		// the origin) +- 5
		var level = GameManager.LevelManager.Packages[1].Levels[29];
		var file = ((IList<IMemento>)new BinaryFormatter().Deserialize(new MemoryStream(level.Bytes))).Cast<BasicMemento>().Where(m => !(m is DefaultEnvironmentMemento)).ToList();
		foreach (var m in file.Where(m => m.Name.EndsWith("Platform")))
			Assert.Contains(Engine.Objects, o => o.activeInHierarchy && o.name == m.Name && o.transform.position == new Vector3(m.X, m.Y, m.Z));
		Assert.Equal(new[] { Math.Max(0, file.Max(m => m.Y)) + 5, Math.Min(0, file.Min(m => m.Y)) - 5, Math.Min(0, file.Min(m => m.X)) - 5, Math.Max(0, file.Max(m => m.X)) + 5 },
			new[] { GameManager.LevelTop, GameManager.LevelBottom, GameManager.LevelLeft, GameManager.LevelRight });
		Assert.Equal(Pos.x, Camera.mainCamera.transform.position.x, 1);
		Assert.True(Saw("sound: Intro")); // boss music on level 30
		Assert.False(Saw("sound: MusicGamePlay"));

		// held 0.7 s, even with a tap
		var start = Pos;
		Assert.True(GameManager.IsLocked);
		Run("touch", "release", "frames 36");
		Assert.Equal(start, Pos);
		Run("frames 30");
		Assert.Equal(6f, Velocity.x, 2);
		Assert.True(Pos.x > start.x + 1);

		Mark();
		Play(3, 20);
		Assert.Equal(1, Heard("Intro"));
		Play(3, 1);
		Assert.Equal(1, Heard("MusicGamePlay"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayerKeepsItsRunningSpeedAndTurnsAtAWall()
	{
		Play(1, 5);
		Run("frames 70");
		Mark();
		Run("touch", "release", "frames 20"); // a tap on the plain floor: nothing armed
		Assert.Equal(6f, Velocity.x, 2);
		Assert.Equal(DirectionType.Right, Player.DirectionType);
		Assert.DoesNotContain(Printed.Skip(_mark), p => p.StartsWith("sound: FX_") && p != "sound: FX_Nuts");
		OnPlatform("DirectionSwitchPlatform");
		Run("touch", "release");
		Assert.Equal(-6f, Velocity.x, 2);
		Until(() => Player.DirectionType == DirectionType.Right); // the wall at the start of the floor
		Assert.Equal(1, Heard("FX_Toin"));
		Assert.InRange(Pos.x, -1.6f, -1.3f);
		Run("frames 30");
		Assert.Equal(6f, Velocity.x, 2);
		Until(() => GameManager.IsLevelClear);

		Play(1, 19); // no tap on the wall walk: it is only a wall
		Mark();
		Until(() => Heard("FX_Toin") == 1);
		Assert.Equal(DirectionType.Left, Player.DirectionType);
		Assert.Equal(-6f, Velocity.x, 2);
	}

	[Fact]
	public void PlatformPowersAreArmedByTouchAndUsedWhileTheFingerIsDown()
	{
		Play(3, 1);
		OnPlatform("JumpPlatform");
		Engine.MousePosition = new Vector3(45, 444, 0); // on the HUD's pause button: not a game touch
		Run("touch", "release");
		Engine.MousePosition = new Vector3(400, 240, 0);
		Assert.Equal(0f, Velocity.y);
		Mark();
		Run("touch", "release");
		Assert.Equal(17.4f, Velocity.y, 0);
		OnPlatform("DoubleJumpPlatform");
		Run("touch", "frames 25", "release");
		Assert.True(Velocity.y > 12); // jumped again in the air
		Until(() => Velocity.y < 0);
		Assert.True(Pos.y > 10);

		Play(3, 2);
		OnPlatform("SpeedPlatform");
		Run("touch", "release");
		Assert.Equal(16f, Velocity.x, 0);
		OnPlatform("BrakePlatform");
		Run("touch", "release");
		Assert.Equal(6f, Velocity.x, 2);

		Play(1, 6);
		OnPlatform("GravitySwitchPlatform");
		Run("touch", "release", "frames 20");
		Assert.Equal(new Vector3(0, 26, 0), Physics.gravity); // falls up
		Assert.True(Pos.y > 2);

		Play(1, 7);
		OnPlatform("TrapPlatform");
		Run("touch", "release");
		Assert.False(Find<Collider>("TrapPlatform").enabled);
		Assert.Equal("break", Anim(GameObject.Find("TrapPlatform")));
		Run("frames 30");
		Assert.True(Pos.y < 0);

		Play(1, 9);
		OnPlatform("Bridge1Trigger");
		Assert.False(Find<Collider>("Bridge1").enabled);
		Run("touch", "release");
		Assert.True(Find<Collider>("Bridge1").enabled);

		Play(1, 21);
		OnPlatform("Door1Trigger");
		Run("touch", "release");
		Assert.False(Find<Collider>("Door1").enabled);
		Assert.Equal("open", Anim(GameObject.Find("Door1")));

		Play(1, 11);
		OnPlatform("TeleportA");
		ToX(8);
		var from = Pos.x;
		Run("touch", "frames 1"); // used in the next physics step
		Assert.Equal(from + 8.2f, Pos.x, 1); // to TeleportB, 8 further on
		Run("frames 20", "release"); // held on arrival: no way back
		Assert.True(Pos.x > from + 10);

		Play(1, 12);
		OnPlatform("WaitPlatform");
		Run("touch", "frames 1");
		var at = Pos;
		Run("frames 30"); // stopped while held
		Assert.Equal(at.x, Pos.x, 2);
		Run("release", "frames 2");
		Assert.True(Velocity.y > 10);

		Play(1, 19);
		OnPlatform("WallWalkPlatform");
		Run("touch");
		Until(() => Physics.gravity.x > 0); // on the wall, walking up
		Assert.Equal(6f, Velocity.y, 2);
		Run("release");
		Until(() => Physics.gravity.y < 0); // over its top
		Assert.True(Pos.y > 4.5f);
		Until(() => GameManager.IsLevelClear);

		Play(1, 13);
		OnPlatform("BoostPlatform"); // acts on touch
		Run("frames 1");
		Assert.Equal(16f, Velocity.x, 0);

		Play(1, 14);
		OnPlatform("JumpPlatform");
		ToX(11); // on the neutral platform after it: the jump stays armed
		Run("touch", "release");
		Assert.True(Velocity.y > 15);
		Play(1, 14);
		OnPlatform("TNTPlatform");
		ToX(19); // on the neutral platform after it: the TNT is no longer armed
		Mark();
		Run("touch", "release");
		Assert.Equal(0, Heard("FX_TNT_Explosion"));
		Play(1, 14);
		OnPlatform("TNTPlatform");
		Run("touch", "release");
		Assert.Equal(1, Heard("FX_TNT_Explosion"));
		Assert.Equal(Player.ActionState.DieByTNT, Player.MyActionState);

		foreach (var level in new[] { 10, 15, 22 }) // spikes, spiked ball, small spiked ball
		{
			Play(1, level);
			Mark();
			Until(() => Player.MyActionState == Player.ActionState.ShockPlatform);
			Assert.Equal(1, Heard("FX_Choque"));
		}
		Assert.All(new[] { "Speed", "GravitySwitch", "Trap", "Bridge", "Door", "Teleport", "Wait", "WallWalk" }, s => Assert.Contains("sound: FX_" + s, Printed));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MagnetPullsNutsInAndCountsThemAndGoldenNutsAreKeptForTheLevel()
	{
		Play(1, 1);
		var nuts = Nuts();
		Assert.Equal(new[] { "Nut", "GoldenNutA", "Nut", "GoldenNutB", "Nut", "GoldenNutC" }, nuts.Select(n => n.name));
		nuts[2].name = "Nut2"; // a plain nut named otherwise in its level file counts all the same
		var first = nuts[0].transform;
		var at = first.position;
		Until(() => first.position != at);
		Assert.True(Vector3.Distance(first.position, Pos) < Vector3.Distance(at, Pos)); // pulled in
		Mark();
		Until(() => !nuts[0].IsActive);
		Assert.Equal(1, Heard("FX_Nuts"));
		Until(() => GameManager.IsLevelClear);
		Assert.Equal(503, Quantity(ItemType.Nut));
		Assert.Equal(3, Quantity(ItemType.GoldenNut));
		var level = GameManager.LevelManager.LevelStatistic;
		Assert.True(level.GoldenNutA && level.GoldenNutB && level.GoldenNutC);

		// played again: the golden nuts show as kept and count no more
		Run("click MenusCamera/LevelClear/ReplayButton", "frames 1");
		Assert.Equal(new[] { "idle", "inv", "idle", "inv", "idle", "inv" }, Nuts().Select(n => Anim(n.gameObject)));
		Until(() => GameManager.IsLevelClear);
		Assert.Equal(506, Quantity(ItemType.Nut));
		Assert.Equal(3, Quantity(ItemType.GoldenNut));

		Play(3, 1);
		Until(() => GameManager.IsLevelClear);
		Assert.Equal(509, Quantity(ItemType.Nut));
		Assert.Equal(6, Quantity(ItemType.GoldenNut));
	}

	[Fact]
	public void ShockOrFallEndsInTheExplosionThenTheLevelRestartsOrTheCheckpointComesBack()
	{
		Play(1, 10);
		Mark();
		Until(() => Player.MyActionState == Player.ActionState.ShockPlatform);
		Run("touch", "release"); // a tap while dying changes nothing
		Until(() => Heard("FX_Explosion") == 1);
		Until(() => Alive);
		Assert.True(Pos.x < 0.5f); // the level again, from its start lock
		Run("frames 1");
		Assert.True(GameManager.IsLocked);
		Assert.Equal(0f, GameManager.Score.TimeSpent);

		Play(1, 7); // through the broken trap, out of the bottom
		OnPlatform("TrapPlatform");
		Run("touch", "release");
		Until(() => Player.MyActionState == Player.ActionState.DieByFall);
		Assert.True(Pos.y < GameManager.LevelBottom);
		Until(() => Alive);
		Assert.True(Pos.x < 0.5f);

		Play(1, 10); // with a checkpoint saved on the way
		ToX(4);
		var saved = Pos;
		Run("click " + Hud + "CheckPointButton");
		Until(() => !Alive);
		Until(() => Alive);
		Run("frames 1");
		Assert.InRange(Pos.x, saved.x, saved.x + 0.2f); // one step, then held by the lock
		Assert.True(GameManager.IsLocked);
		Assert.True(Saw("sound: FX_Checkpoint2"));
	}

	[Fact]
	public void RushWorldGoesStraightOnAndADeathAsksForACheckpointItemOrEndsTheRun()
	{
		PlayerPrefs.SetInt("WorldUnlocked_2_1", 1);
		Run("load menu", "frames 3", "click PanelManager/Title/PlayButton", "click " + World + "World01Rush", "frames 3");
		Run("click " + Hud + "RestartButton"); // no restarts in a rush
		Assert.Contains("error: " + Hud + "RestartButton is inactive", Printed);
		Until(() => GameManager.LevelManager.SelectedLevel == 1);
		Assert.True(Saw("sound: FX_LevelCleared"));
		Assert.False(GameManager.IsLevelClear); // no tally between rush levels
		Assert.True(Pos.x < 0.5f);

		Play(2, 10);
		Until(() => GameManager.PopupScript.State != PopupScript.PopupState.Hide, 300);
		Assert.Equal(Strings.Get(StringsKeys.UseCheckpointRushTitle), Engine.FindPath("Popup/TitleLabel").GetComponent<SpriteText>().Text);
		Mark();
		Run("frames 60", "click Popup/LeftButton", "frames 5"); // "No"
		Assert.Equal(new[] { "scene: loading", "scene: menu" }, Printed.Skip(_mark).Where(p => p.StartsWith("scene: ")));
		Assert.Equal(1, Quantity(ItemType.Checkpoint));

		GameManager.ItemsManager[ItemType.Checkpoint].Use(1); // none left: straight back to the menu
		Play(2, 10);
		var asked = false;
		Until(() =>
		{
			asked |= GameManager.PopupScript != null && GameManager.PopupScript.State != PopupScript.PopupState.Hide;
			return Application.loadedLevelName == "menu";
		}, 400);
		Assert.False(asked);
	}

	[Fact]
	public void TutorialTriggerPausesTheGameAndShowsTheTipsOneTapAtATimeThenCloses()
	{
		Play(1, 2);
		Until(() => GameManager.IsTutorialTip);
		Assert.Equal(0f, Time.timeScale);
		var text = Engine.Objects.Single(o => o.activeInHierarchy && o.GetComponent<Tutorial>() != null).transform.FindChild("Text").GetComponent<SpriteText>();
		Run("touch", "release"); // while it opens: ignored
		Assert.Equal("", text.Text);
		Run("frames 50");
		Assert.Equal(Strings.Get(StringsKeys.TutorialTap), text.Text);
		var at = Pos;
		Run("touch", "release", "frames 20");
		Assert.Equal(Strings.Get(StringsKeys.TutorialJump), text.Text);
		Assert.Equal(at, Pos);
		Run("touch", "release");
		Until(() => !GameManager.IsTutorialTip);
		Assert.Equal(1f, Time.timeScale);
		Run("frames 30");
		Assert.True(Pos.x > at.x + 2);

		Play(2, 2); // the same level in the rush world: no tips
		ToX(8);
		Assert.False(GameManager.IsTutorialTip);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PlayerWalksIntoTheJailCutsItAndWinsThenTheLevelClearShows()
	{
		foreach (var level in new[] { 6, 5 })
		{
			Play(1, level);
			var vortex = GameObject.Find("Vortex");
			var anims = new List<string>();
			Until(() =>
			{
				anims.Add(Anim(Player.gameObject) + "/" + Anim(vortex));
				if (Player.MyActionState == Player.ActionState.ReachHedgehog)
					Run("touch", "release"); // a tap on the way in: nothing to use
				return GameManager.IsLevelClear;
			});
			var expected = level == 6 ? new[] { "walk/idle", "cut/idle", "win/unlock", "winAfter/unlock" } : new[] { "walk/", "win/", "winAfter/" };
			Assert.Equal(expected, anims.Distinct());
			Assert.True(Engine.FindPath("MenusCamera/LevelClear/NextButton").activeInHierarchy);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NextLevelGoesOnAndThroughLoadingAfterWorld1Level6World3Level14AndLevel30()
	{
		Play(1, 5);
		Until(() => GameManager.IsLevelClear);
		Mark();
		Run("click MenusCamera/LevelClear/NextButton", "frames 3");
		Assert.Equal(new[] { "scene: loading", "scene: gameplay" }, Printed.Skip(_mark).Where(p => p.StartsWith("scene: ")));
		Assert.Equal(5, GameManager.LevelManager.SelectedLevel);
		Until(() => GameManager.IsLevelClear);
		Run("click MenusCamera/LevelClear/ReplayButton", "frames 1"); // the same level again
		Assert.Equal(5, GameManager.LevelManager.SelectedLevel);
		Assert.True(Pos.x < 0.5f);
		Until(() => GameManager.IsLevelClear);
		Mark();
		Run("click MenusCamera/LevelClear/NextButton", "frames 3"); // level 7 follows in place
		Assert.DoesNotContain(Printed.Skip(_mark), p => p.StartsWith("scene: "));
		Assert.Equal(6, GameManager.LevelManager.SelectedLevel);
		Assert.True(Pos.x < 0.5f);

		GameManager.ItemsManager[ItemType.Skip].Add(2); // moving on by the pause screen's skip
		foreach (var level in new[] { 13, 30 })
		{
			Play(level == 13 ? 3 : 1, level);
			Mark();
			Run("click " + Hud + "PauseButton", "click MenusCamera/Pause/LeftPanel/SkipButton", "frames 3");
			Assert.Equal(level, GameManager.LevelManager.SelectedLevel);
			Assert.Equal(new[] { "scene: loading", level == 13 ? "scene: gameplay" : "scene: menu" }, Printed.Skip(_mark).Where(p => p.StartsWith("scene: ")));
		}

	}

	[Fact]
	public void CameraWallAndParallaxFollowThePlayerTheHedgehogHintShowsTheWayAndShadowsFade()
	{
		Play(1, 12);
		Run("frames 100");
		var cam = Camera.mainCamera.transform.position;
		Assert.InRange(Pos.x - cam.x, 0, 1); // eased, a little behind
		Assert.Equal(-10f, cam.z);
		var wall = GameObject.Find("WallBackgroundManager").transform.position;
		Assert.Equal(0.8f * cam.x, wall.x, 1); // 80% of the camera's way from where the level started
		var groups = Engine.Objects.Where(o => o.name.StartsWith("ParallaxGroup") && o.activeInHierarchy).ToList();
		Assert.NotEmpty(groups);
		foreach (var group in groups)
			Assert.InRange(group.transform.position.x + int.Parse(group.name.Substring(13)) / 50f * cam.x, -0.011f, 0.011f); // camera * -layer / 50, moves under 0.01 skipped

		OnPlatform("WaitPlatform"); // held there until the hedgehog calls
		Run("touch");
		Until(() => GameManager.FX_Hedgehog_Sad.IsPlaying, 6000);
		Run("frames 1");
		var hint = Find<PackedSprite>("HedgehogFeeling");
		Assert.False(hint.IsHidden());
		Assert.InRange(hint.transform.position.x, Pos.x + 5, GameObject.Find("Vortex").transform.position.x); // towards the jail
		Assert.Equal("sad", Anim(hint.transform.FindChild("Hedgehog3").gameObject)); // level 12: the third hedgehog
		Run("click " + Hud + "PauseButton", "frames 1"); // paused: no hint
		Assert.True(hint.IsHidden());
		Run("click MenusCamera/Pause/MainPanel/ResumeButton", "release");
		Until(() => !GameManager.FX_Hedgehog_Sad.IsPlaying);
		Run("frames 1");
		Assert.True(hint.IsHidden());

		Play(1, 11); // a teleport takes the camera along at once
		OnPlatform("TeleportA");
		ToX(8);
		Run("touch", "frames 1");
		Assert.InRange(Pos.x - Camera.mainCamera.transform.position.x, 0, 0.2f); // 8 units on, not eased
		Run("release");

		var shadow = (Shadow)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.Shadow);
		shadow.Activate();
		shadow.SetColor(Color.white);
		var sprite = shadow.GetComponent<PackedSprite>();
		Run("frames 60");
		Assert.InRange(sprite.Color.a, 0.05f, 0.1f);
		Assert.True(sprite.width < 1);
		Until(() => !shadow.IsActive, 1500);
		Assert.Equal(1f, sprite.width); // its size put back for the next one
	}

	// HUD.CheckPointClick refuses a checkpoint tapped while the player is dying (it would come back in that
	// state, the player frozen for good): no item is spent.
	[Fact]
	public void CheckpointTappedWhileDyingIsRefusedAndTheLevelRestarts()
	{
		Play(1, 10);
		Until(() => Player.MyActionState == Player.ActionState.ShockPlatform);
		Run("click " + Hud + "CheckPointButton");
		Assert.False(GameManager.CheckPoint.HaveCheckPoint);
		Assert.Equal(1, Quantity(ItemType.Checkpoint));
		Until(() => Alive, 120);
		Assert.True(Pos.x < 0.5f);
		Run("frames 60");
		Assert.Equal(6f, Velocity.x, 2);
	}

	// Out of the level counts along the gravity: above the top when it is flipped, past the right side when
	// a wall walk left the player falling sideways; the restart puts gravity down and the player upright.
	[Fact]
	public void FallingOutOfTheLevelFollowsTheGravityAndTheRestartPutsItBackDown()
	{
		Play(1, 6);
		OnPlatform("GravitySwitchPlatform");
		Run("touch", "release");
		Until(() => Player.MyActionState == Player.ActionState.DieByFall);
		Assert.True(Pos.y > GameManager.LevelTop);

		Play(1, 19);
		OnPlatform("WallWalkPlatform");
		Run("touch", "release"); // let go before the top of the wall: no turn there
		Until(() => Player.MyActionState == Player.ActionState.DieByFall);
		Assert.True(Pos.x > GameManager.LevelRight);
		Assert.Equal(90f, Player.transform.eulerAngles.z, 1); // turned onto the wall
		Until(() => Alive);
		Run("frames 60");
		Assert.Equal(new Vector3(0, -26, 0), Physics.gravity);
		Assert.Equal(0f, Player.transform.eulerAngles.z, 1);
		Assert.Equal(6f, Velocity.x, 2);
		Assert.Empty(Engine.Exceptions);
	}
}
