// The prefabs (what the game's prefab assets hold) for every kind GameManager creates, built in code.
// Each prefab is an object kept under an inactive root "Prefabs", so it takes no part in the scene
// until it is instantiated: root script, sprite with the animation names the code plays, tag,
// colliders (solid or trigger), rigidbody where the code needs one, and the children it looks up.
// Sizes are in world units: platforms 4 x 1, the player 1 x 1.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Works through one static Set at a time. Create makes a new Set, stores it in _set and runs the
/// Build methods, which all register their prefabs through Prefab into that same Set. Fill then
/// copies from whichever Set it is given. Before Create has run, _set is null, so Prefab and the
/// Build methods only work during or after Create.
/// </summary>
static class Prefabs
{
	// The prefabs of one scene by kind, plus the parallax group every scenery layer is cloned from.
	public class Set
	{
		/// <summary>
		/// Parent of every object made here, registered or not: PistonBot and CircularSawMini hang
		/// under it too. Deactivating it leaves all of them inactive in the hierarchy.
		/// </summary>
		public GameObject Root;
		/// <summary>
		/// Kept under Root but never added to ByType, so the indexer cannot return it; Fill copies
		/// it from this field instead.
		/// </summary>
		public GameObject ParallaxGroup;
		/// <summary>
		/// Filled by Prefab with one entry per kind. Building a kind a second time replaces its
		/// entry, so the last object built for that kind wins.
		/// </summary>
		public readonly Dictionary<ReusableObjectType, GameObject> ByType = new Dictionary<ReusableObjectType, GameObject>();

		/// <summary>
		/// Reads ByType directly, so asking for a kind that no Build method made throws
		/// KeyNotFoundException rather than returning null.
		/// </summary>
		public GameObject this[ReusableObjectType type]
		{
			get { return ByType[type]; }
		}
	}

	// Kinds drawn as scenery (DefaultEnvironment); the FrontCano pieces stand in front of the level.
	public static readonly ReusableObjectType[] Scenery =
	{
		ReusableObjectType.Cano01, ReusableObjectType.Cano01b, ReusableObjectType.Cano02, ReusableObjectType.Cano02b,
		ReusableObjectType.Cano03, ReusableObjectType.Cano04, ReusableObjectType.JuntaCano01, ReusableObjectType.JuntaCanoMenor01,
		ReusableObjectType.Case01, ReusableObjectType.Case02, ReusableObjectType.Case03, ReusableObjectType.Case04,
		ReusableObjectType.Case05, ReusableObjectType.Case06, ReusableObjectType.Case07,
		ReusableObjectType.FrontCano01, ReusableObjectType.FrontCano02, ReusableObjectType.FrontCano03, ReusableObjectType.FrontCano04,
		ReusableObjectType.FrontCano05, ReusableObjectType.FrontCano06, ReusableObjectType.FrontCano07, ReusableObjectType.FrontCano08,
		ReusableObjectType.FrontCano09, ReusableObjectType.Escotilha01, ReusableObjectType.Ralo01, ReusableObjectType.Valve01,
		ReusableObjectType.Window01, ReusableObjectType.Window02, ReusableObjectType.Arrow, ReusableObjectType.ArrowSupport,
		ReusableObjectType.Hold, ReusableObjectType.HoldBig, ReusableObjectType.LightSign01, ReusableObjectType.Gas01,
		ReusableObjectType.Caldeira01, ReusableObjectType.Prensa01, ReusableObjectType.Conector01, ReusableObjectType.Conector02,
	};

	/// <summary>
	/// Each entry follows Sprite's format: "walk*" loops, "bate:0.3" plays for 0.3 s, and "shock"
	/// plays for the default 0.5 s. The body and its Eyes and SuperEyes children all get this same
	/// list, so each layer knows every name the player plays.
	/// </summary>
	static readonly string[] PlayerAnims = { "walk*", "bate:0.3", "shock", "explode", "smash", "cut", "win:1", "winAfter*", "fall*", "speed*", "jump*", "wait*" };
	/// <summary>
	/// Shared by the platforms that switch between a resting look and a triggered look.
	/// </summary>
	static readonly string[] PowerAnims = { "idle*", "active*" };
	/// <summary>
	/// Shared by the two trigger platforms and the bridge, which all have an off state and an on
	/// state.
	/// </summary>
	static readonly string[] SwitchAnims = { "off*", "on*" };

