// The editor scenes "01_01".."01_30" and "02_01".."02_30": a placeholder layout made of prefab instances,
// the Main Camera and the CreateLevelButton object, whose "Create Level" writes
// src/Resources/SerializadedLevels/<scene>.bytes (the level files are made this way).
// Layout: a floor of platforms from x 0 to the Vortex (the player starts on it at x 0 and runs right),
// the level's special platforms in the floor (without a tap each is plain floor, TNT counts down), the
// hazards on the path (a piston or a saw over the floor after a Wait platform, an X1 walking on it
// after a Jump platform, the bosses), and the rest off the path: spikes, bridge, door and shock areas
// on a line high above. The marks below put some of them on the path instead.
using System.Collections.Generic;
using UnityEngine;

static class EditorScenes
{
	// The special kinds of each level by number; every level also has the floor, nuts, golden nuts
	// A, B and C and two scenery pieces. "Bridge", "Door" and "Teleport" place a pair; "Tutorial" a tip.
	// "A+B": A in the floor (even a kind that otherwise goes above) and B in the floor right after it;
	// "^A": A sits on the floor where the previous special platform ends (a tap on a Jump clears it);
	// "|A": A stands upright as a wall where the previous special platform ends, or at the start.
	static readonly string[] Package1 =
	{
		"", "Tutorial JumpPlatform", "SpeedPlatform", "DoubleJumpPlatform", "|NormalPlatform DirectionSwitchPlatform",
		"GravitySwitchPlatform", "TrapPlatform", "BrakePlatform", "Bridge", "JumpPlatform ^SpikesPlatform",
		"Teleport", "WaitPlatform", "BoostPlatform", "JumpPlatform+NeutralPlatform TNTPlatform+NeutralPlatform", "JumpPlatform ^SpikedBallPlatform",
		"Piston", "X1", "CircularSaw", "WallWalkPlatform |WallWalkPlatform", "BumpPlatform",
		"Door", "JumpPlatform ^SpikedBallSmallPlatform", "TNTPlatform", "ShockArea", "ShockAreaSmall",
		"JumpPlatform SpeedPlatform Piston", "Teleport SpikesPlatform X1", "GravitySwitchPlatform CircularSaw Bridge", "Door WaitPlatform TNTPlatform", "BossX2",
	};

	static readonly string[] Package2 =
	{
		"JumpPlatform DoubleJumpPlatform", "SpeedPlatform BrakePlatform", "DirectionSwitchPlatform SpikesPlatform", "GravitySwitchPlatform Piston", "TrapPlatform X1",
		"Bridge CircularSaw", "Teleport WaitPlatform", "BoostPlatform NeutralPlatform", "WallWalkPlatform SpikedBallPlatform", "Door TNTPlatform",
		"BumpPlatform ShockArea", "JumpPlatform ^SpikedBallSmallPlatform ShockAreaSmall", "JumpPlatform Piston X1", "SpeedPlatform CircularSaw", "Teleport Door",
		"Bridge WallWalkPlatform", "GravitySwitchPlatform TNTPlatform", "WaitPlatform SpikesPlatform", "X1 Piston BoostPlatform", "NormalPlatform NormalPlatform WaitPlatform BossX2",
		"JumpPlatform CircularSaw", "DoubleJumpPlatform Door", "TrapPlatform Bridge", "DirectionSwitchPlatform ShockArea", "NeutralPlatform JumpPlatform ^SpikedBallPlatform",
		"Teleport X1", "BrakePlatform Piston", "WallWalkPlatform CircularSaw", "SpeedPlatform TNTPlatform ShockAreaSmall", "TNTPlatform+JumpPlatform JumpPlatform+JumpPlatform TNTPlatform+JumpPlatform JumpPlatform+JumpPlatform TNTPlatform+JumpPlatform JumpPlatform+JumpPlatform BossX3",
	};

	// Kinds placed on the line high above the path (y 16), out of the player's reach.
	static readonly ReusableObjectType[] Above =
	{
		ReusableObjectType.SpikesPlatform, ReusableObjectType.SpikedBallPlatform, ReusableObjectType.SpikedBallSmallPlatform,
		ReusableObjectType.ShockArea, ReusableObjectType.ShockAreaSmall,
	};

	static Prefabs.Set _prefabs;

	static readonly HashSet<string> Names = new HashSet<string>();

	public static void Register()
	{
		for (int package = 1; package <= 2; package++)
			for (int number = 1; number <= 30; number++)
			{
				int p = package, n = number;
				var name = string.Format("{0:00}_{1:00}", p, n);
				Names.Add(name);
				Engine.RegisterScene(name, () => BuildLevel(p, n));
			}
	}

