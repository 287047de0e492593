/*
 * Loads every serialized level asset at construction, groups them into packages and holds
 * hard-coded per-world and per-level statistics. Selection is kept in WorldId, SelectedPackage and
 * the zero-based SelectedLevel. ResetLevel and, unless it switches scenes, NextLevel call Do. Do
 * clears the previous level, picks music and deserializes the level's mementos, raising a reusable
 * object for each and handing its sprites to a sprite manager. It then resets scene helpers and
 * destroys objects the factory did not reuse. Do clears Done partway through and sets it again
 * only on completing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using FrozenFramework;
using UnityEngine;
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using System.Collections;

public class LevelManager
{
    #region Variables
    /// <summary>
    /// Outer key is the world id, inner key the 1-based level Number; filled by AddLevelStatistic.
    /// </summary>
    public IDictionary<int, IDictionary<int, LevelStatistic>> LevelStatistics = new Dictionary<int, IDictionary<int, LevelStatistic>>();
    public IDictionary<int, WorldStatistic> WorldStatistics = new Dictionary<int, WorldStatistic>();
    #endregion
    #region Constructors and Destructors
    public LevelManager()
    {
        SelectedPackage = 0;
        // Starts one before the first index, so a NextLevel call from here selects index 0, shown
        // as level 1 by TrueSelectedLevel.
        SelectedLevel = -1;
        Packages = new Dictionary<int, Package>();
        var levels = Resources.LoadAll("SerializadedLevels");
        foreach (var obj in levels)
        {
            if (obj is TextAsset)
            {
                TextAsset textAsset = (TextAsset)obj;
                // Asset names must be "package_number": "2_7" yields package 2, number 7; a name
                // with no '_' or with non-numeric parts throws from the indexer or Convert.ToInt32
                // and stops the constructor.
                string[] arr = obj.name.Split('_');
                int package = System.Convert.ToInt32(arr[0]);
                int number = System.Convert.ToInt32(arr[1]);
                Level level = new Level(package, number, textAsset.bytes);
                if (!Packages.ContainsKey(package))
                {
                    Packages.Add(package, new Package(package));
                }
                // Levels are appended in the order Resources.LoadAll returns them, and Do looks a
                // level up by its SelectedLevel position in this collection rather than by the
                // parsed Number.
                Packages[package].Levels.Add(level);
            }
        }
        CreateStatistics();
    }
    #endregion

    #region Serialize
    /// <summary>
    /// Static, so one formatter is shared by every LevelManager.
    /// </summary>
    static BinaryFormatter formatter = new BinaryFormatter();
    #endregion

    #region Methods
    public int WorldId { get; set; }
    public int SelectedPackage { get; set; }
    public int SelectedLevel { get; set; }
    public int TrueSelectedLevel { get { return SelectedLevel + 1; } }
    public IDictionary<int, Package> Packages { get; private set; }
    public bool Done { get; private set; }
    private void CreateStatistics()
    {
        WorldStatistics = new Dictionary<int, WorldStatistic>();
        // Worlds 2 and 4 are the ones with the sixth argument true, and they receive their level
        // entries only through the copy loop below.
        WorldStatistics[1] = new WorldStatistic(1, StringsKeys.World01Name, 1, 30, 90, false, 0, 0, 0);
        WorldStatistics[2] = new WorldStatistic(2, StringsKeys.World01RushName, 1, 30, 90, true, 55, 1, 50);
        WorldStatistics[3] = new WorldStatistic(3, StringsKeys.World02Name, 2, 30, 90, false, 110, 1, 90);
        WorldStatistics[4] = new WorldStatistic(4, StringsKeys.World02RushName, 2, 30, 90, true, 165, 3, 140);

        IList<LevelStatistic> levelStatistics = new List<LevelStatistic>();     
        #region Package 1
        // Arguments are world id, package, number, agility, nuts and efficiency, matching the
        // properties read in the copy loop.
        levelStatistics.Add(new LevelStatistic(1, 1, 1, 12, 2, 2));
        levelStatistics.Add(new LevelStatistic(1, 1, 2, 14, 2, 5));
        levelStatistics.Add(new LevelStatistic(1, 1, 3, 11, 2, 5));
        levelStatistics.Add(new LevelStatistic(1, 1, 4, 14, 2, 6));
        levelStatistics.Add(new LevelStatistic(1, 1, 5, 17, 2, 10));
        levelStatistics.Add(new LevelStatistic(1, 1, 6, 11, 2, 5));
        levelStatistics.Add(new LevelStatistic(1, 1, 7, 15, 2, 9));
        levelStatistics.Add(new LevelStatistic(1, 1, 8, 19, 2, 9));
        levelStatistics.Add(new LevelStatistic(1, 1, 9, 20.5f, 2, 8));
        levelStatistics.Add(new LevelStatistic(1, 1, 10, 19, 2, 6));
        levelStatistics.Add(new LevelStatistic(1, 1, 11, 21, 5, 3));
        levelStatistics.Add(new LevelStatistic(1, 1, 12, 18, 5, 9));
        levelStatistics.Add(new LevelStatistic(1, 1, 13, 14.5f, 5, 8));
        levelStatistics.Add(new LevelStatistic(1, 1, 14, 21, 5, 11));
        levelStatistics.Add(new LevelStatistic(1, 1, 15, 17.5f, 5, 11));
        levelStatistics.Add(new LevelStatistic(1, 1, 16, 25, 5, 16));
        levelStatistics.Add(new LevelStatistic(1, 1, 17, 27, 5, 17));
        levelStatistics.Add(new LevelStatistic(1, 1, 18, 31, 5, 20));
        levelStatistics.Add(new LevelStatistic(1, 1, 19, 27, 5, 13));
        levelStatistics.Add(new LevelStatistic(1, 1, 20, 20, 5, 9));
        levelStatistics.Add(new LevelStatistic(1, 1, 21, 31, 10, 14));
        levelStatistics.Add(new LevelStatistic(1, 1, 22, 28, 10, 14));
        levelStatistics.Add(new LevelStatistic(1, 1, 23, 35, 10, 17));
        levelStatistics.Add(new LevelStatistic(1, 1, 24, 36, 10, 26));
        levelStatistics.Add(new LevelStatistic(1, 1, 25, 52, 10, 24));
        levelStatistics.Add(new LevelStatistic(1, 1, 26, 29, 10, 19));
        levelStatistics.Add(new LevelStatistic(1, 1, 27, 23.5f, 10, 20));
        levelStatistics.Add(new LevelStatistic(1, 1, 28, 36, 10, 25));
        levelStatistics.Add(new LevelStatistic(1, 1, 29, 37, 10, 22));
        levelStatistics.Add(new LevelStatistic(1, 1, 30, 20.5f, 10, 14));
        #endregion
        #region Package 2
        // Package 2 levels belong to world 3.
        levelStatistics.Add(new LevelStatistic(3, 2, 1, 15.5f, 5, 10));
        levelStatistics.Add(new LevelStatistic(3, 2, 2, 33.5f, 5, 19));
        levelStatistics.Add(new LevelStatistic(3, 2, 3, 36.5f, 5, 20));
        levelStatistics.Add(new LevelStatistic(3, 2, 4, 34.5f, 5, 20));
        levelStatistics.Add(new LevelStatistic(3, 2, 5, 28, 5, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 6, 33, 5, 23));
        levelStatistics.Add(new LevelStatistic(3, 2, 7, 26, 5, 16));
        levelStatistics.Add(new LevelStatistic(3, 2, 8, 19, 5, 17));
        levelStatistics.Add(new LevelStatistic(3, 2, 9, 23, 5, 15));
        levelStatistics.Add(new LevelStatistic(3, 2, 10, 22, 5, 13));
        levelStatistics.Add(new LevelStatistic(3, 2, 11, 23.5f, 10, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 12, 21, 10, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 13, 24.5f, 10, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 14, 23, 10, 12));
        levelStatistics.Add(new LevelStatistic(3, 2, 15, 27, 10, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 16, 14.5f, 10, 11));
        levelStatistics.Add(new LevelStatistic(3, 2, 17, 19.5f, 10, 13));
        levelStatistics.Add(new LevelStatistic(3, 2, 18, 20, 10, 15));
        levelStatistics.Add(new LevelStatistic(3, 2, 19, 24, 10, 20));
        levelStatistics.Add(new LevelStatistic(3, 2, 20, 65.5f, 10, 40));
        levelStatistics.Add(new LevelStatistic(3, 2, 21, 40.6f, 10, 27));
        levelStatistics.Add(new LevelStatistic(3, 2, 22, 22.2f, 10, 14));
        levelStatistics.Add(new LevelStatistic(3, 2, 23, 23.2f, 10, 18));
        levelStatistics.Add(new LevelStatistic(3, 2, 24, 26.8f, 10, 16));
        levelStatistics.Add(new LevelStatistic(3, 2, 25, 40.3f, 10, 27));
        levelStatistics.Add(new LevelStatistic(3, 2, 26, 23.7f, 10, 12));
        levelStatistics.Add(new LevelStatistic(3, 2, 27, 14.22f, 10, 14));
        levelStatistics.Add(new LevelStatistic(3, 2, 28, 32.7f, 10, 16));
        levelStatistics.Add(new LevelStatistic(3, 2, 29, 28, 10, 19));
        levelStatistics.Add(new LevelStatistic(3, 2, 30, 30, 10, 18));
        #endregion

        foreach (var levelStatistic in levelStatistics)
        {
            AddLevelStatistic(levelStatistic);
            // Each level is registered again under the next world id with identical values, so
            // world 1 level 5 also appears as world 2 level 5, and world 3 entries fill world 4.
            LevelStatistic rushStatistic = new LevelStatistic(levelStatistic.WorldId + 1, levelStatistic.Package, levelStatistic.Number, levelStatistic.Agility, levelStatistic.Nuts, levelStatistic.Efficiency); 
            AddLevelStatistic(rushStatistic);
        }
    }
    public void AddLevelStatistic(LevelStatistic levelStatistic)
    {
        // The inner dictionary is created on first use; a repeated world and number replaces the
        // earlier entry.
        if (!LevelStatistics.ContainsKey(levelStatistic.WorldId))
        {
            LevelStatistics[levelStatistic.WorldId] = new Dictionary<int, LevelStatistic>();
        }
        LevelStatistics[levelStatistic.WorldId][levelStatistic.Number] = levelStatistic;
    }
    public void ResetLevel()
    {
        // Rebuilds the currently selected level without changing the selection.
        Do();
    }
    public void NextLevel()
    {
        SelectedLevel = SelectedLevel + 1;
        // Pooled objects are deactivated before any branch, including the ones that leave the
        // scene.
        GameManager.ReusableObjectsFactory.DeactivateAll();
        // Reaching world 1 level 6 or world 3 level 14 tears the scene down and loads "loading"
        // with GoTo set to gameplay, instead of building the next level in place.
        if ((WorldId == 1 && TrueSelectedLevel == 6)
            || (WorldId == 3 && TrueSelectedLevel == 14))
        {
            GameManager.DestroyAll();
            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();
            Application.LoadLevel("loading");
            return;
        }
        // Moving past the 30th level (index 29 to 30) switches to menu music and loads "loading"
        // with GoTo set to menu.
        if (TrueSelectedLevel == 31)
        {
            GameManager.MusicGamePlay.Stop();
            GameManager.MusicMenu.Play();
            GameManager.DestroyAll();
            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
            PlayerPrefs.Save();
            Application.LoadLevel("loading");
            return;
        }
        Do();
    }
    public void Do()
    {
        GameManager.DestroyParallaxGrops();
        // The HUD is reactivated and reset only if it was switched off.
        if (!GameManager.HUD.gameObject.active)
        {
            GameManager.HUD.gameObject.SetActiveRecursively(true);
            GameManager.HUD.Reset();
        }
        GameManager.CheckPoint.Reset();
        GameManager.ConfigCameras(true);
        GameManager.IsLevelClear = false;
        GameManager.ReusableObjectsFactory.DeactivateAll();

        if (GameManager.CameraFollow != null)
        {
            GameManager.CameraFollow.Reset();           
        }

        // Index 29 is level 30 in any package, and index 19 with package 2 is its level 20; both
        // get boss music, while all other levels get gameplay music.
        if (SelectedLevel == 29 || (SelectedPackage == 2 && SelectedLevel == 19))
        {
            GameManager.FX_LevelCleared.StopFX();
            GameManager.FX_TNT_Timer.StopFX();
            GameManager.MusicMenu.Stop();
            GameManager.MusicGamePlay.Stop();
            GameManager.MusicBoss.Play();
        }
        else
        {
            GameManager.FX_LevelCleared.StopFX();
            GameManager.FX_TNT_Timer.StopFX();
            GameManager.MusicMenu.Stop();
            GameManager.MusicGamePlay.Play();
            GameManager.MusicBoss.Stop();
        }

        // Only the last line sets it back, so an exception that escapes this method, such as the
        // throw in the cleanup loop, leaves it false.
        Done = false;
        
        // Keeps the gravity magnitude but forces it downward, e.g. a y of 9.81 becomes -9.81 while
        // -9.81 is unchanged.
        Physics.gravity = new Vector3(Physics.gravity.x, -Mathf.Abs(Physics.gravity.y), Physics.gravity.z);

        // Throws KeyNotFoundException for a SelectedPackage with no loaded assets.
        Level level = Packages[SelectedPackage].Levels[SelectedLevel];

        var levelText = GameObject.Find("LevelText");
        if (levelText != null)
        {
            // The label shows the package and the 1-based level, e.g. "1_6" for index 5.
            levelText.GetComponent<GUIText>().text = SelectedPackage + "_" + (SelectedLevel + 1);
        }

        // Size of level
        float maxY = 0;
        float minY = 0;
        float minX = 0;
        float maxX = 0;

        // Make stream from resuorce bytes
        Stream stream = new MemoryStream(level.Bytes);
        // Any failure while deserializing or spawning is only logged; objects raised before it
        // stay active, and the rest of the method still runs with the bounds gathered so far.
        try
        {
            // Descerialize bytes
            IList<IMemento> im = (IList<IMemento>)formatter.Deserialize(stream);
            // for each object
            foreach (IMemento memento in im)
            {
                // Only BasicMemento entries are spawned; other memento types in the list are
                // skipped.
                if (memento is BasicMemento)
                {
                    BasicMemento bm = (BasicMemento)memento;
                    // Environment mementos are spawned but do not widen the bounds. Bounds start
                    // at 0, so the origin is always inside: objects spanning x 5 to 40 give minX 0
                    // and maxX 40.
                    if (!(memento is DefaultEnvironmentMemento))
                    {
                        maxY = Mathf.Max(maxY, bm.Y);
                        minY = Mathf.Min(minY, bm.Y);
                        maxX = Mathf.Max(maxX, bm.X);
                        minX = Mathf.Min(minX, bm.X);
                    }
                
                    // Get an equal but not used object
                    IReusableObject<ReusableObjectType> reusableObject = GameManager.ReusableObjectsFactory.RiseReusableObject(bm.ReusableObjectType);
                    // Set memento on not used object
                    ((IOriginator)reusableObject).SetMemento(memento);
                    // Activate
                    reusableObject.Activate();
                    // Add to Sprite manager
                    if (reusableObject is MonoBehaviour)
                    {
                        MonoBehaviour mono = (MonoBehaviour)reusableObject;
                        AddToSpriteManager(mono);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("error on:" + level.Number + "\n" + ex);
        }
        stream.Close();

        // Config borders
        GameManager.SetLevelBounds(maxY, minY, minX, maxX);

        // Config camera transform
        Camera.mainCamera.transform.position = GameObject.Find("Player").transform.position;

        // These resets run after the level objects exist, since HedgehogFeeling.Reset looks up the
        // Vortex and Player objects by name.
        GameManager.WallBackgroundManager.Reset();
        GameManager.Score.Reset();
        GameManager.HedgehogFeeling.Reset();
        GameManager.MusicGamePlay.Volume = 0.4f;
        // The logged page name comes from Page, e.g. "Game_3_14".
        Google.analytics.logPageView(Page);
        // Objects the factory left unused for this level are destroyed, with their PackedSprites
        // marked unmanaged first; any entry that is not a MonoBehaviour throws.
        IList<IReusableObject<ReusableObjectType>> notUsed = GameManager.ReusableObjectsFactory.GetNotUsedObjects();
        foreach (IReusableObject<ReusableObjectType> objToDestroy in notUsed)
        {
            if (objToDestroy is MonoBehaviour)
            {
                MonoBehaviour mono = (MonoBehaviour)objToDestroy;
                var sprites = mono.GetComponents<PackedSprite>();
                foreach(var sprite in sprites)
                {
                    sprite.Managed = false;
                }
                UnityEngine.Object.Destroy(mono.gameObject);
            }
            else
            {
                throw new Exception(objToDestroy + "- invalid.");
            }
        }
        Done = true;
    }

    /// <summary>
    /// Adds the object's PackedSprite to the background, frontground or main sprite manager by
    /// layer, once only, because Managed marks sprites already added. Recursion then visits only
    /// direct children that carry a PackedSprite, so a child without one never has its own children
    /// visited. An object without a PackedSprite returns before its children are checked.
    /// </summary>
    private void AddToSpriteManager(MonoBehaviour mono)
    {
        PackedSprite sprite = mono.GetComponent<PackedSprite>();
        if (sprite == null)
        {
            return;
        }
        if (!sprite.Managed)
        {
            sprite.Managed = true;
            if (sprite != null)
            {
                if (mono.gameObject.layer == 8) // Background
                {
                    GameManager.GamePlayBackgroundSpriteManager.AddSprite(sprite);
                }
                else if (mono.gameObject.layer == 9) // Frontground
                {
                    GameManager.GamePlayFrontgroundSpriteManager.AddSprite(sprite);
                }
                else
                {
                    GameManager.GamePlaySpriteManager.AddSprite(sprite);
                }
            }
        }
        for (int i = 0; i < mono.transform.childCount; i++)
        {
            PackedSprite childSprite = mono.transform.GetChild(i).GetComponent<PackedSprite>();
            if (childSprite != null)
            {
                AddToSpriteManager(childSprite);
            }
        }
    }

    /// <summary>
    /// Yields each run of characters ended by ';', e.g. "a;;b;" gives "a", "" and "b".
    /// </summary>
    private IEnumerator<string> NextToken(string line)
    {
        string token = string.Empty;
        int index = 0;
        while (index < line.Length)
        {
            if (line[index] != ';')
            {
                token += line[index];
            }
            else
            {
                yield return token;
                token = string.Empty;
            }
            ++index;
        }
    }

    #endregion

    #region Properies
    /// <summary>
    /// Statistic for the current world and 1-based level; throws KeyNotFoundException if either key
    /// is missing, e.g. a WorldId outside 1 to 4.
    /// </summary>
    public LevelStatistic LevelStatistic
    {
        get
        {
            return LevelStatistics[WorldId][SelectedLevel + 1];
        }
    }
    public WorldStatistic WorldStatistic
    {
        get
        {
            return WorldStatistics[WorldId];
        }
    }
    public bool HaveJail
    {
        get
        {
            // False only for world 1 levels 1 to 5.
            return !(WorldId == 1 && TrueSelectedLevel <= 5);
        }
    }
    public string Page
    {
        get
        {
            return "Game_" + WorldId + "_" + TrueSelectedLevel;
        }
    }
    #endregion
}