	/// <summary>
	/// The set Create is building: Prefab writes into its ByType, and the Build methods parent
	/// objects under its Root.
	/// </summary>
	static Set _set;

	/// <summary>
	/// Each call makes a fresh Set and root, so calling it twice leaves two independent trees, and
	/// _set then points at the newer one. Inside a Build method the order matters: a prefab that
	/// another one references (the shadow, horn, saw, missile, tutorial) is built before the prefab
	/// that holds it.
	/// </summary>
	public static Set Create()
	{
		_set = new Set();
		_set.Root = Build.Obj("Prefabs");
		// Done before any child is added, so no prefab is active in the hierarchy at any point
		// while it is put together.
		_set.Root.active = false;
		_set.ParallaxGroup = Build.Obj("ParallaxGroup", _set.Root);
		_set.ParallaxGroup.AddComponent<ParallaxGroup>();

		BuildPlayer();
		BuildPlatforms();
		BuildVortex();
		BuildHazards();
		BuildBossX2();
		BuildBossX3();
		BuildNuts();
		BuildScenery();
		BuildOthers();
		return _set;
	}

	// Fills every prefab field of the GameManager.
	public static void Fill(GameManager gm, Set s)
	{
		// Every assignment goes through the Set's indexer. A kind missing from the set throws at
		// that point, leaving the fields above it already set and those below it unassigned by
		// this call.
		gm._parallaxGroup = s.ParallaxGroup;
		gm._playerPrefab = s[ReusableObjectType.Player];
		gm._vortexPrefab = s[ReusableObjectType.Vortex];
		gm._brakePlatformPrefab = s[ReusableObjectType.BrakePlatform];
		gm._bridgePlatformPrefab = s[ReusableObjectType.BridgePlatform];
		gm._bridgeTriggerPlatformPrefab = s[ReusableObjectType.BridgeTriggerPlatform];
		gm._directionSwitchPlatformPrefab = s[ReusableObjectType.DirectionSwitchPlatform];
		gm._doubleJumpPlatformPrefab = s[ReusableObjectType.DoubleJumpPlatform];
		gm._gravitySwitchPlatformPrefab = s[ReusableObjectType.GravitySwitchPlatform];
		gm._jumpPlatformPrefab = s[ReusableObjectType.JumpPlatform];
		gm._normalPlatformPrefab = s[ReusableObjectType.NormalPlatform];
		gm._speedPlatformPrefab = s[ReusableObjectType.SpeedPlatform];
		gm._spikesPlatformPrefab = s[ReusableObjectType.SpikesPlatform];
		gm._teleportPlatformPrefab = s[ReusableObjectType.TeleportPlatform];
		gm._shadowPrefab = s[ReusableObjectType.Shadow];
		gm._trapPlatformPrefab = s[ReusableObjectType.TrapPlatform];
		gm._bumpPlatformPrefab = s[ReusableObjectType.BumpPlatform];
		gm._boostPlatformPrefab = s[ReusableObjectType.BoostPlatform];
		gm._waitPlatformPrefab = s[ReusableObjectType.WaitPlatform];
		gm._neutralPlatformPrefab = s[ReusableObjectType.NeutralPlatform];
		gm._spikedBallPlatformPrefab = s[ReusableObjectType.SpikedBallPlatform];
		gm._wallWalkPlatformPrefab = s[ReusableObjectType.WallWalkPlatform];
		gm._spikedBallSmallPlatformPrefab = s[ReusableObjectType.SpikedBallSmallPlatform];
		gm._tNTPlatformPrefab = s[ReusableObjectType.TNTPlatform];
		gm._doorPlatformPrefab = s[ReusableObjectType.DoorPlatform];
		gm._doorTriggerPlatformPrefab = s[ReusableObjectType.DoorTriggerPlatform];
		gm._pistonPrefab = s[ReusableObjectType.Piston];
		gm._x1Prefab = s[ReusableObjectType.X1];
		gm._circularSawPrefab = s[ReusableObjectType.CircularSaw];
		gm._shockAreaPrefab = s[ReusableObjectType.ShockArea];
		gm._shockAreaSmallPrefab = s[ReusableObjectType.ShockAreaSmall];
		gm._bossX2Prefab = s[ReusableObjectType.BossX2];
		gm._bossX2HornPrefab = s[ReusableObjectType.BossX2Horn];
		gm._bossX2ShootTargetPrefab = s[ReusableObjectType.BossX2ShootTarget];
		gm._bossX2ShootTriggerPrefab = s[ReusableObjectType.BossX2ShootTrigger];
		gm._bossX2WalkTriggerPrefab = s[ReusableObjectType.BossX2WalkTrigger];
		gm._bossX2SawTargetPrefab = s[ReusableObjectType.BossX2SawTarget];
		gm._bossX2SawTriggertPrefab = s[ReusableObjectType.BossX2SawTrigger];
		gm._bossX2SawPrefab = s[ReusableObjectType.BossX2Saw];
		gm._bossX3Prefab = s[ReusableObjectType.BossX3];
		gm._bossX3MissilePrefab = s[ReusableObjectType.BossX3Missile];
		gm._nutPrefab = s[ReusableObjectType.Nut];
		gm._goldenNutAPrefab = s[ReusableObjectType.GoldenNutA];
		gm._goldenNutBPrefab = s[ReusableObjectType.GoldenNutB];
		gm._goldenNutCPrefab = s[ReusableObjectType.GoldenNutC];
		gm._cano01Prefab = s[ReusableObjectType.Cano01];
		gm._cano01bPrefab = s[ReusableObjectType.Cano01b];
		gm._cano02Prefab = s[ReusableObjectType.Cano02];
		gm._cano02bPrefab = s[ReusableObjectType.Cano02b];
		gm._cano03Prefab = s[ReusableObjectType.Cano03];
		gm._cano04Prefab = s[ReusableObjectType.Cano04];
		gm._juntaCano01Prefab = s[ReusableObjectType.JuntaCano01];
		gm._juntaCanoMenor01Prefab = s[ReusableObjectType.JuntaCanoMenor01];
		gm._case01Prefab = s[ReusableObjectType.Case01];
		gm._case02Prefab = s[ReusableObjectType.Case02];
		gm._case03Prefab = s[ReusableObjectType.Case03];
		gm._case04Prefab = s[ReusableObjectType.Case04];
		gm._case05Prefab = s[ReusableObjectType.Case05];
		gm._case06Prefab = s[ReusableObjectType.Case06];
		gm._case07Prefab = s[ReusableObjectType.Case07];
		gm._frontCano01Prefab = s[ReusableObjectType.FrontCano01];
		gm._frontCano02Prefab = s[ReusableObjectType.FrontCano02];
		gm._frontCano03Prefab = s[ReusableObjectType.FrontCano03];
		gm._frontCano04Prefab = s[ReusableObjectType.FrontCano04];
		gm._frontCano05Prefab = s[ReusableObjectType.FrontCano05];
		gm._frontCano06Prefab = s[ReusableObjectType.FrontCano06];
		gm._frontCano07Prefab = s[ReusableObjectType.FrontCano07];
		gm._frontCano08Prefab = s[ReusableObjectType.FrontCano08];
		gm._frontCano09Prefab = s[ReusableObjectType.FrontCano09];
		gm._escotilha01Prefab = s[ReusableObjectType.Escotilha01];
		gm._ralo01Prefab = s[ReusableObjectType.Ralo01];
		gm._valve01Prefab = s[ReusableObjectType.Valve01];
		gm._window01Prefab = s[ReusableObjectType.Window01];
		gm._window02Prefab = s[ReusableObjectType.Window02];
		gm._hold = s[ReusableObjectType.Hold];
		gm._holdBig = s[ReusableObjectType.HoldBig];
		gm._arrowPrefab = s[ReusableObjectType.Arrow];
		gm._arrowSupportPrefab = s[ReusableObjectType.ArrowSupport];
		gm._lightsignPrefab = s[ReusableObjectType.LightSign01];
		gm._gas01Prefab = s[ReusableObjectType.Gas01];
		gm._caldeira01Prefab = s[ReusableObjectType.Caldeira01];
		gm._prensa01Prefab = s[ReusableObjectType.Prensa01];
		gm._conector1Prefab = s[ReusableObjectType.Conector01];
		gm._conector2Prefab = s[ReusableObjectType.Conector02];
		gm._tutorialPrefab = s[ReusableObjectType.Tutorial];
		gm._tutorialTriggerPrefab = s[ReusableObjectType.TutorialTrigger];
		gm._circularPathPrefab = s[ReusableObjectType.CircularSawPath];
		gm._wallBackgroundPrefab = s[ReusableObjectType.WallBackground];
	}

