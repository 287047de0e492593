using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests: a clean engine with the example's scenes, a fresh PlayerPrefs file and the printed lines.
public abstract class GameTest : IDisposable
{
	static bool _registered;
	readonly string _prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	protected readonly List<string> Printed = new List<string>();

	protected GameTest()
	{
		if (!_registered)
		{
			Example.RegisterScenes();
			_registered = true;
		}
		PlayerPrefs.FilePath = _prefs;
		Engine.Reset();
		Example.NewRun();
		Engine.Output = Printed.Add;
	}

	// Plays a level as the stage select starts it (world 1..4, level 1..30), then its first frame.
	protected static void Play(int world, int level)
	{
		GameplayScenes.SelectLevel(world, world < 3 ? 1 : 2, level - 1);
		Engine.LoadScene("gameplay");
		Engine.Frame();
	}

	protected static Player Player
	{
		get { return GameObject.Find("Player").GetComponent<Player>(); }
	}

	protected static Vector3 Pos
	{
		get { return Player.transform.position; }
	}

	// Runs frames until done holds, at most max; whether it held.
	protected static bool Within(Func<bool> done, int max = 2000)
	{
		for (int i = 0; i < max && !done(); i++)
			Engine.Frame();
		return done();
	}

	// The same, failing the test when it never holds.
	protected static void Until(Func<bool> done, int max = 2000)
	{
		Assert.True(Within(done, max));
	}

	// Runs typed commands as the example does.
	protected void Run(params string[] commands)
	{
		foreach (var command in commands)
			Example.Command(command);
	}

	// What `screen` shows after "path: " on the line of the object at path (null when none).
	protected string Screen(string path)
	{
		var from = Printed.Count;
		Run("screen");
		return Printed.Skip(from).Where(p => p.StartsWith("  " + path + ": ")).Select(p => p.Substring(path.Length + 4)).FirstOrDefault();
	}

	protected bool Saw(string line)
	{
		return Printed.Any(p => p.Contains(line));
	}

	public void Dispose()
	{
		Engine.Output = Console.WriteLine;
		File.Delete(_prefs);
	}
}
