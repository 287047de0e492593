// The editor scenes "01_01".."01_30" and "02_01".."02_30": a placeholder layout made of prefab instances,
// the Main Camera and the CreateLevelButton object, whose "Create Level" writes
// src/Resources/SerializadedLevels/<scene>.bytes (the level files are made this way).
// Layout: a floor of platforms from x 0 to the Vortex (the player starts on it at x 0 and runs right),
// the level's special platforms in the floor (without a tap each is plain floor), and the rest off
// the path: hazards above it (piston, saw), X1 in a walled box above, spikes, bridge, door, TNT and
// shock areas on a line high above.
using System.Collections.Generic;
using UnityEngine;

static class EditorScenes
{
	// The special kinds of each level by number; every level also has the floor, nuts, golden nuts
	// A, B and C and two scenery pieces. "Bridge", "Door" and "Teleport" place a pair; "Tutorial" a tip.
	static readonly string[] Package1 =
	{
		"", "Tutorial JumpPlatform", "SpeedPlatform", "DoubleJumpPlatform", "DirectionSwitchPlatform",
		"GravitySwitchPlatform", "TrapPlatform", "BrakePlatform", "Bridge", "SpikesPlatform",
		"Teleport", "WaitPlatform", "BoostPlatform", "NeutralPlatform", "SpikedBallPlatform",
		"Piston", "X1", "CircularSaw", "WallWalkPlatform", "BumpPlatform",
		"Door", "SpikedBallSmallPlatform", "TNTPlatform", "ShockArea", "ShockAreaSmall",
		"JumpPlatform SpeedPlatform Piston", "Teleport SpikesPlatform X1", "GravitySwitchPlatform CircularSaw Bridge", "Door WaitPlatform TNTPlatform", "BossX2",
	};

	static readonly string[] Package2 =
	{
		"JumpPlatform DoubleJumpPlatform", "SpeedPlatform BrakePlatform", "DirectionSwitchPlatform SpikesPlatform", "GravitySwitchPlatform Piston", "TrapPlatform X1",
		"Bridge CircularSaw", "Teleport WaitPlatform", "BoostPlatform NeutralPlatform", "WallWalkPlatform SpikedBallPlatform", "Door TNTPlatform",
		"BumpPlatform ShockArea", "SpikedBallSmallPlatform ShockAreaSmall", "JumpPlatform Piston X1", "SpeedPlatform CircularSaw", "Teleport Door",
		"Bridge WallWalkPlatform", "GravitySwitchPlatform TNTPlatform", "WaitPlatform SpikesPlatform", "BoostPlatform X1 Piston", "BossX2",
		"JumpPlatform CircularSaw", "DoubleJumpPlatform Door", "TrapPlatform Bridge", "DirectionSwitchPlatform ShockArea", "NeutralPlatform SpikedBallPlatform",
		"Teleport X1", "BrakePlatform Piston", "WallWalkPlatform CircularSaw", "SpeedPlatform TNTPlatform ShockAreaSmall", "BossX3",
	};

	// Kinds placed on the line high above the path (y 16), out of the player's reach.
	static readonly ReusableObjectType[] Above =
	{
		ReusableObjectType.SpikesPlatform, ReusableObjectType.SpikedBallPlatform, ReusableObjectType.SpikedBallSmallPlatform,
		ReusableObjectType.TNTPlatform, ReusableObjectType.ShockArea, ReusableObjectType.ShockAreaSmall,
	};

	static Prefabs.Set _prefabs;

	public static void Register()
	{
		for (int package = 1; package <= 2; package++)
			for (int number = 1; number <= 30; number++)
			{
				int p = package, n = number;
				Engine.RegisterScene(string.Format("{0:00}_{1:00}", p, n), () => BuildLevel(p, n));
			}
	}

	// Editor scenes are opened on their own: what an earlier scene kept (DontDestroyOnLoad) is set aside
	// while one is loaded, so that CreateLevelButton saves only the level, and comes back when it is left.
	class SetAside : MonoBehaviour
	{
		public List<GameObject> _kept = new List<GameObject>();