	// A prefab of the given kind (named after it unless told otherwise).
	static GameObject Prefab(ReusableObjectType type, string tag = null, string name = null)
	{
		// Without a name the object takes the enum member's name, so ReusableObjectType.Piston
		// gives an object called "Piston".
		var go = Build.Obj(name ?? type.ToString(), _set.Root);
		// A null tag leaves the object's tag untouched.
		if (tag != null)
			go.tag = tag;
		// Indexer assignment rather than Add, so a repeated kind overwrites its entry instead of
		// throwing.
		_set.ByType[type] = go;
		return go;
	}

	// A sprite with animations: "name*" loops, "name:seconds" lasts that long, "name" lasts 0.5 s.
	static PackedSprite Sprite(GameObject go, params string[] anims)
	{
		// Called with no names (shadow, saw path, scenery, wall), it yields a sprite with no
		// animations, whose size the caller then sets.
		var sprite = go.AddComponent<PackedSprite>();
		foreach (var anim in anims)
		{
			// The "*" test comes first, so a name ending in "*" always loops, even if it holds a
			// ":", and TrimEnd strips every trailing "*". For "bate:0.3" the split gives "bate"
			// and "0.3". That value is parsed with the invariant culture, so the dot reads as a
			// decimal point under any system locale and the result is 0.3.
			if (anim.EndsWith("*"))
				sprite.AddAnim(anim.TrimEnd('*'), true);
			else if (anim.Contains(":"))
				sprite.AddAnim(anim.Split(':')[0], false, float.Parse(anim.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture));
			else
				sprite.AddAnim(anim);
		}
		return sprite;
	}