	// Whether the scene is an editor scene.
	public static bool Has(string scene)
	{
		return Names.Contains(scene);
	}

	static void BuildLevel(int package, int number)
	{
		var camera = Build.Obj("Main Camera", null, 0, 0, -10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 10;

		_prefabs = Prefabs.Create();
		var specials = (package == 1 ? Package1 : Package2)[number - 1].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		int index = (package - 1) * 30 + number - 1;

		// The player first: the level file must start with it.
		Place(ReusableObjectType.Player, "Player", 0, 1);

		// The floor: slot i is the platform at x 4i; the special platforms take every other slot from
		// slot 2. Bridges and doors go high above, their triggers into the floor.
		var path = new List<(ReusableObjectType type, string name)>();
		var above = new List<(ReusableObjectType type, string name)>();
		var next = new Dictionary<int, string>();
		var onFloor = new List<(ReusableObjectType type, float x, float y, float rotation)>();
		// A piston or a saw stands over the floor right after a Wait platform (a plain one before it), an
		// X1 walks on it after a Jump platform (a plain one after it): the path length then.
		var hazards = new Dictionary<string, int>();
		foreach (var special in specials)
		{
			var kind = special.TrimStart('^', '|').Split('+')[0];
			if (special.Contains("+"))
			{
				next[path.Count] = special.Split('+')[1];
				path.Add((Kind(kind), kind));
			}
			else if (special[0] == '^')
				onFloor.Add((Kind(kind), 8 * path.Count + 2, Kind(kind) == ReusableObjectType.SpikedBallPlatform ? 1.5f : 1, 0));
			else if (special[0] == '|')
				onFloor.Add((Kind(kind), path.Count == 0 ? -2.5f : 8 * path.Count + 2, 2.5f, 90));
			else if (special == "Piston" || special == "CircularSaw" || special == "X1")
			{
				path.Add(special == "X1" ? (ReusableObjectType.JumpPlatform, "JumpPlatform") : (ReusableObjectType.NormalPlatform, "NormalPlatform"));
				path.Add(special == "X1" ? (ReusableObjectType.NormalPlatform, "NormalPlatform") : (ReusableObjectType.WaitPlatform, "WaitPlatform"));
				hazards[special] = path.Count;
			}
			else if (special == "Teleport")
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
		int vortexSlot = boss ? 18 : System.Math.Max(7, 2 * path.Count + 3);
		if (hazards.ContainsKey("X1"))
			vortexSlot = System.Math.Max(vortexSlot, 4 * hazards["X1"] + 1);
		int firstSlot = System.Array.IndexOf(specials, "BossX3") >= 0 ? -9 : 0;
		for (int slot = firstSlot; slot <= vortexSlot + 1; slot++)
		{
			int k = slot / 2 - 1;
			if (slot % 2 == 1 && next.ContainsKey(k))
				Place(Kind(next[k]), next[k], 4 * slot, 0);
			else if (slot < 2 || slot % 2 == 1 || k >= path.Count)
				Place(ReusableObjectType.NormalPlatform, "NormalPlatform", 4 * slot, 0);
			else if (path[k].type == ReusableObjectType.TeleportPlatform)
				// TeleportA and TeleportB send the player to each other.
				Place(path[k].type, path[k].name, 4 * slot, 0).GetComponent<TeleportPlatform>()._otherTeleportPlatformName = path[k].name == "TeleportA" ? "TeleportB" : "TeleportA";
			else
				Place(path[k].type, path[k].name, 4 * slot, 0);
		}
		float vortexX = 4 * vortexSlot;
		Place(ReusableObjectType.Vortex, "Vortex", vortexX, 1.14f);
		foreach (var item in onFloor)
			Place(item.type, item.type.ToString(), item.x, item.y).transform.eulerAngles = new Vector3(0, 0, item.rotation);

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
				{
					// Over the floor after its Wait platform, striking down to the floor: 6 units in 0.5 s,
					// timed so that the strike ends as a player who never stopped (6 units a second from
					// x 0.1) is under it; one who waits for it to strike goes on as it rises.
					float x = 4 * (2 * hazards[special] + 1), arrive = (x - 0.1f) / 6;
					int cycles = System.Math.Max(1, (int)System.Math.Round((arrive - 0.5f) / 3));
					var piston = Place(ReusableObjectType.Piston, "Piston", x, 7.5f).GetComponent<Piston>();
					piston._chargePosition = new Vector3(x, 7.5f, 0);
					piston._strikePosition = new Vector3(x, 1.5f, 0);
					piston._strikeSpeed = 12;
					piston._chargeSpeed = 6 / ((arrive - 0.5f) / cycles - 0.5f);
					break;
				}
				case "CircularSaw":
				{
					// Over the floor after its Wait platform: falls from the top of its path through the
					// floor (6 units a second, its path marks laid out along the way) and starts again at
					// the top, timed to cut a player who never stopped as he passes under it.
					float x = 4 * (2 * hazards[special] + 1), drop = x - 0.1f + 1;
					int cycles = System.Math.Max(1, (int)System.Math.Round(drop / 11.5f - 1));
					float top = (drop - 2 * cycles) / (1 + cycles);
					var saw = Place(ReusableObjectType.CircularSaw, "CircularSaw", x, top).GetComponent<CircularSaw>();
					saw._sequencePositions = new[] { new Vector3(x, top, 0), new Vector3(x, -2, 0) };
					break;
				}
				case "X1":
				{
					// Walks left on the path to meet a player who never stopped just after the Jump
					// platform (a tap there jumps over it), turns at the wall behind the start and at the
					// one at the end of the floor.
					float meet = 8 * hazards[special] - 3;
					var x1 = Place(ReusableObjectType.X1, "X1", 2 * meet - 0.1f, 1).GetComponent<X1>();
					x1._direction = new Vector3(-1, -1, 0);
					x1._gravity = new Vector3(0, -1, 0);
					foreach (float wall in new[] { -2.5f, 4 * vortexSlot + 6.5f })
						Place(ReusableObjectType.NormalPlatform, "NormalPlatform", wall, 2.5f).transform.eulerAngles = new Vector3(0, 0, 90);
					break;
				}
				case "BossX2":
					PlaceBossX2(package == 2);
					break;
				case "BossX3":
					// Chases the player 10 units behind, close enough for its beam and missiles: a TNT
					// platform the player touched explodes 2 s later under it (three take its lives); the
					// Jump platforms between them lift him over a beam or a missile.
					Place(ReusableObjectType.BossX3, "BossX3", -10, 1.5f).GetComponent<BossX3>()._lives = 2;
					break;
			}
		}

		Build.Obj("CreateLevelButton").AddComponent<CreateLevelButton>();
	}

