/*
 * Runs the program and the gameplay scene end to end: the entry point, the hop through the loading
 * scene, a shipped level's bounds and movement, and a level written out and read back. PlayLevel
 * selects a level and runs two frames. Placed snapshots the placed objects as sorted strings, so
 * two loads compare regardless of object order.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FrozenFramework.Patterns;
using UnityEngine;
using Xunit;

// The program starts on the title, "loading" hops on, levels load and play.
public class StartTests : GameTest
{
	static void PlayLevel(int level)
	{
		GameplayScenes.SelectLevel(1, 1, level);
		Engine.LoadScene("gameplay");
		Engine.Frames(2);
	}

	// (name, x, y) of every placed level object, rounded to the unit.
	static string[] Placed()
	{
		// Objects count as placed when they carry an IOriginator component. Rounding and sorting
		// keep the list stable against small offsets and scene order.
		return Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponents(typeof(IOriginator)).Length > 0)
			.Select(o => o.name + " " + Math.Round(o.transform.position.x) + " " + Math.Round(o.transform.position.y)).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void ProgramStartsOnTheTitle()
	{
		Console.SetIn(new StringReader(""));
		Example.Main();
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("panels: Title", Printed);
		Assert.True(Saw("PanelManager/Title/PlayButton/Label: Play"));
	}

	[Fact]
	public void LoadingGoesOnToTheSceneGoToNames()
	{
		PlayLevel(0);
		Printed.Clear();
		Run("click MenusCamera/HUD/PauseButton", "click MenusCamera/Pause/LeftPanel/MenuButton", "frames 5");
		// The pause menu's Menu button stores the target scene in GoTo and loads the loading
		// scene, which then moves on to it.
		Assert.Equal("menu", PlayerPrefs.GetString("GoTo"));
		Assert.Equal(new[] { "scene: loading", "scene: menu" }, Printed.Where(p => p.StartsWith("scene: ")));
		Run("screen");
		Assert.Contains("panels: Title", Printed);
	}

	[Fact]
	public void ShippedLevelLoadsAndThePlayerRunsRightAlongTheFloor()
	{
		// The bounds are first set to 100 on every side, so the checks show the level load
		// replacing them with the floor's extent widened by 5.
		GameManager.SetLevelBounds(100, 100, 100, 100);
		PlayLevel(0);
		var floor = Engine.Objects.Where(o => o.active && o.GetComponent<NormalPlatform>() != null).Select(o => o.transform.position).ToList();
		Assert.True(floor.Count > 3);
		Assert.NotNull(GameObject.Find("Vortex"));
		Assert.Equal(floor.Min(p => p.x) - 5, GameManager.LevelLeft);
		Assert.Equal(floor.Max(p => p.x) + 5, GameManager.LevelRight);
		var player = GameObject.Find("Player").transform;
		var start = player.position;
		Engine.Frames(120);
		Assert.True(player.position.x > start.x + 3);
		// The y check is to one decimal place, so the player runs along the floor without falling.
		Assert.Equal(start.y, player.position.y, 1);
	}

	[Fact]
	public void LevelWrittenByCreateLevelButtonLoadsBackTheSameObjects()
	{
		// Application.dataPath is redirected through its private field to a fresh temp folder, so
		// the written level lands there. The finally block restores the path and deletes the
		// folder even when an assertion fails.
		var field = typeof(Application).GetField("_dataPath", BindingFlags.NonPublic | BindingFlags.Static);
		var dataPath = Application.dataPath;
		var temp = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(temp, "Resources", "SerializadedLevels"));
		field.SetValue(null, temp);
		try
		{
			Engine.LoadScene("01_05");
			var edited = Placed();
			Run("gui Create Level");
			Assert.True(File.Exists(Path.Combine(temp, "Resources", "SerializadedLevels", "01_05.bytes")));
			// the only level file there is the first of package 1
			Example.NewRun();
			PlayLevel(0);
			Assert.Equal(edited, Placed());
		}
		finally
		{
			field.SetValue(null, dataPath);
			Directory.Delete(temp, true);
		}
	}
}