	/// <summary>
	/// Width and height are in world units with a fixed depth of 1. The trigger flag defaults to
	/// false, which gives a solid collider.
	/// </summary>
	static BoxCollider Box(GameObject go, float width, float height, bool trigger = false)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Every caller except the player passes useGravity false. Kinematic bodies (piston, missile,
	/// shield children) are moved by code, not by physics forces.
	/// </summary>
	static Rigidbody Body(GameObject go, float mass, bool useGravity, bool kinematic)
	{
		var body = go.AddComponent<Rigidbody>();
		body.mass = mass;
		body.useGravity = useGravity;
		body.isKinematic = kinematic;
		return body;
	}

	// The child whose trigger tells its parent about a shielded player (KilledByShield). Its own
	// kinematic body keeps its trigger messages away from a parent that has a rigidbody (ownBody false:
	// it is part of its parent's body).
	static void ShieldCollider(GameObject parent, float width, float height, bool ownBody = true)
	{
		var go = Build.Obj("ShieldAffectedCollider", parent);
		Box(go, width, height, true);
		// With ownBody false the child gets no body, so its trigger counts as part of the parent's
		// rigidbody. Only the missile asks for that.
		if (ownBody)
			Body(go, 1, false, true);
		go.AddComponent<ShieldAffectedCollider>();
	}

	static DefaultFX Fx(GameObject go, float length)
	{
		// The AudioSource's clip is named after the object and given the length passed in. Callers
		// such as the shock areas then change this same source.
		go.AddComponent<AudioSource>().clip = new AudioClip(go.name, length);
		var fx = go.AddComponent<DefaultFX>();
		// DefaultFX's list holds that one clip, read back from the source just added, so the
		// source and the FX share it.
		fx._fxs = new AudioClip[] { go.GetComponent<AudioSource>().clip };
		return fx;
	}

	static void BuildPlayer()
	{
		// Built before the player because the Player script holds it as _shadowPrefab. It is a 1 x
		// 1 sprite with no animations.
		var shadow = Prefab(ReusableObjectType.Shadow);
		Sprite(shadow).SetSize(1, 1);
		shadow.AddComponent<Shadow>();

		var go = Prefab(ReusableObjectType.Player, "Player");
		Sprite(go, PlayerAnims);
		Box(go, 1, 1);
		// Mass is 100/17, about 5.88. The player is the only body here that uses gravity and is
		// not kinematic.
		Body(go, 100f / 17f, true, false);
		Sprite(Build.Obj("Eyes", go), PlayerAnims);
		Sprite(Build.Obj("SuperEyes", go), PlayerAnims);
		// Plays "powerOn" looping and "powerDown" once for 0.5 s, and starts hidden.
		Sprite(Build.Obj("Shield", go), "powerOn*", "powerDown").Hide(true);
		go.AddComponent<Player>()._shadowPrefab = shadow;
	}

	// A solid 4 x 1 platform tagged with its PlatformType name.
	static GameObject Platform<T>(ReusableObjectType type, string tag, params string[] anims) where T : Component
	{
		var go = Prefab(type, tag);
		Sprite(go, anims);
		// A 4 x 1 box centered on the object spans x −2 to 2 and y −0.5 to 0.5. It is solid
		// because no trigger flag is passed.
		Box(go, 4, 1);
		// T is the platform's script, so one call gives the tag, the animations and the script
		// together.
		go.AddComponent<T>();
		return go;
	}

	static void BuildPlatforms()
	{
		// Three looping idle looks (idle0 to idle2) and nothing else.
		Platform<NormalPlatform>(ReusableObjectType.NormalPlatform, "Normal", "idle0*", "idle1*", "idle2*");
		// A looping idle and a looping active animation for each of the four directions.
		Platform<JumpPlatform>(ReusableObjectType.JumpPlatform, "Jump", "idle_up*", "idle_right*", "idle_down*", "idle_left*", "up*", "right*", "down*", "left*");
		Platform<DoubleJumpPlatform>(ReusableObjectType.DoubleJumpPlatform, "DoubleJump", PowerAnims);
		Platform<SpeedPlatform>(ReusableObjectType.SpeedPlatform, "Speed", PowerAnims);
		Platform<DirectionSwitchPlatform>(ReusableObjectType.DirectionSwitchPlatform, "DirectionSwitch", "active*");
		Platform<GravitySwitchPlatform>(ReusableObjectType.GravitySwitchPlatform, "GravitySwitch", PowerAnims);
		// "break" has no suffix, so it plays once for 0.5 s.
		Platform<TrapPlatform>(ReusableObjectType.TrapPlatform, "Trap", "idle*", "active*", "break");
		Platform<BrakePlatform>(ReusableObjectType.BrakePlatform, "Brake", PowerAnims);
		Platform<TeleportPlatform>(ReusableObjectType.TeleportPlatform, "Teleport", PowerAnims);
		Platform<WaitPlatform>(ReusableObjectType.WaitPlatform, "Wait", "active*");
		Platform<WallWalkPlatform>(ReusableObjectType.WallWalkPlatform, "WallWalk", PowerAnims);
		// "active:2" plays once for 2 s, and "explode" for 0.5 s.
		Platform<TNTPlatform>(ReusableObjectType.TNTPlatform, "TNT", "idle*", "active:2", "explode");
		Platform<BoostPlatform>(ReusableObjectType.BoostPlatform, "Boost", PowerAnims);
		Platform<SpikesPlatform>(ReusableObjectType.SpikesPlatform, "Spikes", "active*");
		Platform<NeutralPlatform>(ReusableObjectType.NeutralPlatform, "Neutral", "active*");
		Platform<BridgeTriggerPlatform>(ReusableObjectType.BridgeTriggerPlatform, "BridgeTrigger", SwitchAnims);
		Platform<DoorTriggerPlatform>(ReusableObjectType.DoorTriggerPlatform, "DoorTrigger", SwitchAnims);
		// Bump has no code of its own: a plain solid body (tagged Normal, as are the bridge and the door).
		Platform<BumpPlatform>(ReusableObjectType.BumpPlatform, "Normal", "active*");

		// Spiked balls skip Platform because they are not 4 x 1: the big one is a 2 x 2 solid box,
		// the small one 1 x 1.
		var ball = Prefab(ReusableObjectType.SpikedBallPlatform, "SpikedBall");
		Sprite(ball, "active*");
		Box(ball, 2, 2);
		ball.AddComponent<SpikedBallPlatform>();
		var smallBall = Prefab(ReusableObjectType.SpikedBallSmallPlatform, "SpikedBallSmall");
		Sprite(smallBall, "active*");
		Box(smallBall, 1, 1);
		smallBall.AddComponent<SpikedBallSmallPlatform>();

		// Open bridge: only its two ends are solid; closing it enables the whole deck.
		var bridge = Prefab(ReusableObjectType.BridgePlatform, "Normal");
		Sprite(bridge, SwitchAnims);
		// The 4 x 1 deck collider exists from the start but disabled, so only the end pieces below
		// are solid until code enables it.
		Box(bridge, 4, 1).enabled = false;
		foreach (var side in new[] { "LeftCollider", "RightCollider" })
		{
			// Offsets of −1.5 and 1.5 from the deck's center put each 1 x 1 end over the outermost
			// unit of the 4-wide deck: x −2 to −1 and x 1 to 2.
			var end = Build.Obj(side, bridge, side == "LeftCollider" ? -1.5f : 1.5f, 0);
			// The ends carry the same "Normal" tag as the deck, so a hit on an end reports the
			// same tag as a hit on the deck.
			end.tag = "Normal";
			Box(end, 1, 1);
		}
		bridge.AddComponent<BridgePlatform>();

		// Closed door: a 1 x 4 wall; open, only its raised top stays solid.
		var door = Prefab(ReusableObjectType.DoorPlatform, "Normal");
		Sprite(door, "idle*", "open");
		// This centered 1 x 4 box spans y −2 to 2.
		Box(door, 1, 4);
		// At y 2.5 the 1 x 1 OpenCollider spans y 2 to 3, just above the closed wall's top edge.
		var open = Build.Obj("OpenCollider", door, 0, 2.5f);
		open.tag = "Normal";
		Box(open, 1, 1);
		door.AddComponent<DoorPlatform>();
	}

	static void BuildVortex()
	{
		var go = Prefab(ReusableObjectType.Vortex);
		Sprite(go, "idle*", "unlock");
		// The 2 x 2 box is a trigger, so the player passes into the vortex rather than landing on
		// it.
		Box(go, 2, 2, true);
		// The loop from 1 to 3 gives children Hedgehog1, Hedgehog2 and Hedgehog3, each with the
		// same four animations.
		for (int i = 1; i <= 3; i++)
			Sprite(Build.Obj("Hedgehog" + i, go), "idle0*", "idle1*", "happy*", "sad*");
		go.AddComponent<Vortex>();
	}

	static void BuildHazards()
	{
		// Piston: a 2 x 2 head on a kinematic body: its top is solid (the safe top a player can stand
		// on), the rest is the trigger that smashes a player it strikes down on. The bot (the part it
		// leaves behind) is instantiated once per piston.
		var bot = Build.Obj("PistonBot", _set.Root);
		// Built with Build.Obj rather than Prefab, so it is not in ByType. Only the Piston script
		// reaches it, through _pistonBotPrefab.
		Sprite(bot, "with*", "without*").SetSize(2, 2);
		var piston = Prefab(ReusableObjectType.Piston, "Piston");
		Sprite(piston, "idle*", "smash");
		Fx(piston, 0.3f);
		Body(piston, 1, false, true);
		// The head spans y −1 to 1. This 2 x 0.5 solid box, centered at y 0.75, covers y 0.5 to 1:
		// the top quarter.
		Box(piston, 2, 0.5f).center = new Vector3(0, 0.75f, 0);
		// At y −0.25 a trigger 1.5 high covers y −1 to 0.5, meeting the solid top. At 1.8 wide it
		// stays 0.1 inside each side of the head.
		Box(Build.Obj("InsideCollider", piston, 0, -0.25f), 1.8f, 1.5f, true);
		// The 2.4 x 2.4 shield box reaches 0.2 past each side of the 2 x 2 head.
		ShieldCollider(piston, 2.4f, 2.4f);
		piston.AddComponent<Piston>()._pistonBotPrefab = bot;

		var x1 = Prefab(ReusableObjectType.X1, "X1");
		Sprite(x1, "active*");
		Box(x1, 1, 1);
		// A body that neither uses gravity nor is kinematic, the same setup BossX3 gets.
		Body(x1, 1, false, false);
		// The Talk child sits 1.2 above. "show" plays 0.5 s, and the three numbered shows play 1 s
		// each.
		Sprite(Build.Obj("Talk", x1, 0, 1.2f), "show", "show0:1", "show1:1", "show2:1");
		ShieldCollider(x1, 1.6f, 1.6f);
		x1.AddComponent<X1>();

		var path = Prefab(ReusableObjectType.CircularSawPath, null, "CircularSawPath");
		Sprite(path).SetSize(1, 1);
		// The path uses the generic BasicReusableObject script, so its kind is also stored on that
		// script.
		path.AddComponent<BasicReusableObject>()._reusableObjectType = ReusableObjectType.CircularSawPath;
		// Like PistonBot, it is kept out of ByType; only the saw's script holds it.
		var mini = Build.Obj("CircularSawMini", _set.Root);
		Sprite(mini, "hide", "show");
		var saw = Prefab(ReusableObjectType.CircularSaw);
		Sprite(saw, "active*");
		var sawCollider = saw.AddComponent<SphereCollider>();
		// A radius of 0.75 gives a trigger sphere 1.5 across, which fits inside the 1.8 x 1.8
		// shield box.
		sawCollider.radius = 0.75f;
		sawCollider.isTrigger = true;
		ShieldCollider(saw, 1.8f, 1.8f);
		var script = saw.AddComponent<CircularSaw>();
		script._circularSawPathPrefab = path;
		script._circularSawMiniPrefab = mini;

		// Shock areas hum (a looping sound) while they are active.
		var shock = Prefab(ReusableObjectType.ShockArea);
		Sprite(shock, "active*");
		// Loop is set on the source that Fx made. Example.Screen lists looping sources that are
		// playing, so an active shock area shows up among its sounds.
		Fx(shock, 1).GetComponent<AudioSource>().loop = true;
		shock.AddComponent<ShockArea>();
		var smallShock = Prefab(ReusableObjectType.ShockAreaSmall);
		Sprite(smallShock, "active*");
		Fx(smallShock, 1).GetComponent<AudioSource>().loop = true;
		smallShock.AddComponent<ShockAreaSmall>();
	}

	static void BuildBossX2()
	{
		// Horn and saw are built first because BossX2's script holds them as _hornPrefab and
		// _sawPrefab.
		var horn = Prefab(ReusableObjectType.BossX2Horn);
		Sprite(horn, "idle*");
		Box(horn, 1, 0.5f, true);
		ShieldCollider(horn, 1.6f, 1.2f);
		horn.AddComponent<BossX2Horn>();

		var saw = Prefab(ReusableObjectType.BossX2Saw);
		Sprite(saw, "idle*", "off*");
		var sawCollider = saw.AddComponent<SphereCollider>();
		sawCollider.radius = 0.75f;
		sawCollider.isTrigger = true;
		ShieldCollider(saw, 1.8f, 1.8f);
		saw.AddComponent<BossX2Saw>();

		// Box returns the collider, so .gameObject leads back to the prefab to add the script. All
		// three triggers are 1 x 3.
		Box(Prefab(ReusableObjectType.BossX2WalkTrigger), 1, 3, true).gameObject.AddComponent<BossX2WalkTrigger>();
		Box(Prefab(ReusableObjectType.BossX2ShootTrigger), 1, 3, true).gameObject.AddComponent<BossX2ShootTrigger>();
		Box(Prefab(ReusableObjectType.BossX2SawTrigger), 1, 3, true).gameObject.AddComponent<BossX2SawTrigger>();
		// The two targets get no collider and no sprite, only their script.
		Prefab(ReusableObjectType.BossX2ShootTarget).AddComponent<BossX2ShootTarget>();
		Prefab(ReusableObjectType.BossX2SawTarget).AddComponent<BossX2SawTarget>();

		var boss = Prefab(ReusableObjectType.BossX2);
		Sprite(boss, "walk*", "shooting", "damage", "die:1");
		Box(boss, 2, 2, true);
		// HornPoint sits 1.2 left of and 0.3 above the center, and SawPoint sits 1.2 below it.
		// Both are empty children with no components added here.
		Build.Obj("HornPoint", boss, -1.2f, 0.3f);
		Build.Obj("SawPoint", boss, 0, -1.2f);
		var script = boss.AddComponent<BossX2>();
		script._hornPrefab = horn;
		script._sawPrefab = saw;
	}

	static void BuildBossX3()
	{
		var missile = Prefab(ReusableObjectType.BossX3Missile, "BossX3Missile");
		Sprite(missile, "idle*", "explode");
		// A kinematic body, so that it meets walls; its shield collider is part of it (a body of its
		// own would meet the missile itself and blow it up at launch).
		Box(missile, 0.8f, 0.4f, true);
		Body(missile, 1, false, true);
		ShieldCollider(missile, 1.4f, 1, false);
		missile.AddComponent<BossX3Missile>();

		var boss = Prefab(ReusableObjectType.BossX3, "BossX3");
		// "missileCharge:0.8" lasts 0.8 s, and "damage" uses the default 0.5 s.
		Sprite(boss, "idle*", "damage", "explosion:1", "missileCharge:0.8", "beamCharge:1", "beamFire:1");
		Box(boss, 2, 2);
		Body(boss, 1, false, false);
		// Launch and the BeamCharge sprite share x 1.2, to the boss's right.
		Build.Obj("Launch", boss, 1.2f, 0.5f);
		Sprite(Build.Obj("BossX3BeamCharge", boss, 1.2f, 0), "charge*");
		// The beam: 14 trigger pieces in a row in front of the boss.
		for (int i = 0; i < 14; i++)
		{
			// Piece i sits at x 1.5 + i, so pieces 0 to 13 run from 1.5 to 14.5. Each is 1 wide,
			// so together they cover x 1 to 15 with no gaps.
			var beam = Build.Obj("BossX3Beam" + i, boss, 1.5f + i, 0);
			beam.tag = "BossX3Beam";
			Sprite(beam, "idle*");
			// Each piece is 0.6 high, lower than the boss's 2 x 2 box.
			Box(beam, 1, 0.6f, true);
			beam.AddComponent<BossX3Beam>();
		}
		boss.AddComponent<BossX3>()._bossX3MissilePrefab = missile;
	}

	static void BuildNuts()
	{
		var nuts = new[] { ReusableObjectType.Nut, ReusableObjectType.GoldenNutA, ReusableObjectType.GoldenNutB, ReusableObjectType.GoldenNutC };
		foreach (var type in nuts)
		{
			// The tag is the kind's own name, such as "GoldenNutA", so the four kinds differ by
			// tag while all of them use the same Nut script.
			var go = Prefab(type, type.ToString());
			Sprite(go, "idle*", "inv*");
			var sphere = go.AddComponent<SphereCollider>();
			// A radius of 0.5 makes the trigger sphere 1 unit across.
			sphere.radius = 0.5f;
			sphere.isTrigger = true;
			go.AddComponent<Nut>();
		}
	}

	static void BuildScenery()
	{
		foreach (var type in Scenery)
		{
			// Decided by name prefix, so only the nine FrontCano kinds in Scenery count as front.
			bool front = type.ToString().StartsWith("FrontCano");
			var go = Prefab(type);
			// Front pieces get layer 9 and draw layer 2. Every other scenery kind gets layer 8 and
			// draw layer −4.
			go.layer = front ? 9 : 8;
			// Every scenery kind shares a 3 x 3 sprite with no animations.
			Sprite(go).SetSize(3, 3);
			var scenery = go.AddComponent<DefaultEnvironment>();
			// The kind is stored on the script, as with the saw path, because DefaultEnvironment
			// serves every scenery kind.
			scenery._reusableObjectType = type;
			scenery._drawLayer = front ? 2 : -4;
		}
	}

	static void BuildOthers()
	{
		// Built before its trigger, which holds it as _tutorialPrefab.
		var tutorial = Prefab(ReusableObjectType.Tutorial);
		Sprite(tutorial, "open", "close");
		Build.Text("Text", tutorial);
		tutorial.AddComponent<Tutorial>();

		var trigger = Prefab(ReusableObjectType.TutorialTrigger);
		// A 1 x 4 trigger, the same size as the closed door's wall.
		Box(trigger, 1, 4, true);
		trigger.AddComponent<TutorialTrigger>()._tutorialPrefab = tutorial;

		var wall = Prefab(ReusableObjectType.WallBackground);
		// A 28.5 x 16 sprite with no animations and no collider.
		Sprite(wall).SetSize(28.5f, 16);
		wall.AddComponent<WallBackground>();
	}
}