	// Three lives; running into it costs it one. Its walk triggers on the path bring it down in front of
	// the player, lift it after each hit and land it further on. Its shoot and saw triggers on the path
	// send the horn and the saw at targets behind the player, except in 02_20 where the second horn,
	// shot as the boss flies over him, goes for the floor ahead: the player who waits on the Wait
	// platform until the boss has landed jumps over that trigger (or the shield knocks the horn off).
	static void PlaceBossX2(bool ahead)
	{
		var boss = Place(ReusableObjectType.BossX2, "BossX2", 24, 5).GetComponent<BossX2>();
		boss._lives = 3;
		// trigger x, end x, end y, speed: hover, land (hit 1), rise, land further (hit 2), rise, land (hit 3)
		float[,] walks = { { 6, 24, 5, 3 }, { 20, 18, 1.5f, 4 }, { 24, 18, 8, 8 }, { 42, 40, 1.5f, 12 }, { 46, 40, 8, 8 }, { 90, 58, 1.5f, 12 } };
		boss._bossX2WalkState = new BossX2WalkState[walks.GetLength(0)];
		for (int i = 0; i < walks.GetLength(0); i++)
		{
			var walk = boss._bossX2WalkState[i] = new BossX2WalkState();
			walk.TriggerPosition = new float[] { walks[i, 0], 1.5f, 0 };
			walk.EndPosition = new float[] { walks[i, 1], walks[i, 2], 0 };
			walk.Speed = walks[i, 3];
		}
		// trigger x, target x, target y
		float[,] shots = ahead ? new float[,] { { 12, 24, 1 }, { 30, 40, 1 } } : new float[,] { { 12, 0, 9 }, { 30, 20, 10 } };
		float[,] saws = { { 22, 10, 1 }, { 44, 32, 1 } };
		boss._bossX2ShootState = new BossX2ShootState[2];
		boss._bossX2SawState = new BossX2SawState[2];
		for (int i = 0; i < 2; i++)
		{
			var shoot = boss._bossX2ShootState[i] = new BossX2ShootState();
			shoot.TriggerPosition = new float[] { shots[i, 0], 1.5f, 0 };
			shoot.TargetPosition = new float[] { shots[i, 1], shots[i, 2], 0 };
			shoot.Speed = 8;
			var saw = boss._bossX2SawState[i] = new BossX2SawState();
			saw.TriggerPosition = new float[] { saws[i, 0], 1.5f, 0 };
			saw.TargetPosition = new float[] { saws[i, 1], saws[i, 2], 0 };
			saw.B = 2;
		}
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