		void OnDestroy()
		{
			foreach (var go in _kept)
				if (go != null)
					go.active = true;
		}
	}

	static void BuildLevel(int package, int number)
	{
		var camera = Build.Obj("Main Camera", null, 0, 0, -10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 10;
		var aside = camera.AddComponent<SetAside>();
		foreach (var go in Engine.Objects)
			if (go != camera && go.transform.parent == null && go.active)
			{
				go.active = false;
				aside._kept.Add(go);
			}

		_prefabs = Prefabs.Create();
		var specials = (package == 1 ? Package1 : Package2)[number - 1].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		int index = (package - 1) * 30 + number - 1;

		// The player first: the level file must start with it.
		Place(ReusableObjectType.Player, "Player", 0, 1);

		// The floor: slot i is the platform at x 4i; the special platforms take every other slot from
		// slot 2. Bridges and doors go high above, their triggers into the floor.
		var path = new List<(ReusableObjectType type, string name)>();
		var above = new List<(ReusableObjectType type, string name)>();
		foreach (var special in specials)
		{
			if (special == "Teleport")
			{
				path.Add((ReusableObjectType.TeleportPlatform, "TeleportA"));
				path.Add((ReusableObjectType.TeleportPlatform, "TeleportB"));
			}
			else if (special == "Bridge" || special == "Door")
			{
				path.Add((Kind(special + "TriggerPlatform"), special + "1Trigger"));
				above.Add((Kind(special + "Platform"), special + "1"));
			}
			else if (System.Array.IndexOf(Above, Kind(special)) >= 0)
				above.Add((Kind(special), special));
			else if (special.EndsWith("Platform"))
				path.Add((Kind(special), special));
		}

		bool boss = System.Array.IndexOf(specials, "BossX2") >= 0 || System.Array.IndexOf(specials, "BossX3") >= 0;
		int vortexSlot = boss ? 10 : System.Math.Max(7, 2 * path.Count + 3);
		int firstSlot = System.Array.IndexOf(specials, "BossX3") >= 0 ? -9 : 0;
		for (int slot = firstSlot; slot <= vortexSlot + 1; slot++)
		{
			int k = slot / 2 - 1;
			if (slot < 2 || slot % 2 == 1 || k >= path.Count)
				Place(ReusableObjectType.NormalPlatform, "NormalPlatform", 4 * slot, 0);
			else if (path[k].type == ReusableObjectType.TeleportPlatform)
				// TeleportA and TeleportB send the player to each other.
				Place(path[k].type, path[k].name, 4 * slot, 0).GetComponent<TeleportPlatform>()._otherTeleportPlatformName = path[k].name == "TeleportA" ? "TeleportB" : "TeleportA";
			else
				Place(path[k].type, path[k].name, 4 * slot, 0);
		}
		float vortexX = 4 * vortexSlot;
		Place(ReusableObjectType.Vortex, "Vortex", vortexX, 1.14f);

		for (int i = 0; i < above.Count; i++)
			Place(above[i].type, above[i].name, 8 + 6 * i, 16);

		// Nuts along the path: plain ones and the golden nuts A, B and C in turn.
		string[] nuts = { "Nut", "GoldenNutA", "Nut", "GoldenNutB", "Nut", "GoldenNutC" };
		for (int i = 0; i < nuts.Length; i++)
		{
			Place(Kind(nuts[i]), nuts[i], 6 + i * (vortexX - 12) / 5, 1.5f);
		}

		// Two scenery pieces; over all levels every kind of scenery appears.
		for (int i = 0; i < 2; i++)
		{
			var type = Prefabs.Scenery[(2 * index + i) % Prefabs.Scenery.Length];
			Place(type, type.ToString(), 10 + 8 * i, i == 0 ? 5 : -2);
		}

		foreach (var special in specials)
		{
			switch (special)
			{
				case "Tutorial":
					var trigger = Place(ReusableObjectType.TutorialTrigger, "TutorialTrigger", 6, 1).GetComponent<TutorialTrigger>();
					trigger._text = new[] { StringsKeys.TutorialTap, StringsKeys.TutorialJump };
					break;
				case "Piston":
					// Strikes down to just above the player's head.
					var piston = Place(ReusableObjectType.Piston, "Piston", 22, 9.5f).GetComponent<Piston>();
					piston._chargePosition = new Vector3(22, 9.5f, 0);
					piston._strikePosition = new Vector3(22, 4.5f, 0);
					piston._chargeSpeed = 2;
					piston._strikeSpeed = 6;
					break;
				case "CircularSaw":
					// Runs round a 4 x 3 rectangle above the path.
					var saw = Place(ReusableObjectType.CircularSaw, "CircularSaw", 12, 4.5f).GetComponent<CircularSaw>();
					saw._sequencePositions = new[] { new Vector3(12, 4.5f, 0), new Vector3(16, 4.5f, 0), new Vector3(16, 7.5f, 0), new Vector3(12, 7.5f, 0), new Vector3(12, 4.5f, 0) };
					break;
				case "X1":
					// Walks to and fro on a floor with a wall at each end.
					for (int i = -1; i <= 1; i++)
						Place(ReusableObjectType.NormalPlatform, "NormalPlatform", 12 + 4 * i, 12);
					Place(ReusableObjectType.NormalPlatform, "NormalPlatform", 4, 13);
					Place(ReusableObjectType.NormalPlatform, "NormalPlatform", 20, 13);
					var x1 = Place(ReusableObjectType.X1, "X1", 12, 13).GetComponent<X1>();
					x1._direction = new Vector3(1, -1, 0);
					x1._gravity = new Vector3(0, -1, 0);
					break;
				case "BossX2":
					PlaceBossX2();
					break;
				case "BossX3":
					// Chases the player from far behind, too far for its beam or missiles to reach.
					Place(ReusableObjectType.BossX3, "BossX3", -30, 1.5f).GetComponent<BossX3>()._lives = 0;
					break;
			}
		}

		Build.Obj("CreateLevelButton").AddComponent<CreateLevelButton>();
	}

	// One life: running into it beats it. Its walk trigger on the path brings it down in front of the
	// player; its shoot and saw triggers are out of the way.
	static void PlaceBossX2()
	{
		var boss = Place(ReusableObjectType.BossX2, "BossX2", 24, 4.5f).GetComponent<BossX2>();
		boss._lives = 1;
		var walk0 = new BossX2WalkState();
		walk0.TriggerPosition = new float[] { 8, 1.5f, 0 };
		walk0.EndPosition = new float[] { 24, 4.5f, 0 };
		walk0.Speed = 3;
		var walk1 = new BossX2WalkState();
		walk1.TriggerPosition = new float[] { 0, 40, 0 };
		walk1.EndPosition = new float[] { 20, 1.5f, 0 };
		walk1.Speed = 3;
		boss._bossX2WalkState = new[] { walk0, walk1 };
		var shoot = new BossX2ShootState();
		shoot.TriggerPosition = new float[] { 0, 40, 0 };
		shoot.TargetPosition = new float[] { 24, 40, 0 };
		boss._bossX2ShootState = new[] { shoot };
		var saw = new BossX2SawState();
		saw.TriggerPosition = new float[] { 4, 40, 0 };
		saw.TargetPosition = new float[] { 28, 40, 0 };
		boss._bossX2SawState = new[] { saw };
		// What the boss finds by name when it plays outside the gameplay scene (not saved).
		foreach (var type in new[] { ReusableObjectType.BossX2WalkTrigger, ReusableObjectType.BossX2ShootTrigger, ReusableObjectType.BossX2ShootTarget,
			ReusableObjectType.BossX2SawTrigger, ReusableObjectType.BossX2SawTarget })
			Place(type, type.ToString(), 0, 40);
	}

	static ReusableObjectType Kind(string name)
	{
		return (ReusableObjectType)System.Enum.Parse(typeof(ReusableObjectType), name);
	}

	// An instance of the kind's prefab, named and placed.
	static GameObject Place(ReusableObjectType type, string name, float x, float y)
	{
		var go = (GameObject)Object.Instantiate(_prefabs[type]);
		go.name = name;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}
}
