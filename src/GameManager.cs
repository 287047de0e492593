/*
 * Acts as the scene-level hub of the game. On Start it looks up many scene objects by name,
 * including sprite managers, the menus camera, the HUD and the sound-effect components. It caches
 * them in static properties so any script can reach them without a reference, creates the
 * pooled-object factory with itself as the object creator, and only then calls LevelManager.Do.
 * Each frame Update advances the score, re-derives the gravity direction from Physics.gravity, and
 * ends any time freeze started by LockAll. The other static members lazily find further scene
 * objects, hold the level bounds, manage parallax groups per depth layer, and handle level end,
 * menu return, nut purchases and a daily bonus saved in PlayerPrefs. DestroyAll drops the cached
 * references so the lazy getters search again after a scene change.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FrozenFramework.ReusableObject;
using NVPAPI;

/// <summary>
/// The factory created in Start calls Create to build new instances of each pooled type, so every
/// prefab field below must be assigned in the inspector for its case to work. Most state is static
/// and outlives this component; for example, HaveInstance is set in Start and DestroyAll does not
/// reset it.
/// </summary>
public class GameManager : MonoBehaviour, ICreateReusableObject<ReusableObjectType> {
	/// <summary>
	/// Last gravity vector seen by UpdateGravityDirection. Starting at zero means the first frame
	/// with any non-zero gravity triggers a recompute of GravityDirection.
	/// </summary>
	private Vector3 _tempGravity = Vector3.zero;

	public static bool IsPirated { get; set; }

	/// <summary>
	/// The four level bounds default to plus or minus 500 until SetLevelBounds replaces them with
	/// margin-widened values; they are read-only from outside this class.
	/// </summary>
	private static float _levelTop = 500;
	public static float LevelTop {
		get { return _levelTop; }
	}

	private static float _levelBottom = -500;
	public static float LevelBottom {
		get { return _levelBottom; }
	}

	private static float _levelLeft = -500;
	public static float LevelLeft {
		get { return _levelLeft; }
	}

	private static float _levelRight = 500;
	public static float LevelRight {
		get { return _levelRight; }
	}

	/// <summary>
	/// Checked by LockAll and NextLevel to tell whether a GameManager has run Start, and with it
	/// the Update loop that ends a lock.
	/// </summary>
	public static bool HaveInstance { get; private set; }
	/// <summary>
	/// Derived only inside UpdateGravityDirection; it keeps its default enum value until gravity
	/// first differs from zero.
	/// </summary>
	public static DirectionType GravityDirection { get; private set; }

	/// <summary>
	/// Template for parallax groups; Start copies it into a static field because the static
	/// AddTransformToParallaxGroup has no instance to read it from.
	/// </summary>
	public GameObject _parallaxGroup;

	/// <summary>
	/// Prefabs instantiated by Create, one per ReusableObjectType case; the Player and Vortex
	/// prefabs are returned as their own component types.
	/// </summary>
	public GameObject _playerPrefab;
	public GameObject _vortexPrefab;

	public GameObject _brakePlatformPrefab;
	public GameObject _bridgePlatformPrefab;
	public GameObject _bridgeTriggerPlatformPrefab;
	public GameObject _directionSwitchPlatformPrefab;
	public GameObject _doubleJumpPlatformPrefab;
	public GameObject _gravitySwitchPlatformPrefab;
	public GameObject _jumpPlatformPrefab;
	public GameObject _normalPlatformPrefab;
	public GameObject _speedPlatformPrefab;
	public GameObject _spikesPlatformPrefab;
	public GameObject _teleportPlatformPrefab;
	public GameObject _shadowPrefab;
	public GameObject _trapPlatformPrefab;
	public GameObject _bumpPlatformPrefab;
	public GameObject _boostPlatformPrefab;
	public GameObject _waitPlatformPrefab;
	public GameObject _neutralPlatformPrefab;
	public GameObject _spikedBallPlatformPrefab;
	public GameObject _wallWalkPlatformPrefab;
	public GameObject _spikedBallSmallPlatformPrefab;
	public GameObject _tNTPlatformPrefab;

	public GameObject _doorPlatformPrefab;
	public GameObject _doorTriggerPlatformPrefab;

	public GameObject _pistonPrefab;
	public GameObject _x1Prefab;
	public GameObject _circularSawPrefab;
	public GameObject _shockAreaPrefab;
	public GameObject _shockAreaSmallPrefab;

	public GameObject _bossX2Prefab;
	public GameObject _bossX2HornPrefab;
	public GameObject _bossX2ShootTargetPrefab;
	public GameObject _bossX2ShootTriggerPrefab;
	public GameObject _bossX2WalkTriggerPrefab;
	public GameObject _bossX2SawTargetPrefab;
	public GameObject _bossX2SawTriggertPrefab;
	public GameObject _bossX2SawPrefab;

	public GameObject _bossX3Prefab;
	public GameObject _bossX3MissilePrefab;

	/// <summary>
	/// The plain nut and all three golden nut prefabs are returned as the same Nut component, so
	/// they differ only in their prefab setup.
	/// </summary>
	public GameObject _nutPrefab;
	public GameObject _goldenNutAPrefab;
	public GameObject _goldenNutBPrefab;
	public GameObject _goldenNutCPrefab;

	/// <summary>
	/// All scenery prefabs from here down to the second connector are returned by Create as
	/// DefaultEnvironment components.
	/// </summary>
	public GameObject _cano01Prefab;
	public GameObject _cano01bPrefab;
	public GameObject _cano02Prefab;
	public GameObject _cano02bPrefab;
	public GameObject _cano03Prefab;
	public GameObject _cano04Prefab;
	public GameObject _juntaCano01Prefab;
	public GameObject _juntaCanoMenor01Prefab;
	public GameObject _case01Prefab;
	public GameObject _case02Prefab;
	public GameObject _case03Prefab;
	public GameObject _case04Prefab;
	public GameObject _case05Prefab;
	public GameObject _case06Prefab;
	public GameObject _case07Prefab;
	public GameObject _frontCano01Prefab;
	public GameObject _frontCano02Prefab;
	public GameObject _frontCano03Prefab;
	public GameObject _frontCano04Prefab;
	public GameObject _frontCano05Prefab;
	public GameObject _frontCano06Prefab;
	public GameObject _frontCano07Prefab;
	public GameObject _frontCano08Prefab;
	public GameObject _frontCano09Prefab;
	public GameObject _escotilha01Prefab;
	public GameObject _ralo01Prefab;
	public GameObject _valve01Prefab;
	public GameObject _window01Prefab;
	public GameObject _window02Prefab;
	public GameObject _hold;
	public GameObject _holdBig;
	public GameObject _arrowPrefab;
	public GameObject _arrowSupportPrefab;
	public GameObject _lightsignPrefab;
	public GameObject _gas01Prefab;
	public GameObject _caldeira01Prefab;
	public GameObject _prensa01Prefab;
	public GameObject _conector1Prefab;
	public GameObject _conector2Prefab;

	public GameObject _tutorialPrefab;
	public GameObject _tutorialTriggerPrefab;

	public GameObject _circularPathPrefab;

	public GameObject _wallBackgroundPrefab;

    public static CameraFollow CameraFollow { get; set; }
    public static bool TapJoyFeaturedAdLoaded { get; set; }
    public static bool TapJoyFeaturedAdError { get; set; }

    /// <summary>
    /// True only while the popup state is Hide, so other code can ignore a back action while a
    /// popup is open.
    /// </summary>
    public static bool CanBack
    {
        get { return PopupScript.State == PopupScript.PopupState.Hide; }
    }

    public static bool QuitWhenClose { get; set; }

	public static StoreScript StoreScript { get; set; }
	/// <summary>
	/// Invoked at the end of NutsPurchaseSucceeded when not null. DestroyAll sets it to null, which
	/// removes every subscriber, so listeners must subscribe again after a scene change.
	/// </summary>
	public static Action NutsPurchased;
	public static PopupScript PopupScript { get; set; }

	/// <summary>
	/// Each lazy getter like this one finds the named object on first use and caches its component.
	/// Unity reports a destroyed object as equal to null, so after a scene unload the next access
	/// searches again. An active object with the exact name must exist in the current scene when
	/// the getter is first read.
	/// </summary>
	private static UIPanelManager _panelManager;
	public static UIPanelManager PanelManager {
		get 
		{ 
			if (_panelManager == null)
				_panelManager = GameObject.Find("PanelManager").GetComponent<UIPanelManager>();
			return _panelManager;
		}
	}

	private static UIManager _uIManager;
	public static UIManager UIManager {
		get 
		{ 
			if (_uIManager == null)
				_uIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
			return _uIManager;
		}
	}

	private static AudioSource _musicMenu;
	public static AudioSource MusicMenu
	{
		get 
		{ 
			if (_musicMenu == null)
				_musicMenu = GameObject.Find("MusicMenu").GetComponent<AudioSource>();
			return _musicMenu;
		}
	}

	private static MusicGamePlay _musicGamePlay;
	public static MusicGamePlay MusicGamePlay {
		get 
		{ 
			// The search only happens while the loaded scene is named "gameplay"; in any other
			// scene this returns the cached value, or null if nothing was cached.
			if (_musicGamePlay == null && Application.loadedLevelName == "gameplay")
				_musicGamePlay = GameObject.Find("MusicGamePlay").GetComponent<MusicGamePlay>();
			return _musicGamePlay;
		}
	}

	private static MusicBoss _musicBoss;
	public static MusicBoss MusicBoss {
		get {
			// Existence is checked first, so this returns null instead of failing in scenes
			// without a boss music object. The name is looked up twice on the first successful
			// access.
			if (_musicBoss == null && GameObject.Find("MusicBoss") != null)
				_musicBoss = GameObject.Find("MusicBoss").GetComponent<MusicBoss>();

			return _musicBoss;
		}
	}		

	public static LevelClearScript LevelClearScript { get; set; }
    
	/// <summary>
	/// HUD, the wall background manager, the sprite managers and the menus camera are filled once
	/// in Start and cleared by DestroyAll, apart from MenusCamera, which DestroyAll leaves set.
	/// </summary>
	public static HUD HUD { get; private set; }
	public static WallBackgroundManager WallBackgroundManager { get; private set; }

	public static SpriteManager GamePlaySpriteManager { get; private set; }
	public static SpriteManager GamePlayWallBackgroundSpriteManager { get; private set; }
	public static SpriteManager GamePlayBackgroundSpriteManager { get; private set; }
	public static SpriteManager GamePlayFrontgroundSpriteManager { get; private set; }
    public static Camera MenusCamera { get; private set; }

	public static DefaultFX FX_Toin { get; private set; }
	public static DefaultFX FX_Jump { get; private set; }
	public static DefaultFX FX_Choque { get; private set; }
	public static DefaultFX FX_Speed { get; private set; }
	public static DefaultFX FX_Explosion { get; private set; }
	public static DefaultFX FX_Power { get; private set; }
	public static DefaultFX FX_Teleport { get; private set; }
	public static DefaultFX FX_TNT_Timer { get; private set; }
	public static DefaultFX FX_TNT_Explosion { get; private set; }
	public static DefaultFX FX_Wait { get; private set; }
	public static DefaultFX FX_Bridge { get; private set; }
	public static DefaultFX FX_Door { get; private set; }
	public static DefaultFX FX_Trap { get; private set; }
	public static DefaultFX FX_GravitySwitch { get; private set; }
	public static DefaultFX FX_WallWalk { get; private set; }
	public static DefaultFX FX_X1 { get; private set; }
	public static DefaultFX FX_X2_Damage { get; private set; }
	public static DefaultFX FX_X2_Horn { get; private set; }
	public static DefaultFX FX_X2_LethalDamage { get; private set; }
	public static DefaultFX FX_X2_Saw { get; private set; }
	public static DefaultFX FX_X2_Haha { get; private set; }
	public static DefaultFX FX_Hedgehog_Happy { get; private set; }
	public static DefaultFX FX_Hedgehog_Sad { get; private set; }
	public static DefaultFX FX_LevelCleared { get; private set; }
	public static DefaultFX FX_Record_Points { get; private set; }
	public static DefaultFX FX_Record_Time { get; private set; }
	public static DefaultFX FX_Count { get; private set; }
	public static DefaultFX FX_Nuts { get; private set; }
	public static DefaultFX FX_ShieldOn { get; private set; }
	public static DefaultFX FX_ShieldOff { get; private set; }
	public static DefaultFX FX_ShieldDamage { get; private set; }
	public static DefaultFX FX_Checkpoint { get; private set; }
	public static DefaultFX FX_Checkpoint2 { get; private set; }
	public static DefaultFX FX_X3_BeamAlert { get; private set; }
	public static DefaultFX FX_X3_BeamFire { get; private set; }
	public static DefaultFX FX_X3_MissileAlert { get; private set; }
	public static DefaultFX FX_X3_MissileExplosion { get; private set; }
	public static DefaultFX FX_X3_MissileFire { get; private set; }
	public static DefaultFX FX_X3_Damage { get; private set; }
	public static DefaultFX FX_X3_Death { get; private set; }
	public static DefaultFX FX_X3_Speak { get; private set; }
	
	/// <summary>
	/// Menu and store sounds are looked up lazily, unlike the gameplay effects above, so they can
	/// be used in scenes where Start has not run.
	/// </summary>
	private static AudioSource _FX_ButtonBackward;
	public static AudioSource FX_ButtonBackward {
		get {
			if (_FX_ButtonBackward == null)
				_FX_ButtonBackward = GameObject.Find("FX_ButtonBackward").GetComponent<AudioSource>();
			return _FX_ButtonBackward;
		}
	}
	
	private static AudioSource _FX_ButtonForward;
	public static AudioSource FX_ButtonForward {
		get {
			if (_FX_ButtonForward == null)
				_FX_ButtonForward = GameObject.Find("FX_ButtonForward").GetComponent<AudioSource>();
			return _FX_ButtonForward;
		}
	}
	
	private static AudioSource _FX_Purchase;
	public static AudioSource FX_Purchase {
		get {
			if (_FX_Purchase == null)
				_FX_Purchase = GameObject.Find("FX_Purchase").GetComponent<AudioSource>();
			return _FX_Purchase;
		}
	}

	private static AudioSource _FX_PurchaseFail;
	public static AudioSource FX_PurchaseFail {
		get {
			if (_FX_PurchaseFail == null)
				_FX_PurchaseFail = GameObject.Find("FX_PurchaseFail").GetComponent<AudioSource>();
			return _FX_PurchaseFail;
		}
	}

	private static AudioSource _FX_Achievement;
	public static AudioSource FX_Achievement {
		get {
			if (_FX_Achievement == null)
				_FX_Achievement = GameObject.Find("FX_Achievement").GetComponent<AudioSource>();
			return _FX_Achievement;
		}
	}

	/// <summary>
	/// Both stay null on low-performance devices, because Start destroys the components there, so
	/// callers have to check for null before use.
	/// </summary>
	public static FX_ShockArea FX_ShockArea { get; private set; }
	public static FX_SawArea FX_SawArea { get; private set; }

    /// <summary>
    /// The dictionary and the list hold the same group objects: the dictionary finds a group by its
    /// layer number, and the list keeps creation order for the update and destroy loops.
    /// </summary>
    private static GameObject _staticParallaxGroup;
	private static IDictionary<int,ParallaxGroup> _parallaxGroupsDictionary = new Dictionary<int,ParallaxGroup>();
	private static IList<ParallaxGroup> _parallaxGroups = new List<ParallaxGroup>();

    public static ReusableObjectsFactory<ReusableObjectType> ReusableObjectsFactory { get; private set; }

	public static bool IsShieldOn { get; set; }
	public static bool IsPaused { get; set; }
    public static bool CanDoIAP { get; set; }

	/// <summary>
	/// Created once when the class is first used and never replaced or cleared by DestroyAll, so
	/// they persist across scene loads.
	/// </summary>
	public static FrozenTwitter FrozenTwitter = new FrozenTwitter();
	public static FrozenFacebook FrozenFacebook = new FrozenFacebook();

	public static HedgehogFeeling HedgehogFeeling { get; private set; }
    public static bool IsLevelClear { get; set; }

	public static bool IsTutorialTip { get; set; }

	/// <summary>
	/// Both values are in real seconds: the lock start and the lock length. A _lockTime of zero
	/// means no lock is active.
	/// </summary>
	private static float _startLockTime;
	private static float _lockTime;

    public static void ConfigCameras(bool isGameplay)
    {
    }

	/// <summary>
	/// Nulls the cached scene references so lazy getters search again and Start-filled properties
	/// do not point at destroyed objects after a scene load. The parallax collections are only
	/// emptied here; their group objects are not destroyed, which is left to DestroyParallaxGrops.
	/// Persistent data (LevelManager, ItemsManager, SkillsManager, Score, the cached screen size,
	/// IsShieldOn, IsLevelClear and CheckPoint) is left untouched. Of the flags, only IsPaused and
	/// IsTutorialTip are reset.
	/// </summary>
	public static void DestroyAll() 
	{
		StoreScript = null;
		NutsPurchased = null;
		PopupScript = null;
		_panelManager = null;
		_uIManager = null;
		_musicMenu = null;
		_musicGamePlay = null;
		_musicBoss = null;
		HUD = null;
		WallBackgroundManager = null;
		_staticParallaxGroup = null;
		_parallaxGroupsDictionary.Clear();
		_parallaxGroups.Clear();
		GamePlaySpriteManager = null;
		GamePlayWallBackgroundSpriteManager = null;
		GamePlayBackgroundSpriteManager = null;
		GamePlayFrontgroundSpriteManager = null;
		ReusableObjectsFactory = null;
		FX_Toin = null;
		FX_Jump = null;
		FX_Choque = null;
		FX_Speed = null;
		FX_Explosion = null;
		FX_Power = null;
		FX_Teleport = null;
		FX_TNT_Timer = null;
		FX_TNT_Explosion = null;
		FX_Wait = null;
		FX_Bridge = null;
		FX_Door = null;
		FX_Trap = null;
		FX_GravitySwitch = null;
		FX_WallWalk = null;
		FX_X1 = null;
		FX_X2_Damage = null;
		FX_X2_Horn = null;
		FX_X2_LethalDamage = null;
		FX_X2_Saw = null;
		FX_X2_Haha = null;
		FX_Hedgehog_Happy = null;
		FX_Hedgehog_Sad = null;
		FX_LevelCleared = null;
		FX_Record_Points = null;
		FX_Record_Time = null;
		FX_Count = null;
		FX_Nuts = null;
		FX_ShieldOn = null;
		FX_ShieldOff = null;
		FX_ShieldDamage = null;
		FX_Checkpoint = null;
		FX_Checkpoint2 = null;
		_FX_ButtonBackward = null;
		_FX_ButtonForward = null;
		_FX_Purchase = null;
		_FX_PurchaseFail = null;
		_FX_Achievement = null;
		FX_ShockArea = null;
		FX_SawArea = null;
		FX_X3_BeamAlert = null;
		FX_X3_BeamFire = null;
		FX_X3_MissileAlert = null;
		FX_X3_MissileExplosion = null;
		FX_X3_MissileFire = null;
		FX_X3_Death = null;
		FX_X3_Damage = null;
		FX_X3_Speak = null;
		IsPaused = false;
		HedgehogFeeling = null;

		IsTutorialTip = false;
	}

	// State

	private static LevelManager _levelManager;
	/// <summary>
	/// Created on first access and never cleared by DestroyAll, so level progress survives scene
	/// changes for the life of the process. ItemsManager, SkillsManager and Score below follow the
	/// same pattern.
	/// </summary>
	public static LevelManager LevelManager {
		get {
			if (_levelManager == null)
				_levelManager = new LevelManager();
			
			return _levelManager;
		}
	}
	
	private static ItemsManager _itemsManager;
	public static ItemsManager ItemsManager {
		get {
			if (_itemsManager == null)
				_itemsManager = new ItemsManager();
			return _itemsManager;
		}
	}	
	
	private static SkillsManager _skillsManager;
	public static SkillsManager SkillsManager {
		get {
			if (_skillsManager == null)
				_skillsManager = new SkillsManager();
			return _skillsManager;
		}
	}	
	
	/// <summary>
	/// Nullable so the size is computed once. The first read of either ScreenHeight or ScreenWidth
	/// calls GetScreenSize, which fills both values together, and nothing here recomputes them
	/// later.
	/// </summary>
	private static float? _screenHeight;
	public static float ScreenHeight {
		get {
			if (!_screenHeight.HasValue)
				GetScreenSize();
			return _screenHeight.Value;
		}
	}
	
	private static float? _screenWidth;
	public static float ScreenWidth {
		get {
			if (!_screenWidth.HasValue)
				GetScreenSize();
			return _screenWidth.Value;
		}
	}

	private static Score _score;
	public static Score Score {
		get {
			if (_score == null)
				_score = new Score();
			return _score;
		}
	}

    /// <summary>
    /// Replaced with a fresh CheckPoint every time Start runs.
    /// </summary>
    public static CheckPoint CheckPoint { get; private set; }
    public static PackedSprite CheckPointFlag { get; private set; }

	/// <summary>
	/// Order matters here: every static reference and the factory are filled before LevelManager.Do
	/// runs at the end. Setting vSyncCount to 0 stops Unity from waiting for vertical sync. Every
	/// GameObject.Find below needs its object active in the scene, or the following GetComponent
	/// call fails.
	/// </summary>
	private void Start() {
		QualitySettings.vSyncCount = 0;

        _staticParallaxGroup = _parallaxGroup;

        HaveInstance = true;

        // The factory receives this component as its creator and calls Create whenever it needs a
        // new instance of a type.
        ReusableObjectsFactory = new ReusableObjectsFactory<ReusableObjectType>(this);

		GamePlaySpriteManager = GameObject.Find("GamePlaySpriteManager").GetComponent<SpriteManager>();
		GamePlayBackgroundSpriteManager = GameObject.Find("GamePlayBackgroundSpriteManager").GetComponent<SpriteManager>();
		GamePlayFrontgroundSpriteManager = GameObject.Find("GamePlayFrontgroundSpriteManager").GetComponent<SpriteManager>();
		GamePlayWallBackgroundSpriteManager = GameObject.Find("GamePlayWallBackgroundSpriteManager").GetComponent<SpriteManager>();
		MenusCamera = GameObject.Find("MenusCamera").GetComponent<Camera>();

		ConfigCameras(false);

        HUD = GameObject.Find("HUD").GetComponent<HUD>();
		HUD.Init();
		// Init runs first so the HUD is configured, and then the whole hierarchy is hidden until
		// gameplay turns it on.
		HUD.gameObject.SetActiveRecursively(false);

		FX_Toin = GameObject.Find("FX_Toin").GetComponent<DefaultFX>();
		FX_Jump = GameObject.Find("FX_Jump").GetComponent<DefaultFX>();
		FX_Choque = GameObject.Find("FX_Choque").GetComponent<DefaultFX>();
		FX_Speed = GameObject.Find("FX_Speed").GetComponent<DefaultFX>();
		FX_Explosion = GameObject.Find("FX_Explosion").GetComponent<DefaultFX>();
		FX_Power = GameObject.Find("FX_Power").GetComponent<DefaultFX>();
		FX_Teleport = GameObject.Find("FX_Teleport").GetComponent<DefaultFX>();
		FX_TNT_Timer = GameObject.Find("FX_TNT_Timer").GetComponent<DefaultFX>();
		FX_TNT_Explosion = GameObject.Find("FX_TNT_Explosion").GetComponent<DefaultFX>();
		FX_Wait = GameObject.Find("FX_Wait").GetComponent<DefaultFX>();
		FX_Bridge = GameObject.Find("FX_Bridge").GetComponent<DefaultFX>();
		FX_Door = GameObject.Find("FX_Door").GetComponent<DefaultFX>();
		FX_Trap = GameObject.Find("FX_Trap").GetComponent<DefaultFX>();
		FX_GravitySwitch = GameObject.Find("FX_GravitySwitch").GetComponent<DefaultFX>();
		FX_WallWalk = GameObject.Find("FX_WallWalk").GetComponent<DefaultFX>();
		FX_ShieldOn = GameObject.Find("FX_ShieldOn").GetComponent<DefaultFX>();
		FX_ShieldOff = GameObject.Find("FX_ShieldOff").GetComponent<DefaultFX>();
		FX_ShieldDamage = GameObject.Find("FX_ShieldDamage").GetComponent<DefaultFX>();
		FX_Checkpoint = GameObject.Find("FX_Checkpoint").GetComponent<DefaultFX>();
		FX_Checkpoint2 = GameObject.Find("FX_Checkpoint2").GetComponent<DefaultFX>();
		FX_LevelCleared = GameObject.Find("FX_LevelCleared").GetComponent<DefaultFX>();
		FX_Record_Points = GameObject.Find("FX_Record_Points").GetComponent<DefaultFX>();
		FX_Record_Time = GameObject.Find("FX_Record_Time").GetComponent<DefaultFX>();
		FX_Count = GameObject.Find("FX_Count").GetComponent<DefaultFX>();
		FX_Hedgehog_Happy = GameObject.Find("FX_Hedgehog_Happy").GetComponent<DefaultFX>();
		FX_Hedgehog_Sad= GameObject.Find("FX_Hedgehog_Sad").GetComponent<DefaultFX>();
        
        FX_ShockArea = GameObject.Find("FX_ShockArea").GetComponent<FX_ShockArea>();
        FX_SawArea = GameObject.Find("FX_SawArea").GetComponent<FX_SawArea>();

        // On low-performance devices only the two components are destroyed, not their GameObjects.
        // The statics are then set to null so callers see the effect as absent.
        if (Constants.IsLowPerformance)
        {
            Destroy(FX_ShockArea);
            Destroy(FX_SawArea);
            FX_ShockArea = null;
            FX_SawArea = null;
        }

		FX_X1 = GameObject.Find("FX_X1").GetComponent<DefaultFX>();
		FX_X2_Damage = GameObject.Find("FX_X2_Damage").GetComponent<DefaultFX>();
		FX_X2_Horn = GameObject.Find("FX_X2_Horn").GetComponent<DefaultFX>();
		FX_X2_LethalDamage = GameObject.Find("FX_X2_LethalDamage").GetComponent<DefaultFX>();
		FX_X2_Saw = GameObject.Find("FX_X2_Saw").GetComponent<DefaultFX>();
		FX_X2_Haha = GameObject.Find("FX_X2_Haha").GetComponent<DefaultFX>();
		FX_Nuts = GameObject.Find("FX_Nuts").GetComponent<DefaultFX>();
		FX_X3_BeamAlert = GameObject.Find("FX_X3_BeamAlert").GetComponent<DefaultFX>();
		FX_X3_BeamFire = GameObject.Find("FX_X3_BeamFire").GetComponent<DefaultFX>();
		FX_X3_MissileAlert = GameObject.Find("FX_X3_MissileAlert").GetComponent<DefaultFX>();
		FX_X3_MissileExplosion = GameObject.Find("FX_X3_MissileExplosion").GetComponent<DefaultFX>();
		FX_X3_MissileFire = GameObject.Find("FX_X3_MissileFire").GetComponent<DefaultFX>();
		FX_X3_Death = GameObject.Find("FX_X3_Death").GetComponent<DefaultFX>();
		FX_X3_Damage = GameObject.Find("FX_X3_Damage").GetComponent<DefaultFX>();
		FX_X3_Speak = GameObject.Find("FX_X3_Speak").GetComponent<DefaultFX>();

        WallBackgroundManager = GameObject.Find("WallBackgroundManager").GetComponent<WallBackgroundManager>();
        HedgehogFeeling = GameObject.Find("HedgehogFeeling").GetComponent<HedgehogFeeling>();

        CheckPoint = new CheckPoint();
        CheckPointFlag = GameObject.Find("CheckPointFlag").GetComponent<PackedSprite>();

		LevelManager.Do();
	}

	/// <summary>
	/// Score.Update receives the scaled Time.deltaTime, which is zero while LockAll holds timeScale
	/// at 0. The unlock check uses realtimeSinceStartup because it keeps advancing during the
	/// freeze. For example, LockAll(2) at real time 10 leaves the first frame after 12 to restore
	/// timeScale, but only if the game is not paused; _lockTime is cleared in either case.
	/// </summary>
	private void Update () {
        Score.Update(Time.deltaTime);

        UpdateGravityDirection();
        
		if (_lockTime > 0 && Time.realtimeSinceStartup > (_lockTime + _startLockTime)) {
			if (!IsPaused) Time.timeScale = 1;
			_lockTime = 0;
		}
	}

	/// <summary>
	/// Freezes the game by setting timeScale to 0 for the given number of real seconds. Nothing
	/// happens if no instance has run Start, since only Update ends a lock. A second call restarts
	/// the window with the new length. A time of 0 sets timeScale to 0 but leaves _lockTime at
	/// zero, so Update never restores it.
	/// </summary>
	public static void LockAll(float time) {
		if (HaveInstance) {
			_startLockTime = Time.realtimeSinceStartup;
			_lockTime = time;
			Time.timeScale = 0;
		}
    }

    public static bool IsLocked
    {
        get { return _lockTime != 0; }
    }

	/// <summary>
	/// Converts the screen's bottom-left and top-right pixel corners into world space through the
	/// main camera. The shorter side becomes the height and the longer the width, whatever the
	/// orientation. For example, a world extent of 12 by 20 gives a height of 12 and a width of 20
	/// even in portrait.
	/// </summary>
	private static void GetScreenSize() {
		Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 size = topRight - bottomLeft;

		_screenHeight = Mathf.Min(size.x, size.y);
		_screenWidth = Mathf.Max(size.x, size.y);
	}

    /// <summary>
    /// Recomputes only when Physics.gravity has changed since the last frame. The y axis is tested
    /// before x, so gravity of (3, -9.8) gives Down. A zero vector matches no branch and keeps the
    /// previous direction.
    /// </summary>
    private void UpdateGravityDirection()
    {
        if (Physics.gravity != _tempGravity)
        {
            _tempGravity = Physics.gravity;
            if (Physics.gravity.y < 0) GravityDirection = DirectionType.Down;
            else if (Physics.gravity.y > 0) GravityDirection = DirectionType.Up;
            else if (Physics.gravity.x > 0) GravityDirection = DirectionType.Right;
            else if (Physics.gravity.x < 0) GravityDirection = DirectionType.Left;
        }
    }

    /// <summary>
    /// Widens each bound by 5 units outward. For example, a top of 100 and a bottom of -20 become
    /// 105 and -25, while a left of 0 and a right of 50 become -5 and 55.
    /// </summary>
    public static void SetLevelBounds(float levelTop, float levelBottom, float levelLeft, float levelRight)
    {
        float boundsMargin = 5.0f;
        _levelTop = levelTop + boundsMargin;
        _levelBottom = levelBottom - boundsMargin;
        _levelLeft = levelLeft - boundsMargin;
        _levelRight = levelRight + boundsMargin;
    }

	/// <summary>
	/// Each case instantiates the matching prefab and returns its component, cast to the
	/// reusable-object interface; Instantiate returns a plain Object, hence the GameObject cast.
	/// Any type without a case falls through to null, and a prefab missing the requested component
	/// also yields null.
	/// </summary>
	public IReusableObject<ReusableObjectType> Create(ReusableObjectType type)
    {
        switch (type)
        {
            case ReusableObjectType.Player: return ((GameObject)Instantiate(_playerPrefab)).GetComponent<Player>();
            case ReusableObjectType.BrakePlatform: return ((GameObject)Instantiate(_brakePlatformPrefab)).GetComponent<BrakePlatform>();
            case ReusableObjectType.BridgePlatform: return ((GameObject)Instantiate(_bridgePlatformPrefab)).GetComponent<BridgePlatform>();
            case ReusableObjectType.BridgeTriggerPlatform: return ((GameObject)Instantiate(_bridgeTriggerPlatformPrefab)).GetComponent<BridgeTriggerPlatform>();
            case ReusableObjectType.DirectionSwitchPlatform: return ((GameObject)Instantiate(_directionSwitchPlatformPrefab)).GetComponent<DirectionSwitchPlatform>();
            case ReusableObjectType.DoubleJumpPlatform: return ((GameObject)Instantiate(_doubleJumpPlatformPrefab)).GetComponent<DoubleJumpPlatform>();
            case ReusableObjectType.GravitySwitchPlatform: return ((GameObject)Instantiate(_gravitySwitchPlatformPrefab)).GetComponent<GravitySwitchPlatform>();
            case ReusableObjectType.JumpPlatform: return ((GameObject)Instantiate(_jumpPlatformPrefab)).GetComponent<JumpPlatform>();
			case ReusableObjectType.NormalPlatform: return ((GameObject)Instantiate(_normalPlatformPrefab)).GetComponent<NormalPlatform>();
            case ReusableObjectType.SpeedPlatform: return ((GameObject)Instantiate(_speedPlatformPrefab)).GetComponent<SpeedPlatform>();
            case ReusableObjectType.SpikesPlatform: return ((GameObject)Instantiate(_spikesPlatformPrefab)).GetComponent<SpikesPlatform>();
            case ReusableObjectType.TeleportPlatform: return ((GameObject)Instantiate(_teleportPlatformPrefab)).GetComponent<TeleportPlatform>();
			case ReusableObjectType.TrapPlatform: return ((GameObject)Instantiate(_trapPlatformPrefab)).GetComponent<TrapPlatform>();
			case ReusableObjectType.BumpPlatform: return ((GameObject)Instantiate(_bumpPlatformPrefab)).GetComponent<BumpPlatform>();
			case ReusableObjectType.BoostPlatform: return ((GameObject)Instantiate(_boostPlatformPrefab)).GetComponent<BoostPlatform>();
			case ReusableObjectType.WaitPlatform: return ((GameObject)Instantiate(_waitPlatformPrefab)).GetComponent<WaitPlatform>();
			case ReusableObjectType.NeutralPlatform: return ((GameObject)Instantiate(_neutralPlatformPrefab)).GetComponent<NeutralPlatform>();
			case ReusableObjectType.SpikedBallPlatform: return ((GameObject)Instantiate(_spikedBallPlatformPrefab)).GetComponent<SpikedBallPlatform>();
            case ReusableObjectType.Vortex: return ((GameObject)Instantiate(_vortexPrefab)).GetComponent<Vortex>();
            case ReusableObjectType.Shadow: return ((GameObject)Instantiate(_shadowPrefab)).GetComponent<Shadow>();
            case ReusableObjectType.Piston: return ((GameObject)Instantiate(_pistonPrefab)).GetComponent<Piston>();
            case ReusableObjectType.CircularSaw: return ((GameObject)Instantiate(_circularSawPrefab)).GetComponent<CircularSaw>();
            case ReusableObjectType.X1: return ((GameObject)Instantiate(_x1Prefab)).GetComponent<X1>();
			case ReusableObjectType.WallWalkPlatform: return ((GameObject)Instantiate(_wallWalkPlatformPrefab)).GetComponent<WallWalkPlatform>();
			case ReusableObjectType.SpikedBallSmallPlatform: return ((GameObject)Instantiate(_spikedBallSmallPlatformPrefab)).GetComponent<SpikedBallSmallPlatform>();
			case ReusableObjectType.TNTPlatform: return ((GameObject)Instantiate(_tNTPlatformPrefab)).GetComponent<TNTPlatform>();
			case ReusableObjectType.DoorPlatform: return ((GameObject)Instantiate(_doorPlatformPrefab)).GetComponent<DoorPlatform>();
			case ReusableObjectType.DoorTriggerPlatform: return ((GameObject)Instantiate(_doorTriggerPlatformPrefab)).GetComponent<DoorTriggerPlatform>();
			case ReusableObjectType.BossX2: return ((GameObject)Instantiate(_bossX2Prefab)).GetComponent<BossX2>();
			case ReusableObjectType.BossX2Horn: return ((GameObject)Instantiate(_bossX2HornPrefab)).GetComponent<BossX2Horn>();
			case ReusableObjectType.BossX2ShootTarget: return ((GameObject)Instantiate(_bossX2ShootTargetPrefab)).GetComponent<BossX2ShootTarget>();
			case ReusableObjectType.BossX2ShootTrigger: return ((GameObject)Instantiate(_bossX2ShootTriggerPrefab)).GetComponent<BossX2ShootTrigger>();
			case ReusableObjectType.BossX2WalkTrigger: return ((GameObject)Instantiate(_bossX2WalkTriggerPrefab)).GetComponent<BossX2WalkTrigger>();
			case ReusableObjectType.BossX2SawTarget: return ((GameObject)Instantiate(_bossX2SawTargetPrefab)).GetComponent<BossX2SawTarget>();
			case ReusableObjectType.BossX2SawTrigger: return ((GameObject)Instantiate(_bossX2SawTriggertPrefab)).GetComponent<BossX2SawTrigger>();
			case ReusableObjectType.BossX2Saw: return ((GameObject)Instantiate(_bossX2SawPrefab)).GetComponent<BossX2Saw>();
			case ReusableObjectType.BossX3: return ((GameObject)Instantiate(_bossX3Prefab)).GetComponent<BossX3>();
			case ReusableObjectType.BossX3Missile: return ((GameObject)Instantiate(_bossX3MissilePrefab)).GetComponent<BossX3Missile>();
			case ReusableObjectType.Nut: return ((GameObject)Instantiate(_nutPrefab)).GetComponent<Nut>();
			case ReusableObjectType.GoldenNutA: return ((GameObject)Instantiate(_goldenNutAPrefab)).GetComponent<Nut>();
			case ReusableObjectType.GoldenNutB: return ((GameObject)Instantiate(_goldenNutBPrefab)).GetComponent<Nut>();
			case ReusableObjectType.GoldenNutC: return ((GameObject)Instantiate(_goldenNutCPrefab)).GetComponent<Nut>();
			case ReusableObjectType.Cano01: return ((GameObject)Instantiate(_cano01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Cano01b: return ((GameObject)Instantiate(_cano01bPrefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Cano02: return ((GameObject)Instantiate(_cano02Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Cano02b: return ((GameObject)Instantiate(_cano02bPrefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Cano03: return ((GameObject)Instantiate(_cano03Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Cano04: return ((GameObject)Instantiate(_cano04Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.JuntaCano01: return ((GameObject)Instantiate(_juntaCano01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.JuntaCanoMenor01: return ((GameObject)Instantiate(_juntaCanoMenor01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case01: return ((GameObject)Instantiate(_case01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case02: return ((GameObject)Instantiate(_case02Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case03: return ((GameObject)Instantiate(_case03Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case04: return ((GameObject)Instantiate(_case04Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case05: return ((GameObject)Instantiate(_case05Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case06: return ((GameObject)Instantiate(_case06Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Case07: return ((GameObject)Instantiate(_case07Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano01: return ((GameObject)Instantiate(_frontCano01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano02: return ((GameObject)Instantiate(_frontCano02Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano03: return ((GameObject)Instantiate(_frontCano03Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano04: return ((GameObject)Instantiate(_frontCano04Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano05: return ((GameObject)Instantiate(_frontCano05Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano06: return ((GameObject)Instantiate(_frontCano06Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano07: return ((GameObject)Instantiate(_frontCano07Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano08: return ((GameObject)Instantiate(_frontCano08Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.FrontCano09: return ((GameObject)Instantiate(_frontCano09Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Escotilha01: return ((GameObject)Instantiate(_escotilha01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Ralo01: return ((GameObject)Instantiate(_ralo01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Valve01: return ((GameObject)Instantiate(_valve01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Window01: return ((GameObject)Instantiate(_window01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Window02: return ((GameObject)Instantiate(_window02Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Arrow: return ((GameObject)Instantiate(_arrowPrefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.ArrowSupport: return ((GameObject)Instantiate(_arrowSupportPrefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Hold: return ((GameObject)Instantiate(_hold)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.HoldBig: return ((GameObject)Instantiate(_holdBig)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.LightSign01: return ((GameObject)Instantiate(_lightsignPrefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Gas01: return ((GameObject)Instantiate(_gas01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Caldeira01: return ((GameObject)Instantiate(_caldeira01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Prensa01: return ((GameObject)Instantiate(_prensa01Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Conector01: return ((GameObject)Instantiate(_conector1Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.Conector02: return ((GameObject)Instantiate(_conector2Prefab)).GetComponent<DefaultEnvironment>();
			case ReusableObjectType.WallBackground: return ((GameObject)Instantiate(_wallBackgroundPrefab)).GetComponent<WallBackground>();
			case ReusableObjectType.TutorialTrigger: return ((GameObject)Instantiate(_tutorialTriggerPrefab)).GetComponent<TutorialTrigger>();
			case ReusableObjectType.Tutorial: return ((GameObject)Instantiate(_tutorialPrefab)).GetComponent<Tutorial>();
			// The circular saw path uses the generic BasicReusableObject component rather than a
			// dedicated type.
			case ReusableObjectType.CircularSawPath: return ((GameObject)Instantiate(_circularPathPrefab)).GetComponent<BasicReusableObject>();
			case ReusableObjectType.ShockArea: return ((GameObject)Instantiate(_shockAreaPrefab)).GetComponent<ShockArea>();
			case ReusableObjectType.ShockAreaSmall: return ((GameObject)Instantiate(_shockAreaSmallPrefab)).GetComponent<ShockAreaSmall>();

		}

		return null;
	}

	/// <summary>
	/// Score.EndOfLevel always runs first. Outside rush mode the gameplay music is muted by setting
	/// its volume to 0 rather than stopping it, the menu music starts, and IsLevelClear is set
	/// before the menus camera and the level-clear screen are shown. In rush mode the flow skips
	/// the screen and goes straight to LevelManager.NextLevel.
	/// </summary>
	public static void EndOfLevel() {
		// Score
		Score.EndOfLevel();
		if (!LevelManager.WorldStatistic.IsRush) {
			MusicGamePlay.Volume = 0;
			MusicMenu.Play();

			IsLevelClear = true;
			MenusCamera.gameObject.active = true;
			LevelClearScript.Show();
		} else {
			LevelManager.NextLevel();
		}
	}
    
	/// <summary>
	/// Without a running GameManager the current scene is simply reloaded; otherwise the normal
	/// end-of-level flow above runs.
	/// </summary>
	public static void NextLevel() {
		if (!HaveInstance) {
            Application.LoadLevel(Application.loadedLevelName);
		} else {
			EndOfLevel();
		}
	}
	
	/// <summary>
	/// Thresholds are checked from highest down, so 150 gives Silver, 275 or more gives Diamond,
	/// and only a negative score gives None.
	/// </summary>
	public static TrophyType Trophy(int score) {
		if (score >= 275) return TrophyType.Diamond;
		if (score >= 200) return TrophyType.Gold;
		if (score >= 100) return TrophyType.Silver;
		if (score >=  0) return TrophyType.Bronze;
		
		return TrophyType.None;
	}

    /// <summary>
    /// Add the transform to a parallax group with the same distance layer as the transform.
    /// </summary>
    /// <param name="layer">The transform distance layer</param>
    public static void AddTransformToParallaxGroup(Transform transform, int layer)
    {
        // The first transform for a layer creates a group from the template, registers it in both
        // the list and the dictionary, and names it after the layer, for example "ParallaxGroup3".
        // Config is called on every add, including for groups that already exist.
        if (!_parallaxGroupsDictionary.ContainsKey(layer))
        {
            ParallaxGroup parallaxGroup = ((GameObject)Instantiate(_staticParallaxGroup)).GetComponent<ParallaxGroup>();
            _parallaxGroups.Add(parallaxGroup);
            _parallaxGroupsDictionary[layer] = parallaxGroup;
            parallaxGroup.name = "ParallaxGroup" + layer;
        } 

        _parallaxGroupsDictionary[layer].Config(layer);
        // Setting Transform.parent keeps the object's world position, so joining a group does not
        // move it on screen.
        transform.parent = _parallaxGroupsDictionary[layer].transform;
    }

    public static void UpdateParallaxGrops()
    {
        // Calls ManualUpdate on each group in creation order. Update does not call this method, so
        // another script has to call it each frame for the groups to move.
        for (int i = 0, count = _parallaxGroups.Count; i < count; i++)
        {
            _parallaxGroups[i].ManualUpdate();
        }
    }

    public static void DestroyParallaxGrops()
    {        
        // Each group's children are detached first, always taking child 0 because every detach
        // shrinks the count. This way the transforms added by AddTransformToParallaxGroup are not
        // destroyed along with their group. Both collections are emptied afterwards so later adds
        // build new groups.
        for (int i = 0, count = _parallaxGroups.Count; i < count; i++)
        {
            ParallaxGroup group = _parallaxGroups[i];
            while (group.transform.childCount > 0)
            {
                group.transform.GetChild(0).parent = null;
            }
            Destroy(group.gameObject);
        }        
        _parallaxGroupsDictionary.Clear();
        _parallaxGroups.Clear();
    }
	
	/// <summary>
	/// DeactivateAll has to run before DestroyAll, because DestroyAll sets ReusableObjectsFactory
	/// to null. The "menu" target is written to the GoTo key and saved to disk before the loading
	/// scene is loaded.
	/// </summary>
	public static void GoToMenu() {
		// desabilita a musica do game play
		MusicGamePlay.Stop();
		// habilita a musica do menu
		MusicMenu.Play();
		// desativa todos os porquinhos (jÃ¡ que no menu eles nÃ£o tem resetbehavior
		ReusableObjectsFactory.DeactivateAll();
		// destroy de todos os gameobjects desnecessarios
		DestroyAll();

		// manda pulara para o menu assim que o loading carregar
		PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "menu");
		
		PlayerPrefs.Save();
		
		Application.LoadLevel("loading");
	}

	#region Store
	
	/// <summary>
	/// Records that nuts were bought, then maps the product id to an index in the nut item's
	/// Quantities, so "nutspackage03" grants Quantities[2]. An unknown id is logged and grants one
	/// nut. The granted amount is shown in a queued popup, the purchase sound plays, and any
	/// NutsPurchased subscribers are notified last.
	/// </summary>
	public static void NutsPurchaseSucceeded(string productId) {
		PlayerPrefs.SetInt(PlayerPrefsKeys.BoughtNuts.ToString(), 1);
		
		var quantity = 0;
		
		switch (productId) {
		case "nutspackage01": 
			quantity = ItemsManager[ItemType.Nut].Quantities[0]; 
			// The page name is "Store_" followed by the enum name of ItemType.Nut.
			LogEvent("Store_" + ItemType.Nut, "Nuts", "Buy", "NutsPackage01", 1);
			break;
		case "nutspackage02": 
			quantity = ItemsManager[ItemType.Nut].Quantities[1]; 
			LogEvent("Store_" + ItemType.Nut, "Nuts", "Buy", "NutsPackage02", 1);
			break;
		case "nutspackage03": 
			quantity = ItemsManager[ItemType.Nut].Quantities[2]; 
			LogEvent("Store_" + ItemType.Nut, "Nuts", "Buy", "NutsPackage03", 1);
			break;
		case "nutspackage04": 
			quantity = ItemsManager[ItemType.Nut].Quantities[3]; 
			LogEvent("Store_" + ItemType.Nut, "Nuts", "Buy", "NutsPackage04", 1);
			break;
		default:
			Debug.Log("produto nÃ£o cadastrado:" + productId);
			quantity = 1;
			break;
		}
		
		ItemsManager[ItemType.Nut].Add(quantity);

        var bodyMessage = string.Format(Strings.Get(StringsKeys.PurchaseSuccededContent), quantity);

		PopupScript.EnqueueShow(new PopupItem(
			Strings.Get(StringsKeys.PurchaseSuccededTitle),
			bodyMessage,
			StringsKeys.Ok, 
			delegate {},
			delegate {}));
		FX_Purchase.Play();

		if (GameManager.NutsPurchased != null) GameManager.NutsPurchased();
	}
	
	/// <summary>
	/// Queues a failure popup and plays the failure sound; the player's nut count is not changed.
	/// </summary>
	public static void NutsPurchaseFailed(string productId) {
		PopupScript.EnqueueShow(new PopupItem(
			Strings.Get(StringsKeys.PurchaseFailedTitle),
			Strings.Get(StringsKeys.PurchaseFailedContent),
			StringsKeys.Ok, 
			delegate {},
			delegate{}));
		FX_PurchaseFail.Play();
	}
	
	/// <summary>
	/// Grants a rotating daily reward when the last play date is exactly the day before today;
	/// DateTime.Today has no time of day, so the check works on calendar days. On the first run the
	/// stored date defaults to today, so no bonus is given and the count stays 0. A gap of more
	/// than one day resets the count to 0 without a reward. A second call on the same day, or a
	/// stored date later than today, changes nothing but the saved date. Returns true only when a
	/// reward was granted.
	/// </summary>
	public static bool GiveBonus() {
		var hasAchievedNewDay = false;
		
		var today = DateTime.Today;
		
		var lastDate = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(PlayerPrefsKeys.LastPlayedDate.ToString(), today.Ticks.ToString())));
		
		var consecutiveDays = PlayerPrefs.GetInt(PlayerPrefsKeys.ConsecutiveDays.ToString(), 0);
		
		if (lastDate.AddDays(1) == today) {
			FX_Achievement.Play();
			
			// The remainder cycles the reward through shield, checkpoint and skip, while integer
			// division raises the amount every three days. For example, a count of 4 gives a
			// remainder of 1, which grants 1 + 4/3 = 2 checkpoints.
			var consecutive = consecutiveDays % 3;
			var quantity = 1 + (consecutiveDays / 3);
			
			var itemName = string.Empty;
			
			switch (consecutive) {
			case 0: ItemsManager[ItemType.Shield].Add(quantity); itemName = Strings.Get(StringsKeys.ShieldDisplayName); break;
			case 1: ItemsManager[ItemType.Checkpoint].Add(quantity); itemName = Strings.Get(StringsKeys.CheckpointDisplayName); break;
			case 2: ItemsManager[ItemType.Skip].Add(quantity); itemName = Strings.Get(StringsKeys.SkipDisplayName); break;
			}

			// Only the confirm action plays a sound; the second delegate passed to the popup does
			// nothing.
			Action firstAction = delegate {
		        FX_ButtonForward.Play();
		    };
		    
		    var message = string.Format(Strings.Get(StringsKeys.ConsecutiveBonusContent), quantity, itemName);
		    

			PopupScript.EnqueueShow(new PopupItem(
				Strings.Get(StringsKeys.ConsecutiveBonusTitle),
				message,
                StringsKeys.Ok,
		        firstAction,
				delegate {}));
			
			// The count grows only when a reward was given, so it equals the number of consecutive
			// rewarded days.
			consecutiveDays++;
			
			hasAchievedNewDay = true;
		} else if (lastDate.AddDays(1) < today) {
			consecutiveDays = 0;
		}
		
		// Today's date is always saved, whichever branch ran, so the next call compares against
		// this day.
		PlayerPrefs.SetInt(PlayerPrefsKeys.ConsecutiveDays.ToString(), consecutiveDays);
		PlayerPrefs.SetString(PlayerPrefsKeys.LastPlayedDate.ToString(), today.Ticks.ToString());
		PlayerPrefs.Save();

        // On Android and iOS the Tapjoy point balance is requested on every call, whether or not a
        // bonus was given.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        TapjoyPlugin.GetTapPoints();
		
		return hasAchievedNewDay;
	}

    #endregion

    /// <summary>
    /// Forwards the event to Google analytics only when its instance exists; otherwise the event is
    /// silently dropped.
    /// </summary>
    public static void LogEvent(string page, string category, string action, string label, int value)
    {
        if (Google.analytics != null)
            Google.analytics.logEvent(page, category, action, label, value);


    }



}
