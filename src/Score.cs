/*
 * Tracks one level's run: elapsed time after a 0.7 s start delay, platforms used and nuts
 * collected, with golden nuts kept as flags. Reset starts a run, and Update advances the clock
 * while the run is active. EndOfLevel stops the run and converts the tallies into points against
 * the level's targets. It keeps the previous best values in the Saved* properties, writes the new
 * ones into the level statistic and banks the collected nuts.
 */
using UnityEngine;

public class Score
{
	private float _waitToStart = 0;
    
	private bool IsActive { get; set; }
	
	public int CurrentAgility { get; private set; }
	public int CurrentNuts { get; private set; }
	public int CurrentEfficiency { get; private set; }
	public int CurrentTotalscore { get; private set; }
	public bool CurrentGoldenNutA { get; private set; }
	public bool CurrentGoldenNutB { get; private set; }
	public bool CurrentGoldenNutC { get; private set; }
	public int CurrentClock { get; private set; }

	public int SavedAgility { get; private set; }
	public int SavedNuts { get; private set; }
	public int SavedEfficiency { get; private set; }
	public int SavedTotalscore { get; private set; }
	public bool SavedGoldenNutA { get; private set; }
	public bool SavedGoldenNutB { get; private set; }
	public bool SavedGoldenNutC { get; private set; }
	public int SavedClock { get; private set; }

	public System.TimeSpan Clock
	{
		get
		{
			// Rounds seconds to hundredths, e.g. 12.347 s becomes 12.35 s.
			return System.TimeSpan.FromSeconds(Mathf.Round(TimeSpent * 100.0f) / 100.0f);
		}
	}

	public void Update(float deltaTime)
	{
		// No time is counted during the start delay, and any remainder of the delay is not carried
		// over into TimeSpent.
		if (_waitToStart > 0)
		{
			_waitToStart -= deltaTime;
			return;
		}
        
        if (IsActive)
			TimeSpent += deltaTime;
	}

	/// <summary>
	/// Sets TimeSpent directly, without touching the start delay or the active flag.
	/// </summary>
	public void RestoreTime(float timeSpent)
	{
		this.TimeSpent = timeSpent;
	}

	private int PlatformsUsed { get; set; }
	public float TimeSpent { get; private set; }
	private int NutsCollected { get; set; }

	public void Reset()
	{
		_waitToStart = 0.7f;

		PlatformsUsed = 0;
		TimeSpent = 0;
		NutsCollected = 0;
		IsActive = true;

		CurrentGoldenNutA = false;
		CurrentGoldenNutB = false;
		CurrentGoldenNutC = false;

		// The hits label is optional; when it is found it shows the platform count, here 0.
		var hits = GameObject.Find("HitsText");
		if (hits != null)
			hits.GetComponent<GUIText>().text = PlatformsUsed.ToString();
	}

	public void CollectNut()
	{
		NutsCollected++;
	}

	public void CollectGoldenNutA()
	{
		CurrentGoldenNutA = true;
	}

	public void CollectGoldenNutB()
	{
		CurrentGoldenNutB = true;
	}

	public void CollectGoldenNutC()
	{
		CurrentGoldenNutC = true;
	}

	public void UsePlatform()
	{
		PlatformsUsed++;

		var hits = GameObject.Find("HitsText");
		if (hits != null)
			hits.GetComponent<GUIText>().text = PlatformsUsed.ToString();
	}

	public void EndOfLevel()
	{
		IsActive = false;
		
		CurrentAgility = AgilityPoints;
		CurrentNuts = NutsPoints;
		CurrentEfficiency = EfficiencyPoints;
		CurrentTotalscore = CurrentAgility + CurrentNuts + CurrentEfficiency;
		// Stored in milliseconds, e.g. 12.3456 s gives 12346.
		CurrentClock = Mathf.RoundToInt(TimeSpent * 1000.0f);

		SavedAgility = GameManager.LevelManager.LevelStatistic.BestAgility;
		SavedNuts = GameManager.LevelManager.LevelStatistic.BestNuts;
		SavedEfficiency = GameManager.LevelManager.LevelStatistic.BestEfficiency;
		SavedTotalscore = GameManager.LevelManager.LevelStatistic.BestTotalScore;
		SavedGoldenNutA = GameManager.LevelManager.LevelStatistic.GoldenNutA;
		SavedGoldenNutB = GameManager.LevelManager.LevelStatistic.GoldenNutB;
		SavedGoldenNutC = GameManager.LevelManager.LevelStatistic.GoldenNutC;
		SavedClock = GameManager.LevelManager.LevelStatistic.BestClock;

		// Overwrites the level statistic with this run's values; the earlier values survive only
		// in the Saved* properties for comparison.
		GameManager.LevelManager.LevelStatistic.BestAgility = CurrentAgility;
		GameManager.LevelManager.LevelStatistic.BestNuts = CurrentNuts;
		GameManager.LevelManager.LevelStatistic.BestEfficiency = CurrentEfficiency;
		GameManager.LevelManager.LevelStatistic.BestTotalScore = CurrentTotalscore;
		GameManager.LevelManager.LevelStatistic.GoldenNutA = CurrentGoldenNutA;
		GameManager.LevelManager.LevelStatistic.GoldenNutB = CurrentGoldenNutB;
		GameManager.LevelManager.LevelStatistic.GoldenNutC = CurrentGoldenNutC;
		GameManager.LevelManager.LevelStatistic.BestClock = CurrentClock;

		GameManager.ItemsManager[ItemType.Nut].Add(NutsCollected);
		GameManager.LogEvent(GameManager.LevelManager.Page, "Statistic", "Nuts", NutsCollected.ToString(), NutsCollected);
    }

	private int EfficiencyPoints
	{
		get
		{
			// A target platform count E gives 100 points at E uses and 0 at 2E or more; e.g. E = 5
			// with 7 used gives (10 - 7) * 100 / 5 = 60.
			int result = System.Convert.ToInt32((2 * GameManager.LevelManager.LevelStatistic.Efficiency - PlatformsUsed) * 100.0f / GameManager.LevelManager.LevelStatistic.Efficiency);

			if (result < 0)
				return 0;

			return result;
		}
	}

	private int AgilityPoints
	{
		get
		{
			// Uses the same scale for time: with a 20 s target, 25 s gives (40 - 25) * 100 / 20 =
			// 75.
			int result = System.Convert.ToInt32((2 * GameManager.LevelManager.LevelStatistic.Agility - TimeSpent) * 100.0f / GameManager.LevelManager.LevelStatistic.Agility);

			if (result < 0)
				return 0;

			return result;
		}
	}

	private int NutsPoints
	{
		get
		{
			// Percent of the level's nut count, clamped to 0..100; e.g. 7 of 10 gives 70.
			int result = System.Convert.ToInt32(NutsCollected * 100.0f / GameManager.LevelManager.LevelStatistic.Nuts);

			if (result > 100)
				return 100;
		
			if (result < 0)
				return 0;

			return result;
		}
	}
}
