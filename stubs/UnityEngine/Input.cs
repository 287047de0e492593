// Stand-in for Unity's Input, KeyCode, GUI, Gizmos, Screen, Camera and GUIText (engine): the host injects
// touches, keys and OnGUI button presses for the next frame (Engine.Touch/Key/PressGui).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }

	public static class Input
	{
		static bool _pendingDown, _pendingUp, _down, _up;
		static readonly List<KeyCode> _pendingKeys = new List<KeyCode>(), _keys = new List<KeyCode>();
		internal static bool inGui;

		internal static void Inject(bool down)
		{
			if (down)
				_pendingDown = true;
			else
				_pendingUp = true;
		}

		internal static void Inject(KeyCode key) { _pendingKeys.Add(key); }

		internal static void BeginFrame()
		{
			_down = _pendingDown;
			_up = _pendingUp;
			_pendingDown = _pendingUp = false;
			_keys.Clear();
			_keys.AddRange(_pendingKeys);
			_pendingKeys.Clear();
			GUI.BeginFrame();
		}

		internal static void Reset()
		{
			_pendingDown = _pendingUp = _down = _up = inGui = false;
			_pendingKeys.Clear();
			_keys.Clear();
		}

		public static Vector3 mousePosition { get { return Engine.MousePosition; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
		/// <summary>
		/// Held keys are not modelled here: unlike Unity, where GetKey stays true for as long as a
		/// key is held, it is true only in the frame after Engine.Key, the same as GetKeyDown.
		/// </summary>
		public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }
	}

	public static class GUI
	{
		static readonly List<string> _pending = new List<string>(), _pressed = new List<string>();

		internal static void Press(string label) { _pending.Add(label); }

		internal static void BeginFrame()
		{
			_pressed.Clear();
			_pressed.AddRange(_pending);
			_pending.Clear();
		}

		internal static void Reset()
		{
			_pending.Clear();
			_pressed.Clear();
		}

		// True once, in the OnGUI of the frame after Engine.PressGui(text).
		public static bool Button(Rect position, string text) { return Input.inGui && _pressed.Remove(text); }
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 480 here, while Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// The first live camera on an object tagged "MainCamera".
		public static Camera mainCamera
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (!go.destroyed && go.tag == "MainCamera")
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.ShouldLive)
								return c;
				return null;
			}
		}

		// Orthographic: orthographicSize world units from the centre to the top edge of the screen.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 p = transform.position;
			float unit = orthographicSize / (Screen.height / 2f);
			return new Vector3(p.x + (position.x - Screen.width / 2f) * unit, p.y + (position.y - Screen.height / 2f) * unit, p.z + position.z);
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; }
	}
}
