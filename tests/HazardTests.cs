using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The hazards and the bosses, played with touch/release and frames through the example's
// gameplay scene on the shipped level files. Levels are numbered as the stage select shows them (1..30).
public class HazardTests : GameTest
{
	const string ShieldButton = "click MenusCamera/HUD/ShieldButton";

	static Player.ActionState State
	{
		get { return Player.MyActionState; }
	}

	static T Find<T>(string name) where T : Component
	{
		var go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<T>();
	}

	// An active pooled or instantiated script of that kind.
	static T Live<T>() where T : MonoBehaviour
	{
		return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
	}

	// A field or property of a script, private ones included.
	static object Field(object script, string name)
	{
		var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		var field = script.GetType().GetField(name, flags);
		return field != null ? field.GetValue(script) : script.GetType().GetProperty(name, flags).GetValue(script);
	}

	static string Anim(Component c)
	{
		var anim = c.GetComponent<PackedSprite>().GetCurAnim();
		return anim == null ? "" : anim.name;
	}

	static void RunTo(float x)
	{
		Assert.True(Within(() => Pos.x >= x));
	}

	static float Volume(string fx)
	{
		return GameObject.Find(fx).GetComponent<AudioSource>().volume;
	}

	[Fact]
	public void PistonShuttlesSmashesTheRunnerAndCarriesOneWhoWaitedOnItsTopWithoutTurningHim()
	{
		Play(1, 16);
		var piston = Find<Piston>("Piston");
		float low = 99, high = -99;
		Assert.True(Within(() =>
		{
			low = Math.Min(low, piston.transform.position.y);
			high = Math.Max(high, piston.transform.position.y);
			return State != Player.ActionState.NotDie;
		}));
		Assert.Equal(Player.ActionState.Smash, State); // he ran on under it as it struck
		Assert.Equal(1.5f, low, 2);
		Assert.Equal(7.5f, high, 2);
		Assert.True(Saw("sound: Piston"));
		Assert.True(Within(() => Pos.x < 1)); // smashed, he starts again
		// he waits on the Wait platform until it has struck, then jumps onto its top as it rises
		RunTo(14.5f);
		Run("touch", "frames 60", "release");
		bool onTop = false;
		Assert.True(Within(() =>
		{
			onTop |= (bool)Field(Player, "_onPistonSafe") && Pos.y > 4;
			Assert.Equal(DirectionType.Right, Player.DirectionType);
			return GameManager.IsLevelClear;
		}));
		Assert.True(onTop);
	}

	[Fact]
	public void CircularSawFallsAlongItsMarkedPathCutsTheRunnerAndSoundsLouderAsHeNears()
	{
		Play(1, 18);
		var saw = Find<CircularSaw>("CircularSaw");
		var path = ((Vector3[])Field(saw, "_sequencePositions"));
		var marks = Engine.Objects.Where(o => o.activeInHierarchy && o.name.StartsWith("CircularSawPath")).ToList();
		Assert.True(marks.Count >= 10);
		Assert.All(marks, m => Assert.Equal(path[0].x, m.transform.position.x));
		float far = 0, y = saw.transform.position.y;
		bool down = false, again = false;
		int frame = 0;
		Assert.True(Within(() =>
		{
			if (++frame == 60)
				far = Volume("FX_SawArea");
			down |= saw.transform.position.y < y - 0.05f;
			again |= saw.transform.position.y > y + 1; // from the end of its path back to the start
			y = saw.transform.position.y;
			return State != Player.ActionState.NotDie;
		}));
		Assert.True(down && again);
		Assert.True(Volume("FX_SawArea") > far + 0.3f); // it cut him: he was next to it
		Assert.Equal(Player.ActionState.DieByCircularSaw, State);
		// one who waits on the Wait platform for it to pass gets by
		Assert.True(Within(() => Pos.x < 1));
		RunTo(14.5f);
		Run("touch", "frames 40", "release");
		Assert.True(Within(() => GameManager.IsLevelClear));
	}

	[Fact]
	public void X1WalksAtTheRunnerShocksHimTurnsAtAWallAndTalksNowAndThen()
	{
		Play(1, 17);
		var x1 = Find<X1>("X1");
		var start = x1.transform.position;
		Assert.True(Within(() => State != Player.ActionState.NotDie));
		Assert.Equal(Player.ActionState.DieByX1Shock, State);
		Assert.True(x1.transform.position.x < start.x - 8);
		// one who taps on the Jump platform clears it; it walks on to the wall behind the start and turns
		Assert.True(Within(() => Pos.x < 1));
		RunTo(8.5f);
		Run("touch", "release");
		Assert.True(Within(() => x1.rigidbody.velocity.x > 0));
		Assert.True(x1.transform.position.x < 0);
		Assert.Equal(Player.ActionState.NotDie, State);
		Assert.True(Within(() => GameManager.IsLevelClear));
		// it talks (FX_X1 and the bubble) now and then while the player is near: let him run into it
		for (int tries = 0; tries < 20 && !Saw("sound: FX_X1"); tries++)
		{
			Play(1, 17);
			Within(() => State != Player.ActionState.NotDie);
		}
		Assert.True(Saw("sound: FX_X1"));
	}

