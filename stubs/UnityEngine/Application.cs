// Stand-in for Unity's Application, Time, Debug, QualitySettings, SleepTimeout, RuntimePlatform and SystemLanguage (engine).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		static string _dataPath;

		/// <summary>
		/// Fixed at Android in this stub; Unity reports the platform the game actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always English here, so Strings loads English.txt; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; }

		// The game's src/ folder (it holds Resources/): env GAME_DATA_PATH, else found walking up from the
		// current folder or the program's folder.
		public static string dataPath
		{
			get
			{
				if (_dataPath == null)
					_dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Search(Directory.GetCurrentDirectory())
						?? Search(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "src");
				return _dataPath;
			}
		}

		static string Search(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources")))
					return Path.Combine(d.FullName, "src");
			return null;
		}

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) { Engine.QueueLoad(name); }
		public static void LoadLevel(int index) { Engine.QueueLoad(Engine.SceneName(index)); }

		public static void OpenURL(string url) { Engine.Print("url: " + url); }

		public static void Quit()
		{
			Engine.Print("quit");
			Engine.Quit = true;
		}
	}

	// A frame is 1/60 s of real time; deltaTime and time follow timeScale.
	public static class Time
	{
		const float Frame = 1f / 60f;
		static double _time, _realtime;

		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 1/60 and read-only here; in Unity it defaults to 0.02 and scripts can set it.
		/// </summary>
		public static float fixedDeltaTime { get { return Frame; } }
		public static float time { get { return (float)_time; } }
		public static float realtimeSinceStartup { get { return (float)_realtime; } }
		public static float timeScale { get; set; } = 1f;

		internal static void BeginFrame()
		{
			_realtime += Frame;
			deltaTime = Frame * timeScale;
			_time += deltaTime;
		}

		internal static void Reset()
		{
			_time = _realtime = 0;
			deltaTime = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Print("log: " + message); }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
