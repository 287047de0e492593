/*
 * Exercises the game rules directly on the managers reached through GameManager, loading the
 * gameplay scene only where objects must exist. LoadLevel selects a level, loads gameplay and runs
 * three frames. Active lists the pooled components that report themselves active. Example.NewRun
 * starts a fresh run, so a value read after it shows what was kept in saved progress rather than
 * only in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules underneath: the object pool, items and skills, unlocking, trophies, score, texts, checkpoints.
public class RulesTests : GameTest
{
	static void LoadLevel(int worldId, int level)
	{
		// The middle argument is always 1 here; worldId 2 is the rush world in these tests.
		GameplayScenes.SelectLevel(worldId, 1, level);
		Engine.LoadScene("gameplay");
		Engine.Frames(3);
	}

	static List<T> Active<T>() where T : MonoBehaviour, FrozenFramework.ReusableObject.IReusableObject<ReusableObjectType>
	{
		// IsActive is the pool's own flag, so an object still in the scene but handed back is not
		// listed.
		return Engine.Objects.Select(o => o.GetComponent<T>()).Where(c => c != null && c.IsActive).ToList();
	}

	[Fact]
	public void NextLevelReusesFreedObjectsAndDestroysTheUnusedOnes()
	{
		LoadLevel(1, 0);
		var first = Active<NormalPlatform>();
		GameManager.LevelManager.NextLevel();
		Engine.Frame();
		var second = Active<NormalPlatform>();
		// level 2 needs one platform fewer: the rest are the same objects, the spare one is destroyed
		Assert.Equal(first.Count - 1, second.Count);
		Assert.All(second, p => Assert.Contains(p, first));
		// Destroyed Unity objects compare equal to null, which is how the spare platform shows up
		// in the old list.
		Assert.Single(first, p => p == null);
		// the destroyed one is forgotten: a restart hands out only live objects
		GameManager.LevelManager.ResetLevel();
		Engine.Frame();
		// SetEquals ignores order and duplicates, so only membership after the restart is
		// compared.
		Assert.True(new HashSet<NormalPlatform>(second).SetEquals(Active<NormalPlatform>()));
	}

	[Fact]
	public void PoolFreesEachObjectOnceAndRefusesUnknownTypes()
	{
		LoadLevel(1, 0);
		var pool = GameManager.ReusableObjectsFactory;
		var nut = pool.RiseReusableObject(ReusableObjectType.Nut);
		pool.DeactivateAll();
		Assert.Empty(Active<Nut>());
		var free = pool.GetNotUsedObjects();
		Assert.Contains(nut, free); // freed though it was never activated
		// Reading the free list empties it, so a second read finds nothing.
		Assert.Empty(pool.GetNotUsedObjects());
		var next = pool.RiseReusableObject(ReusableObjectType.Nut);
		Assert.DoesNotContain(next, free); // the ones handed out are forgotten
		next.Activate();
		next.Deactivate();
		next.Deactivate(); // a second hand-back changes nothing
		// The double hand-back put the object in the free list only once. It comes back on the
		// next request, and the request after that gets a different object.
		Assert.Same(next, pool.RiseReusableObject(ReusableObjectType.Nut));
		Assert.NotSame(next, pool.RiseReusableObject(ReusableObjectType.Nut));
		// An id outside the enum has no pool and throws instead of returning an object.
		Assert.Throws<InvalidOperationException>(() => pool.RiseReusableObject((ReusableObjectType)999));
	}

	[Fact]
	public void ItemsAreKeptAndAreNotUsedWhenShort()
	{
		var shield = GameManager.ItemsManager[ItemType.Shield];
		// Use fails without spending when the stock is short, leaving the single shield. Using
		// that one then succeeds and leaves 0.
		Assert.False(shield.Use(2));
		Assert.Equal(1, shield.Quantity);
		Assert.True(shield.Use(1));
		// another Item of the same id adds to the stored count, not to a stale one
		new ItemsManager()[ItemType.Shield].Add(5);
		shield.Add(1);
		// The other manager adds 5 to the stored 0 and this one adds 1, so the total is 6.
		Assert.Equal(6, shield.Quantity);
		Example.NewRun();
		// The count survives a new run, so it is saved and not only held in memory.
		Assert.Equal(6, GameManager.ItemsManager[ItemType.Shield].Quantity);
	}

	[Fact]
	public void MagnetRadiusGrowsWithTheBoughtPointsUpToTheLast()
	{
		var magnet = GameManager.SkillsManager[SkillType.MagnetArea];
		// The base radius is 2 and each bought point adds 0.5, so two points give 3 on every nut
		// collider.
		Assert.Equal(2f, Constants.MagnetRadius);
		magnet.AddPoint();
		magnet.AddPoint();
		LoadLevel(1, 0);
		var nuts = Active<Nut>();
		Assert.NotEmpty(nuts);
		Assert.All(nuts, n => Assert.Equal(3f, n.GetComponent<SphereCollider>().radius));
		// Only five of these ten points count: the points cap at 7 and the radius at 2 + 7 × 0.5 =
		// 5.5, and the skill then has no price.
		for (int i = 0; i < 10; i++)
			magnet.AddPoint();
		Assert.Null(magnet.Price);
		Example.NewRun();
		Assert.Equal(7, GameManager.SkillsManager[SkillType.MagnetArea].Points);
		Assert.Equal(5.5f, Constants.MagnetRadius);
	}

	[Fact]
	public void LevelUnlocksWhenThePreviousIsCompletedOrSkipped()
	{
		// Level statistics are indexed by world id, then by level number starting at 1.
		var world = GameManager.LevelManager.LevelStatistics[1];
		Assert.True(world[1].IsUnlocked);
		Assert.False(world[2].IsUnlocked);
		// Skipping a level opens only the next one; level 3 waits for level 2.
		world[1].Skipped = true;
		Assert.True(world[2].IsUnlocked);
		Assert.False(world[3].IsUnlocked);
		// A best clock marks level 2 completed, which opens level 3, and the unlock still holds
		// after a new run.
		world[2].BestClock = 9000;
		Example.NewRun();
		Assert.True(GameManager.LevelManager.LevelStatistics[1][3].IsUnlocked);
		Assert.False(GameManager.LevelManager.LevelStatistics[2][2].IsUnlocked); // the rush world counts apart
	}

	[Fact]
	public void WorldUnlocksByGoldenNutsFewerOnceItsWorldIsCompletedOrByPurchase()
	{
		var worlds = GameManager.LevelManager.WorldStatistics;
		var goldenNuts = GameManager.ItemsManager[ItemType.GoldenNut];
		Assert.True(worlds[1].IsUnlocked);
		// World 2 needs 55 golden nuts: 54 held are not enough, and the 55th unlocks it.
		Assert.Equal(55, worlds[2].GoldenNutsToUnlock);
		goldenNuts.Add(54);
		Assert.False(worlds[2].IsUnlocked);
		goldenNuts.Add(1);
		Assert.True(worlds[2].IsUnlocked);
		Assert.Equal(110, worlds[3].GoldenNutsToUnlock);
		// World 3 asks 110 until every level of world 1 has a best clock, then 90. The 55 held are
		// still short, so it stays locked until Unlock is called.
		foreach (var level in GameManager.LevelManager.LevelStatistics[1].Values)
			level.BestClock = 1000;
		Assert.Equal(90, worlds[3].GoldenNutsToUnlock);
		Assert.False(worlds[3].IsUnlocked);
		worlds[3].Unlock();
		Assert.True(worlds[3].IsUnlocked);
	}

	[Fact]
	public void TrophyThresholdsAndNoneBeforeTheLevelIsCompleted()
	{
		// The thresholds are: 275 and up is diamond, 200 to 274 gold, 100 to 199 silver, 0 to 99
		// bronze, and any negative score none.
		Assert.Equal(TrophyType.Diamond, GameManager.Trophy(275));
		Assert.Equal(TrophyType.Gold, GameManager.Trophy(274));
		Assert.Equal(TrophyType.Gold, GameManager.Trophy(200));
		Assert.Equal(TrophyType.Silver, GameManager.Trophy(199));
		Assert.Equal(TrophyType.Silver, GameManager.Trophy(100));
		Assert.Equal(TrophyType.Bronze, GameManager.Trophy(99));
		Assert.Equal(TrophyType.Bronze, GameManager.Trophy(0));
		Assert.Equal(TrophyType.None, GameManager.Trophy(-1));
		var level = GameManager.LevelManager.LevelStatistics[1][1];
		// A best score alone gives no trophy. Once the level also has a best clock, the score of
		// 300 reads as diamond.
		level.BestTotalScore = 300;
		Assert.Equal(TrophyType.None, level.Trophy);
		level.BestClock = 5000;
		Assert.Equal(TrophyType.Diamond, level.Trophy);
	}

	[Fact]
	public void ScorePointsAreClampedAndOnlyBetterResultsAreKept()
	{
		GameplayScenes.SelectLevel(1, 1, 0); // agility 12 s, 2 nuts, 2 platforms
		var score = GameManager.Score;
		score.Reset();
		score.Update(1f); // the start wait counts no time
		// Only the 6 s after the ignored first update count, giving a clock of 6000.
		score.Update(6f);
		// Three nuts where the level has two still score 100. With one of its two platforms used,
		// the three parts 150, 100 and 150 add up to 400.
		for (int i = 0; i < 3; i++)
			score.CollectNut();
		score.UsePlatform();
		score.CollectGoldenNutB();
		score.EndOfLevel();
		Assert.Equal(new[] { 150, 100, 150, 400, 6000 }, new[] { score.CurrentAgility, score.CurrentNuts, score.CurrentEfficiency, score.CurrentTotalscore, score.CurrentClock });
		// The three collected nuts reach the stock (500 + 3), and golden nut B adds one golden
		// nut.
		Assert.Equal(503, GameManager.ItemsManager[ItemType.Nut].Quantity);
		Assert.Equal(1, GameManager.ItemsManager[ItemType.GoldenNut].Quantity);

		score.Reset();
		score.Update(1f);
		score.Update(30f);
		for (int i = 0; i < 5; i++)
			score.UsePlatform();
		// A slow run with five platforms scores 0. The saved and best results keep the first run's
		// values, and the golden nut count stays at 1.
		score.EndOfLevel();
		Assert.Equal(0, score.CurrentTotalscore);
		Assert.Equal(400, score.SavedTotalscore);
		Assert.True(score.SavedGoldenNutB);
		var best = GameManager.LevelManager.LevelStatistic;
		Assert.Equal(new[] { 150, 100, 150, 400, 6000 }, new[] { best.BestAgility, best.BestNuts, best.BestEfficiency, best.BestTotalScore, best.BestClock });
		Assert.Equal(1, GameManager.ItemsManager[ItemType.GoldenNut].Quantity);
	}

	[Fact]
	public void EveryTextExistsAndTakesTheArgumentsItsCallersPass()
	{
		// Lists how many format arguments the callers pass for each key that takes any.
		var args = new Dictionary<StringsKeys, int>
		{
			{ StringsKeys.WorldUnlockContent, 3 }, { StringsKeys.WorldUnlockContent2, 2 }, { StringsKeys.LevelUnlockContent, 2 },
			{ StringsKeys.LevelUnlockUseSkipsContent, 1 }, { StringsKeys.NotEnoughSkipsContent, 3 }, { StringsKeys.NotEnoughSkipsContent2, 2 },
			{ StringsKeys.PurchaseSuccededContent, 1 }, { StringsKeys.ConsecutiveBonusContent, 2 }, { StringsKeys.YouReceivedNutsContent, 1 },
			{ StringsKeys.TapjoyPrizeContent, 1 }, { StringsKeys.SocialNetworkStageClear, 6 },
		};
		var table = File.ReadAllLines(Path.Combine(Application.dataPath, "Resources", "Strings", "English.txt"));
		foreach (StringsKeys key in Enum.GetValues(typeof(StringsKeys)))
		{
			// Each key must start a line of the English table as "key=". A line without '=' yields
			// an empty prefix, which matches no key.
			Assert.Contains(key + "=", table.Select(l => l.Substring(0, l.IndexOf('=') + 1)));
			var text = Strings.Get(key);
			int n;
			// Keys missing from the table take no arguments, because TryGetValue leaves n at 0.
			args.TryGetValue(key, out n);
			var values = Enumerable.Range(0, n).Select(i => (object)("<" + i + ">")).ToArray();
			var formatted = string.Format(text, values);
			// string.Format throws if the text uses an index past the placeholders passed, and
			// this check fails if the text leaves one out.
			Assert.All(values, v => Assert.Contains((string)v, formatted));
		}
	}

	[Fact]
	public void CheckpointBringsThePlayerAndTheClockBackAndIsNotSavedWithoutItems()
	{
		// Sixty frames let the player move before the checkpoint is saved.
		LoadLevel(1, 0);
		Engine.Frames(60);
		var saved = Player.transform.position;
		var time = GameManager.Score.TimeSpent;
		Run("click MenusCamera/HUD/CheckPointButton"); // saves, then runs a frame
		Assert.True(GameManager.CheckPoint.HaveCheckPoint);
		Assert.Equal(saved, GameManager.CheckPointFlag.transform.position);
		Engine.Frames(60);
		Assert.NotEqual(saved, Player.transform.position);
		Run("click MenusCamera/HUD/CheckPointButton"); // none left
		Assert.True(Saw("sound: FX_PurchaseFail"));
		// The one checkpoint held was spent on the first click. The refused second click leaves
		// that first checkpoint in place.
		Assert.Equal(0, GameManager.ItemsManager[ItemType.Checkpoint].Quantity);
		// Dying then restores both the saved position and the clock as it was when saved.
		Player.Die();
		Assert.Equal(saved, Player.transform.position);
		Assert.Equal(time, GameManager.Score.TimeSpent);
		Assert.True(Saw("sound: FX_Checkpoint2"));
	}

	[Fact]
	public void DeathWithoutCheckpointRestartsOrAsksInRushOrEndsTheRush()
	{
		LoadLevel(1, 0);
		var start = Player.transform.position;
		Engine.Frames(90);
		// The player has moved more than one unit, so the return checked below is a real reset.
		Assert.True(Vector3.Distance(start, Player.transform.position) > 1);
		Player.Die();
		// Without a checkpoint, a death in world 1 restarts the level: the player is back within
		// 0.1 of the start and the clock is at 0.
		Assert.True(Vector3.Distance(start, Player.transform.position) < 0.1f);
		Assert.Equal(0f, GameManager.Score.TimeSpent);

		LoadLevel(2, 0);
		// In the rush world a death asks instead, and sixty frames let the pop-up in.
		Player.Die();
		Engine.Frames(60);
		Run("click Popup/RightButton"); // "Yes": use the one checkpoint and restart
		Assert.Equal(0, GameManager.ItemsManager[ItemType.Checkpoint].Quantity);
		Assert.Equal("gameplay", Application.loadedLevelName);
		// With no checkpoint left, the next death ends the rush and goes to the loading scene.
		Player.Die();
		Engine.Frame();
		Assert.Equal("loading", Application.loadedLevelName);
	}
}