	[Fact]
	public void ShockAreasHumUntilTheLevelIsClearedAndSpikedBallsSoundLouderAsThePlayerNears()
	{
		foreach (var level in new[] { 24, 25 })
		{
			Play(1, level);
			var area = Engine.Objects.First(o => o.activeInHierarchy && o.name.StartsWith("ShockArea"));
			Engine.Frames(100);
			Assert.True(area.GetComponent<AudioSource>().isPlaying);
			Assert.True(Within(() => GameManager.IsLevelClear));
			Engine.Frame();
			Assert.False(area.GetComponent<AudioSource>().isPlaying);
			Assert.False(area.activeInHierarchy);
		}
		Play(3, 25);
		Engine.Frames(60);
		float far = Volume("FX_ShockArea");
		Engine.Frames(120);
		Assert.True(Volume("FX_ShockArea") > far + 0.3f);
		Assert.True(GameObject.Find("FX_ShockArea").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void TntCountsDownWhenTouchedAndExplodesAtOnceWhenTapped()
	{
		Play(1, 23);
		var tnt = Find<TNTPlatform>("TNTPlatform");
		Assert.True(Within(() => Saw("sound: FX_TNT_Timer")));
		Assert.Equal("active", Anim(tnt));
		Engine.Frames(110);
		Assert.False(Saw("sound: FX_TNT_Explosion"));
		Assert.True(Within(() => Saw("sound: FX_TNT_Explosion"), 20));
		Assert.Equal(Player.ActionState.NotDie, State); // he was long gone
		Assert.True(Within(() => !tnt.gameObject.activeInHierarchy));
		// a tap while on it blows it up at once, with him on it
		GameManager.LevelManager.ResetLevel();
		Printed.Clear();
		RunTo(7);
		Run("touch", "release");
		Assert.True(Saw("sound: FX_TNT_Explosion"));
		Assert.Equal(Player.ActionState.DieByTNT, State);
	}

	[Fact]
	public void ShieldKnocksThePistonOffInsteadOfKillingAndPowersDownWhenItsTimeRunsOut()
	{
		Play(1, 16);
		RunTo(12);
		Run(ShieldButton);
		Assert.True(Saw("sound: FX_ShieldOn"));
		Assert.True(GameManager.IsShieldOn);
		Assert.Equal(0, GameManager.ItemsManager[ItemType.Shield].Quantity);
		var piston = Find<Piston>("Piston");
		Assert.True(Within(() => Saw("sound: FX_ShieldDamage")));
		Assert.Equal("KilledByShield", Field(piston, "State").ToString());
		Assert.True(Within(() => !piston.IsActive, 300)); // flew off
		Assert.True(Within(() => GameManager.IsLevelClear));
		Assert.True(Within(() => !GameManager.IsShieldOn));
		Assert.True(Saw("sound: FX_ShieldOff"));
		// none left: the button only sounds the failure
		GameManager.LevelManager.ResetLevel();
		Printed.Clear();
		Run(ShieldButton);
		Assert.True(Saw("sound: FX_PurchaseFail"));
		Assert.False(GameManager.IsShieldOn);
	}

	[Fact]
	public void BossX2WalksShootsThrowsLosesALifeAHitThenDiesAndThePlayerWins()
	{
		Play(1, 30);
		var boss = Find<BossX2>("BossX2");
		var walks = new HashSet<int>();
		var lives = new List<int> { boss._lives };
		bool hornGoesToTarget = false, sawThrown = false, invulnerable = false, victory = false, landed = false;
		float hornDistance = 99;
		Assert.True(Within(() =>
		{
			if (boss.IsActive)
			{
				walks.Add(boss._walkStateIndex);
				if (boss._lives != lives[lives.Count - 1])
				{
					lives.Add(boss._lives);
					invulnerable |= !boss.collider.enabled && (float)Field(boss, "_invTime") > 0.9f;
				}
			}
			var horn = Live<BossX2Horn>();
			if (horn != null)
			{
				float d = Vector3.Distance(horn.transform.position, (Vector3)Field(horn, "_shootTarget"));
				hornGoesToTarget |= d < hornDistance - 3;
				hornDistance = Math.Min(hornDistance, d);
			}
			var saw = Live<BossX2Saw>();
			sawThrown |= saw != null && Field(saw, "_myState").ToString() == "Attack" && Anim(saw) == "idle";
			victory |= State == Player.ActionState.BossVictory;
			landed |= victory && State == Player.ActionState.Win && Math.Abs(Player.rigidbody.velocity.y) < 0.06f;
			return GameManager.IsLevelClear;
		}));
		Assert.Equal(new[] { 3, 2, 1, 0 }, lives);
		Assert.True(invulnerable);
		Assert.True(walks.Count >= 5);
		Assert.True(hornGoesToTarget);
		Assert.True(Saw("sound: FX_X2_Horn"));
		Assert.True(sawThrown);
		Assert.True(Saw("sound: FX_X2_LethalDamage"));
		Assert.True(victory && landed);
		Assert.False(boss.IsActive);
		// a saw sent to a target above its saw point sets off from the saw point
		Play(1, 30);
		var point = GameObject.Find("SawPoint").transform;
		Assert.True(Within(() => Live<BossX2Saw>() != null && Vector3.Distance(Live<BossX2Saw>().transform.position, point.position) < 0.1f));
		Live<BossX2Saw>().Reset(point.position + new Vector3(10, 5, 0), BossX2Saw.Rotation.CW, 2, 1.4f);
		Engine.Frame();
		Assert.True(Vector3.Distance(Live<BossX2Saw>().transform.position, point.position) < 1);
	}

	[Fact]
	public void BossX3ChasesFiresBeamAndMissilesAndDiesOfTntExplodingUnderIt()
	{
		Play(3, 30);
		var boss = Find<BossX3>("BossX3");
		bool chased = false, damaged = false, victory = false;
		int charging = 0;
		var deaths = new HashSet<Player.ActionState>();
		// the player jumps from a Jump platform as a beam is about to fire or a missile comes near
		Assert.True(Within(() =>
		{
			if (State == Player.ActionState.NotDie)
			{
				chased |= Pos.x > 30 && boss.transform.position.x > 20 && Pos.x - boss.transform.position.x < 14;
				charging = boss.IsActive && Anim(boss) == "beamCharge" ? charging + 1 : 0;
				var missile = Live<BossX3Missile>();
				bool near = missile != null && !(bool)Field(missile, "_isExplosion") && Pos.x - missile.transform.position.x < 4;
				if ((charging > 35 || near) && Field(Player, "PlatformType").ToString() == "Jump" && Math.Abs(Player.rigidbody.velocity.y) < 0.1f)
					Run("touch", "release");
			}
			else if (State != Player.ActionState.BossVictory && State != Player.ActionState.Win)
				deaths.Add(State);
			damaged |= boss._lives < 2;
			victory |= State == Player.ActionState.BossVictory;
			return GameManager.IsLevelClear;
		}, 6000));
		Assert.True(chased);
		Assert.True(damaged);
		Assert.True(Saw("sound: FX_X3_MissileFire") && Saw("sound: FX_X3_MissileExplosion"));
		Assert.True(Saw("sound: FX_X3_Death"));
		Assert.True(victory);
		Assert.All(deaths, d => Assert.Contains(d, new[] { Player.ActionState.DieByX3Beam, Player.ActionState.DieByX3Missile }));
	}

	// The rules underneath: each hazard the shield meets goes off without harm to the player.
	[Fact]
	public void ShieldKnocksOffTheSawX1HornBossSawAndMissileInsteadOfKilling()
	{
		GameManager.ItemsManager[ItemType.Shield].Add(5);
		foreach (var level in new[] { 17, 18 })
		{
			Play(1, level);
			RunTo(12);
			Run(ShieldButton);
			MonoBehaviour hazard = level == 17 ? (MonoBehaviour)Find<X1>("X1") : Find<CircularSaw>("CircularSaw");
			Assert.True(Within(() => (bool)Field(hazard, "_killedByShield"), 300));
			Assert.True(Within(() => !hazard.gameObject.activeInHierarchy, 600)); // knocked out of the level
			Assert.True(Within(() => GameManager.IsLevelClear));
		}
		Play(3, 20);
		RunTo(26);
		Run(ShieldButton);
		Assert.True(Within(() => Engine.Objects.Any(o => o.activeInHierarchy && o.GetComponent<BossX2Horn>() != null && (bool)Field(o.GetComponent<BossX2Horn>(), "_killedByShield")), 300));
		Play(1, 30);
		Assert.True(Within(() => Live<BossX2Saw>() != null && Field(Live<BossX2Saw>(), "_myState").ToString() == "Attack"));
		Run(ShieldButton);
		Player.transform.position = Live<BossX2Saw>().transform.position;
		Engine.Frames(2);
		Assert.Equal("Follow", Field(Live<BossX2Saw>(), "_myState").ToString()); // back to the boss
		Play(3, 30);
		Assert.True(Within(() => Saw("sound: FX_X3_MissileFire")));
		Run(ShieldButton);
		Printed.Clear();
		Assert.True(Within(() => Saw("sound: FX_X3_MissileExplosion")));
		Assert.True(Saw("sound: FX_ShieldDamage"));
		Assert.Equal(Player.ActionState.NotDie, State);
	}

	// The rules underneath: touches the code guards against cost nothing.
	[Fact]
	public void HarmlessTouchesCostNothing()
	{
		// jumping into the piston's lower part as it rises: not smashed
		Play(1, 16);
		var piston = Find<Piston>("Piston");
		RunTo(14.5f);
		Run("touch", "frames 100", "release");
		bool inside = false, smashed = false;
		Within(() =>
		{
			var p = piston.transform.position;
			inside |= Math.Abs(Pos.x - p.x) < 1.4f && Pos.y - 0.5f < p.y + 0.5f && Pos.y + 0.5f > p.y - 1 && Field(piston, "State").ToString() == "Charging";
			smashed |= State == Player.ActionState.Smash;
			return GameManager.IsLevelClear || smashed;
		});
		Assert.True(inside);
		Assert.False(smashed);
		Assert.True(GameManager.IsLevelClear);
		// boss X2 touched again while it is invulnerable: no life lost
		Play(1, 30);
		var boss = Find<BossX2>("BossX2");
		Assert.True(Within(() => boss._lives == 2));
		boss.SendMessage("OnTriggerEnter", Player.collider);
		Assert.Equal(2, boss._lives);
		// boss X3 on a TNT the player set off: the countdown goes on, the blast damages it
		// (and a crate that leaves the TNT meanwhile does not take it off)
		Play(3, 30);
		Printed.Clear();
		TNTPlatform under = null;
		Assert.True(Within(() => (under = Engine.Objects.Select(o => o.GetComponent<TNTPlatform>()).FirstOrDefault(t => t != null && t.IsActive && (bool)Field(t, "_bossX3Inside"))) != null));
		var crate = new GameObject("Crate");
		crate.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 1);
		crate.AddComponent<Rigidbody>();
		crate.transform.position = under.transform.position;
		Engine.Frame();
		crate.transform.position = new Vector3(0, -100, 0);
		Assert.True(Within(() => Saw("sound: FX_TNT_Explosion")));
		Assert.Single(Printed, p => p == "sound: FX_TNT_Timer");
		Assert.Equal(1, Find<BossX3>("BossX3")._lives);
	}

	// The rules underneath: X3's missile leaves its launch and blows up on what it meets (the player
	// or the floor); its beam kills a player who stays in it as it fires. Attacks come at random: the
	// player runs on (every other try he jumps a missile from a Jump platform) until each was seen.
	[Fact]
	public void BossX3MissileBlowsUpOnThePlayerOrTheFloorAndItsBeamKillsOneWhoStays()
	{
		bool onPlayer = false, onFloor = false, beam = false;
		for (int tries = 0; tries < 12 && !(onPlayer && onFloor && beam); tries++)
		{
			Play(3, 30);
			BossX3Missile missile = null;
			Vector3 launch = Vector3.zero;
			Within(() =>
			{
				var live = Live<BossX3Missile>();
				if (live != null && live != missile && !(bool)Field(live, "_isExplosion"))
				{
					missile = live;
					launch = live.transform.position;
				}
				bool flying = missile != null && !(bool)Field(missile, "_isExplosion");
				if (tries % 2 == 1 && flying && Pos.x - missile.transform.position.x < 4 && Field(Player, "PlatformType").ToString() == "Jump")
					Run("touch", "release");
				if (missile != null && (bool)Field(missile, "_isExplosion") && missile.transform.position.x > launch.x + 3)
				{
					onPlayer |= State == Player.ActionState.DieByX3Missile;
					onFloor |= State == Player.ActionState.NotDie && missile.transform.position.y < 1.5f;
				}
				beam |= State == Player.ActionState.DieByX3Beam;
				return State != Player.ActionState.NotDie;
			}, 3000);
		}
		Assert.True(onPlayer);
		Assert.True(onFloor);
		Assert.True(beam);
	}
}
