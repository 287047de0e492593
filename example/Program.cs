// The start: plays the engine's part. Registers the scenes, loads "menu", then reads commands from
// standard input, one a line, and prints what a player sees and hears (see README for the commands).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Example
{
	static bool _registered;

	// Registers every scene once (tests may call it again).
	public static void RegisterScenes()
	{
		if (_registered)
			return;
		_registered = true;
		MenuScenes.Register();
		GameplayScenes.Register();
	}

	public static void Main()
	{
		RegisterScenes();
		Engine.LoadScene("menu");
		// as the player starts, the OS tells the app it is not paused
		foreach (var go in Engine.Objects.ToArray())
			go.SendMessage("OnApplicationPause", false);
		Engine.Frames(3);
		Command("screen");
		string line;
		while (!Engine.Quit && (line = Console.ReadLine()) != null)
			Command(line);
	}

	// Runs one typed command. A script's exception is written to stderr and kept, as the engine does.
	public static void Command(string line)
	{
		try
		{
			Run(line);
		}
		catch (Exception e)
		{
			Engine.Exceptions.Add(e);
			Console.Error.WriteLine("exception in " + line.Trim() + ": " + e);
		}
	}

	static void Run(string line)
	{
		var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return;
		var rest = line.Trim().Substring(words[0].Length).Trim();
		int n;
		switch (words[0])
		{
			case "frames":
				if (words.Length == 2 && int.TryParse(words[1], out n) && n >= 0)
					Engine.Frames(n);
				else
					Engine.Print("error: frames N");
				break;
			case "touch":
			case "release":
				Engine.Touch(words[0] == "touch");
				Engine.Frame();
				break;
			case "key":
				KeyCode key;
				if (words.Length == 2 && Enum.TryParse(words[1], true, out key))
				{
					Engine.Key(key);
					Engine.Frame();
				}
				else
					Engine.Print("error: key <KeyCode>");
				break;
			case "click":
				var target = Engine.FindPath(rest);
				var button = target == null ? null : target.GetComponent<AutoSpriteControlBase>();
				if (button == null)
				{
					Engine.Print("error: no button " + rest);
					break;
				}
				// A tap on a button of the gameplay HUD reaches the game too: for that frame the finger is
				// down where the HUD's camera shows the button (HUD.IsGameTouch keeps it from the player).
				var hud = target.transform.parent == null ? null : target.transform.parent.GetComponent<HUD>();
				var mouse = Engine.MousePosition;
				var at = hud == null ? mouse : ScreenPoint(target.transform.position, hud.transform.parent.GetComponent<Camera>());
				if (target.activeInHierarchy && !Reachable(target))
					Engine.Print("error: " + rest + " can't be reached");
				else if (target.activeInHierarchy && button.Press())
				{
					Engine.MousePosition = at;
					if (hud != null)
						Engine.Touch(true);
					Engine.Frame();
					Engine.MousePosition = mouse;
				}
				else
					Engine.Print("error: " + rest + " is inactive");
				break;
			case "gui":
				Engine.PressGui(rest);
				Engine.Frame();
				break;
			case "send":
				var receiver = words.Length >= 3 ? GameObject.Find(words[1]) : null;
				if (receiver == null)
				{
					Engine.Print(words.Length >= 3 ? "error: no active object " + words[1] : "error: send <object> <method> [arg]");
					break;
				}
				if (words.Length == 3)
					receiver.SendMessage(words[2]);
				else
					receiver.SendMessage(words[2], Arg(string.Join(" ", words.Skip(3))));
				Engine.Frame();
				break;
			case "load":
				// The editor plays an editor scene on its own: a new run, on fresh statics.
				if (EditorScenes.Has(rest))
				{
					Engine.Reset();
					NewRun();
				}
				Engine.LoadScene(rest);
				break;
			case "screen":
				Screen();
				break;
			case "analytics":
				foreach (var e in Google.analytics.Events)
					Engine.Print("analytics: " + e);
				break;
			case "prefs":
				if (System.IO.File.Exists(PlayerPrefs.FilePath))
					foreach (var saved in System.IO.File.ReadAllLines(PlayerPrefs.FilePath))
						Engine.Print("prefs: " + saved);
				break;
			default:
				Engine.Print("error: unknown command " + words[0]);
				break;
		}
	}

	// A new run of the program: the game's statics that outlive a scene start afresh (the menu's one-time
	// set-up, what GameManager keeps of a played level, the count of level clears, the lazily made managers
	// that read PlayerPrefs and the level files).
	public static void NewRun()
	{
		const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(MenuScript).GetField("_doneInit", flags).SetValue(null, false);
		typeof(MenuScript).GetField("_firstTimeUnpause", flags).SetValue(null, true);
		typeof(GameManager).GetProperty("HaveInstance").SetValue(null, false);
		typeof(LevelClearScript).GetProperty("PlayedTimes", flags).SetValue(null, 0);
		GameManager.DestroyAll();
		GameManager.IsPirated = GameManager.QuitWhenClose = GameManager.IsShieldOn = false;
		foreach (var name in new[] { "_levelManager", "_itemsManager", "_skillsManager", "_score" })
			typeof(GameManager).GetField(name, flags).SetValue(null, null);
	}

	// Whether a camera of the scene's UI manager takes touches on the object's layer, as EZ GUI casts them.
	static bool Reachable(GameObject go)
	{
		var ui = Engine.Objects.Select(o => o.GetComponent<UIManager>()).FirstOrDefault(u => u != null);
		return ui != null && ui.uiCameras.Any(c => (c.mask.value & 1 << go.layer) != 0);
	}

	static object Arg(string text)
	{
		bool b;
		int i;
		if (bool.TryParse(text, out b))
			return b;
		if (int.TryParse(text, out i))
			return i;
		return text;
	}

	// The scene, the panels shown, every visible text as "path: text", the UI's sprites, bars and scroll
	// lists, and the looping sounds heard.
	static void Screen()
	{
		Engine.Print("screen: " + Application.loadedLevelName);
		foreach (var go in Engine.Objects.Where(o => o.GetComponent<UIPanelManager>() != null && o.activeInHierarchy))
			Engine.Print("panels: " + string.Join(", ", Engine.Objects.Where(p => p.transform.parent == go.transform && p.activeInHierarchy).Select(p => p.name)));
		foreach (var go in Engine.Objects)
		{
			var toggle = go.GetComponent<UIStateToggleBtn>();
			if (toggle != null && go.activeInHierarchy)
				Engine.Print("  " + Path(go) + ": [" + toggle.StateName + "]");
			var text = go.GetComponent<SpriteText>();
			if (text != null && go.activeInHierarchy && !text.IsHidden() && text.Color.a > 0 && !string.IsNullOrEmpty(text.Text))
				Engine.Print("  " + Path(go) + ": " + text.Text.Trim().Replace("\r", "").Replace("\n", " / "));
		}
		// The sprites shown on the UI (not the buttons), one line for those under one object: each with
		// the animation it plays or, for a progress bar, its value; then where the scroll lists are.
		var sprites = Engine.Objects.Select(o => o.GetComponent<AutoSpriteBase>())
			.Where(p => p != null && (!(p is AutoSpriteControlBase) || p is UIProgressBar) && OnUi(p.gameObject) && !p.IsHidden() && p.Color.a > 0);
		foreach (var group in sprites.GroupBy(p => p.transform.parent))
			Engine.Print("  " + Path(group.Key.gameObject) + ": " + string.Join(", ", group.Select(Shown)));
		foreach (var list in Engine.Objects.Select(o => o.GetComponent<UIScrollList>()).Where(l => l != null && OnUi(l.gameObject)))
			Engine.Print("  " + Path(list.gameObject) + ": scrolled " + Number(list.ScrollPosition));
		// The looping sounds playing (music, hums) and the volume heard.
		foreach (var source in Engine.Objects.Select(o => o.GetComponent<AudioSource>()).Where(a => a != null && a.loop && a.isPlaying))
			Engine.Print("  playing: " + source.gameObject.name + " (volume " + Number(source.volume * AudioListener.volume) + ")");
	}

	// A sprite's name and the animation it plays, or a progress bar's value.
	static string Shown(AutoSpriteBase sprite)
	{
		var bar = sprite as UIProgressBar;
		if (bar != null)
			return sprite.name + " " + Number(bar.Value);
		return sprite.GetCurAnim() == null ? sprite.name : sprite.name + " " + sprite.GetCurAnim().name;
	}

	static bool OnUi(GameObject go)
	{
		return go.activeInHierarchy && (go.layer == Build.UiLayer || go.layer == Build.PopupLayer);
	}

	static string Number(float value)
	{
		return value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}

	// Where an orthographic camera shows a world point, in screen pixels.
	static Vector3 ScreenPoint(Vector3 world, Camera camera)
	{
		var unit = camera.orthographicSize / (UnityEngine.Screen.height / 2f);
		var c = camera.transform.position;
		return new Vector3(UnityEngine.Screen.width / 2f + (world.x - c.x) / unit, UnityEngine.Screen.height / 2f + (world.y - c.y) / unit, 0);
	}

	static string Path(GameObject go)
	{
		var path = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}
}
