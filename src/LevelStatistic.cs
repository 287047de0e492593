/// <summary>
/// Tracks one level's identity and the player's best results, storing each record in PlayerPrefs
/// under a key built from the record name, world, package and level number. Each record is read
/// from PlayerPrefs on first access, defaults to 0 or false, and is then cached in a nullable
/// field. Setters store only an improvement, save at once and log an event through GameManager.
/// BestClock also serves as the completion flag, so Completed, Trophy and the next level's
/// IsUnlocked all depend on it.
/// </summary>
public class LevelStatistic
{  
    /// <summary>
    /// Each field stays null until first read from PlayerPrefs; after that the getters return the
    /// cached value without reading again.
    /// </summary>
    private int? _bestAgility;
    private int? _bestNuts;
    private int? _bestEfficiency;
    private bool? _goldenNutA;
    private bool? _goldenNutB;
    private bool? _goldenNutC;
    private int? _bestTotalScore;
    private int? _bestClock;
    private bool? _skipped;
    
    public LevelStatistic(int worldId, int package, int number, float agility, int nuts, int efficiency)
    {
        WorldId = worldId;
        Package = package;
        Number = number;
        Agility = agility;
        Nuts = nuts;
        Efficiency = efficiency;
    }

    public int WorldId
            {get; private set;}
    public int Package
            {get; private set;}
    public int Number
            {get; private set;}
    public float Agility
            {get; private set;}
	public int Nuts
            {get; private set;}
    public int Efficiency
            {get; private set;}

    public int BestAgility
    {
        get
        {
            if (!_bestAgility.HasValue) _bestAgility = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestAgility), 0);
            return _bestAgility.Value; 
        }
        set
        {
            // Only a strictly higher value is stored: with 120 saved, 150 is written and 100 or
            // 120 is ignored. BestNuts, BestEfficiency and BestTotalScore follow the same rule.
            if (BestAgility < value)
            {
                GameManager.LogEvent(Page, "Statistic", "BestAgility", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestAgility), value);
                _bestAgility = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestNuts
    {
        get
        {
            if (!_bestNuts.HasValue) _bestNuts = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestNuts), 0);
            return _bestNuts.Value;
        }
        set
        {
            if (BestNuts < value)
            {
                GameManager.LogEvent(Page, "Statistic", "BestNuts", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestNuts), value);
                _bestNuts = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestEfficiency
    {
        get
        {
            if (!_bestEfficiency.HasValue) _bestEfficiency = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestEfficiency), 0);
            return _bestEfficiency.Value;
        }
        set
        {
            if (BestEfficiency < value)
            {
                GameManager.LogEvent(Page, "Statistic", "BestEfficiency", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestEfficiency), value);
                _bestEfficiency = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public bool GoldenNutA
    {
        get
        {
            if (!_goldenNutA.HasValue) _goldenNutA = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutA), 0) == 1;
            return _goldenNutA.Value;
        }
        set
        {
            // Only a change from false to true is stored, so setting false never clears a nut.
            // Each first collection adds one to the global GoldenNut item count.
            if(value && !GoldenNutA)
            {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutA", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutA), value ? 1 : 0);
                _goldenNutA = value; 
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public bool GoldenNutB
    {
        get
        {
            if (!_goldenNutB.HasValue) _goldenNutB = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutB), 0) == 1;
            return _goldenNutB.Value;
        }
        set
        {
            if (value && !GoldenNutB)
            {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutB", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutB), value ? 1 : 0);
                _goldenNutB = value; 
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public bool GoldenNutC
    {
        get
        {
            if (!_goldenNutC.HasValue) _goldenNutC = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.GoldenNutC), 0) == 1;
            return _goldenNutC.Value;
        }
        set
        {
            if (value && !GoldenNutC)
            {
                GameManager.LogEvent(Page, "Statistic", "GoldenNutC", "1", 1);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.GoldenNutC), value ? 1 : 0);
                _goldenNutC = value; 
                UnityEngine.PlayerPrefs.Save();
                GameManager.ItemsManager[ItemType.GoldenNut].Add(1);
            }
        }
    }

    public int BestTotalScore
    {
        get
        {
            if (!_bestTotalScore.HasValue) _bestTotalScore = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestTotalScore), 0);
            return _bestTotalScore.Value;
        }
        set
        {
            if (BestTotalScore < value)
            {
                GameManager.LogEvent(Page, "Statistic", "BestTotalScore", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestTotalScore), value);
                _bestTotalScore = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public int BestClock
    {
        get
        {
            if (!_bestClock.HasValue) _bestClock = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.BestClock), 0);
            return _bestClock.Value;
        }
        set
        {
            // Lower is better here, and 0 means the level was never finished: with 4500 saved,
            // 4200 replaces it and 5000 is ignored, while any value is accepted when nothing is
            // saved.
            if (BestClock > value || BestClock == 0)
            {
                // The first time a clock is recorded, a unique completion event is logged as well.
                if (BestClock == 0)
                {
                    Google.analytics.logEvent(Page, "Statistic", "UniqueDone");
                    GameManager.LogEvent("Global", "Level", "Done", Page, 1);
                }
                GameManager.LogEvent(Page, "Statistic", "BestClock", value.ToString(), value);
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.BestClock), value);
                _bestClock = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    public bool Skipped
    {
        get
        {
            if (!_skipped.HasValue) _skipped = UnityEngine.PlayerPrefs.GetInt(Key(PlayerPrefsKeys.Skipped), 0) == 1;
            return _skipped.Value;
        }
        set
        {
            // Skipped can only be turned on; assigning false does nothing.
            if (value)
            {
                UnityEngine.PlayerPrefs.SetInt(Key(PlayerPrefsKeys.Skipped), value ? 1 : 0);
                _skipped = value;
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// For BestNuts in world 2, package 1, level 5, the key is BestNuts_2_1_5.
    /// </summary>
    private string Key(PlayerPrefsKeys type)
    {
        return string.Format("{0}_{1}_{2}_{3}", type.ToString(), WorldId, Package, Number);
    }

    public TrophyType Trophy
    {
        get
        {
            // A level that was never completed gets no trophy; otherwise the trophy comes from the
            // best total score.
            if (BestClock == 0) return TrophyType.None;
            return GameManager.Trophy(BestTotalScore);
        }
    }

    public bool Completed
    {
        get { return BestClock != 0; }
    }

    public int GoldenNutsCollected
    {
        get
        {
            return (GoldenNutA ? 1 : 0) + (GoldenNutB ? 1 : 0) + (GoldenNutC ? 1 : 0);
        }
    }

    public bool IsUnlocked
    {
        // Level 1 is always open. Any other level opens once the previous level in the same world
        // is completed or skipped, looked up by world id and level number.
        get { return (Number == 1 || GameManager.LevelManager.LevelStatistics[WorldId][Number - 1].Completed || GameManager.LevelManager.LevelStatistics[WorldId][Number - 1].Skipped); }
    }

    private string Page
    {
        // Identifies the level in logged events, for example Game_2_5 for world 2, level 5; the
        // package is not part of it.
        get { return string.Format("Game_{0}_{1}", WorldId, Number); }
    }
}
