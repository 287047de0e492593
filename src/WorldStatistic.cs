/*
 * Describes one world and derives its progress from the per-level LevelStatistic entries in
 * GameManager.LevelManager, indexed by world id and by level numbers 1 through Levels. A world
 * opens when it is world 1, when Unlock has stored a flag in PlayerPrefs, or when the player's
 * global golden nut count reaches GoldenNutsToUnlock.
 */
using UnityEngine;

public class WorldStatistic
{
    public WorldStatistic(int id, StringsKeys name, int package, int levels, int goldenNuts, bool isRush, int reqGoldenNuts, int depWorldId, int depGoldenNuts)
	{
        Id = id;
        Name = name;
        Package = package;
        Levels = levels;
        GoldenNuts = goldenNuts;
        IsRush = isRush;
        ReqGoldenNuts = reqGoldenNuts;
        DepWorldId = depWorldId;
        DepGoldenNuts = depGoldenNuts;
    }

    public int Id
    {
        get;
        private set;
    }

    public StringsKeys Name
    {
        get;
        private set;
    }

    public int Package
    {
        get;
        private set;
    }

    public int Levels
    {
        get;
        private set;
    }

    public int GoldenNuts
    {
        get;
        private set;
    }
    
    public bool IsRush
    {
        get;
        private set;
    }

    public int ReqGoldenNuts
    {
        get;
        private set;
    }

    public int DepWorldId
    {
        get;
        private set;
    }

    public int DepGoldenNuts
    {
        get;
        private set;
    }
    
    public bool IsCompleted
    {
        get { return CompletedPercentage == 100; }
    }

    public int CompletedPercentage
    {
        get
        {
            int totalCompleted = 0;
            for (int i = 1; i <= Levels; i++)
                totalCompleted += GameManager.LevelManager.LevelStatistics[Id][i].Completed ? 1 : 0;
            // Integer percentage rounded down: 7 of 12 levels gives 700 / 12 = 58, so IsCompleted
            // holds only when every level is done. Levels must be above 0 because it is the
            // divisor.
            return totalCompleted * 100 / Levels;
        }
    }

    public int GoldenNutsCollected
    {
        get
        {
            int totalNuts = 0;
            for (int i = 1; i <= Levels; i++)
                totalNuts += GameManager.LevelManager.LevelStatistics[Id][i].GoldenNutsCollected;
            
            return totalNuts;
        }
    }

    public bool IsUnlocked
    {
        get
        {
            if (Id == 1 || PlayerPrefs.GetInt(Key(PlayerPrefsKeys.WorldUnlocked), 0) == 1) return true;
            int currentNuts = GameManager.ItemsManager[ItemType.GoldenNut].Quantity;
            return currentNuts >= GoldenNutsToUnlock;
        }
    }

    public int GoldenNutsToUnlock
    {
        get
        {
            // Takes ReqGoldenNuts, lowered to DepGoldenNuts once world DepWorldId is completed.
            // With 30 and 10, the cost is 30 before that world is finished and 10 after.
            return Mathf.Min(ReqGoldenNuts, (GameManager.LevelManager.WorldStatistics[DepWorldId].IsCompleted) ? DepGoldenNuts : int.MaxValue);
        }
    }

    /// <summary>
    /// Sets the stored flag that IsUnlocked checks first, whatever the nut count.
    /// </summary>
    public void Unlock()
    {
        PlayerPrefs.SetInt(Key(PlayerPrefsKeys.WorldUnlocked), 1);
        PlayerPrefs.Save();
        GameManager.LogEvent("WorldSelect", "ForceUnlock", "Unlock", Id.ToString(), 1);
    }

    private string Key(PlayerPrefsKeys type)
    {
        return string.Format("{0}_{1}_{2}", type.ToString(), Id, Package);
    }
}
