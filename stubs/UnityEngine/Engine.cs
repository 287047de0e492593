// Stand-in for the Unity player loop (engine host side): scenes, frames, script messages, Destroy, Instantiate.
// The example and the tests drive it: RegisterScene, LoadScene, Frame, input injection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> Output = Console.WriteLine;
		public static void Print(string line) { Output(line); }

		// Exceptions thrown by scripts: written to stderr and kept here; the frame goes on (as in Unity).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo[]> methods = new Dictionary<Tuple<Type, string>, MethodInfo[]>();
		static bool building;
		static string pendingLoad;
		static float fixedTime;

		public static bool Quit { get; internal set; }
		public static Vector3 MousePosition { get; set; } = new Vector3(400, 240, 0);
		public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

		internal static void Register(GameObject go) { objects.Add(go); }

		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		internal static string SceneName(int index)
		{
			if (index < 0 || index >= scenes.Count)
				throw new ArgumentException("no scene registered at index " + index);
			return scenes[index].Key;
		}

		internal static void QueueLoad(string name) { pendingLoad = name; }

		// Destroys what DontDestroyOnLoad did not keep, then builds the scene; Awake/OnEnable run once it is built.
		public static void LoadScene(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
				throw new ArgumentException("no scene registered as " + name);
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && (object)go.transform.parent == null && !go.kept)
					DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			Application.loadedLevelName = name;
			Application.loadedLevel = index;
			Print("scene: " + name);
			building = true;
			try
			{
				scenes[index].Value();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in objects.ToArray())
				if ((object)go.transform.parent == null)
					Refresh(go);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !Quit; i++)
				Frame();
		}

		// One frame of 1/60 s: Start, FixedUpdate and physics (while time runs), Update, OnGUI,
		// then the deferred Destroy and Application.LoadLevel. What scripts asked for between frames
		// (called by the host: a tap, an OS message) is done first: Unity would have run those calls
		// inside a frame and done it at that frame's end, before any further Update.
		public static void Frame()
		{
			EndFrame();
			Time.BeginFrame();
			Input.BeginFrame();
			RunStarts();
			fixedTime += Time.deltaTime;
			while (Time.timeScale > 0 && fixedTime >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedTime -= Time.fixedDeltaTime;
				float deltaTime = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.deltaTime = deltaTime;
			}
			Broadcast("Update");
			Input.inGui = true;
			Broadcast("OnGUI");
			Input.inGui = false;
			EndFrame();
		}

		// The deferred Destroy, then Application.LoadLevel.
		static void EndFrame()
		{
			while (toDestroy.Count > 0)
			{
				Object[] batch = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
			objects.RemoveAll(o => o.destroyed);
			if (pendingLoad != null)
			{
				string name = pendingLoad;
				pendingLoad = null;
				LoadScene(name);
			}
		}

		// Start for every live script that has not started; scripts made live by a Start get theirs too.
		static void RunStarts()
		{
			for (int round = 0; round < 100; round++)
			{
				var waiting = LiveScripts().Where(s => !s.started).ToList();
				if (waiting.Count == 0)
					return;
				foreach (MonoBehaviour script in waiting)
					if (script.live && !script.started && !script.destroyed)
					{
						script.started = true;
						Call(script, "Start", null, false);
					}
			}
		}

		static List<MonoBehaviour> LiveScripts()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed)
					foreach (Component c in go.components)
						if (c is MonoBehaviour s && s.live && !s.destroyed)
							list.Add(s);
			return list;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour script in LiveScripts())
				if (script.started && script.live && !script.destroyed)
					Call(script, message, null, false);
		}

		// Tells the scripts of go's subtree what changed (Awake the first time, OnEnable, OnDisable).
		internal static void Refresh(GameObject go)
		{
			if (building || (object)go == null || go.destroyed)
				return;
			var changed = new List<Component>();
			Collect(go.transform, changed);
			foreach (Component c in changed)
				Apply(c, c.ShouldLive);
		}

		static void Collect(Transform t, List<Component> changed)
		{
			foreach (Component c in t._gameObject.components)
				if (c.ShouldLive != c.live)
					changed.Add(c);
			foreach (Transform child in t.children)
				Collect(child, changed);
		}

		static void Apply(Component c, bool live)
		{
			if (c.live == live || (live && c.ShouldLive == false))
				return;
			c.live = live;
			if (!(c is MonoBehaviour script))
				c.LiveChanged();
			else if (live)
			{
				if (!script.awoken)
				{
					script.awoken = true;
					Call(script, "Awake", null, false);
				}
				if (script.live)
					Call(script, "OnEnable", null, false);
			}
			else
				Call(script, "OnDisable", null, false);
		}

		// Calls a message on a script by name (private ones and those of base classes too): with value when
		// the method takes one parameter, or the method without parameters.
		internal static void Call(MonoBehaviour script, string name, object value, bool withValue)
		{
			MethodInfo[] found = Methods(script.GetType(), name);
			MethodInfo method = withValue && found[1] != null ? found[1] : found[0] ?? found[1];
			if (method == null)
				return;
			try
			{
				object[] args = null;
				if (method == found[1])
				{
					Type type = method.GetParameters()[0].ParameterType;
					if (value == null || type.IsInstanceOfType(value))
						args = new[] { value ?? (type.IsValueType ? Activator.CreateInstance(type) : null) };
					else if (type.IsEnum)
						args = new[] { Enum.Parse(type, value.ToString()) };
					else
						args = new[] { Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture) };
				}
				method.Invoke(script, args);
			}
			catch (Exception e)
			{
				Exception error = e is TargetInvocationException ? e.InnerException : e;
				Exceptions.Add(error);
				Console.Error.WriteLine("exception in " + script.GetType().Name + "." + name + ": " + error);
			}
		}

		// [method without parameters, method with one parameter], most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			if (!methods.TryGetValue(key, out MethodInfo[] found))
			{
				found = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.ContainsGenericParameters)
						{
							int n = m.GetParameters().Length;
							if (n < 2 && found[n] == null)
								found[n] = m;
						}
				methods[key] = found;
			}
			return found;
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed)
				return;
			if (obj is GameObject || obj is Component)
				toDestroy.Add(obj);
			else
				obj.destroyed = true;
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				var all = new List<Transform>();
				Subtree(go.transform, all);
				foreach (Transform t in all)
					foreach (Component c in t._gameObject.components.ToArray())
						Finish(c);
				foreach (Transform t in all)
					t._gameObject.destroyed = true;
				if ((object)go.transform.parent != null)
					RemoveRef(go.transform.parent.children, go.transform);
			}
			else if (obj is Component c && !(c is Transform))
			{
				Finish(c);
				RemoveRef(c._gameObject.components, c);
			}
		}

		static void Finish(Component c)
		{
			if (c.destroyed)
				return;
			Apply(c, false);
			if (c is MonoBehaviour script && script.awoken)
				Call(script, "OnDestroy", null, false);
			c.destroyed = true;
		}

		// By reference: a destroyed Object equals every other destroyed one (Unity's null).
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0)
				list.RemoveAt(i);
		}

		static void Subtree(Transform t, List<Transform> all)
		{
			all.Add(t);
			foreach (Transform child in t.children)
				Subtree(child, all);
		}

		internal static void Keep(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target)._gameObject;
			go.transform.root._gameObject.kept = true;
		}

		internal static Object[] FindSceneObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
				{
					if (type.IsInstanceOfType(go))
						list.Add(go);
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c) && !c.destroyed)
							list.Add(c);
				}
			return list.ToArray();
		}

		// "A/B/C": the root object named A (active or not), then child by child.
		public static GameObject FindPath(string path)
		{
			string[] parts = path.Split('/');
			GameObject root = objects.FirstOrDefault(o => !o.destroyed && (object)o.transform.parent == null && o.name == parts[0]);
			Transform t = (object)root == null ? null : root.transform;
			for (int i = 1; i < parts.Length && (object)t != null; i++)
				t = t.FindChild(parts[i]);
			return (object)t == null ? null : t.gameObject;
		}

		// Clones the hierarchy with its components; references inside it point to the clone.
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original)._gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(source.transform, null, map, pairs);
			foreach (var pair in pairs)
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			clone.name = source.name + "(Clone)";
			clone._active = true;
			clone.transform.localPosition = position ?? source.transform.position;
			clone.transform.localRotation = rotation ?? source.transform.rotation;
			Refresh(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject from = source._gameObject;
			var go = new GameObject(from.name) { tag = from.tag, layer = from.layer };
			go._active = from._active;
			map[from] = go;
			map[source] = go.transform;
			go.transform.CopyFrom(source, parent);
			foreach (Component c in from.components)
				if (!(c is Transform) && !c.destroyed)
				{
					var copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy._gameObject = go;
					go.components.Add(copy);
					map[c] = copy;
					pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				}
			foreach (Transform child in source.children)
				CloneTree(child, go.transform, map, pairs);
			return go;
		}

		// Engine objects in the clone are swapped for their copies; arrays, lists and [Serializable] classes of
		// the game are copied; delegates on cloned scripts are bound to the copies; anything else is shared.
		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (map.TryGetValue(value, out object mapped))
				return mapped;
			Type type = value.GetType();
			if (value is Object)
				return value;
			if (value is Delegate d)
			{
				if (d.Target != null && d.GetInvocationList().Length == 1 && map.TryGetValue(d.Target, out object target))
					return Delegate.CreateDelegate(type, target, d.Method);
				return value;
			}
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				map[value] = copy;
				if (!type.GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++)
						copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(Remap(item, map));
				return copy;
			}
#pragma warning disable SYSLIB0050 // only reads the flag
			if (type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly)
#pragma warning restore SYSLIB0050
			{
				object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				map[value] = copy;
				for (Type t = type; t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		// Input for the next frame.
		public static void Touch(bool down) { Input.Inject(down); }
		public static void Key(KeyCode key) { Input.Inject(key); }
		public static void PressGui(string label) { GUI.Press(label); }

		// A new run (tests; the example's editor scenes): a clean engine (no objects, time 0, default settings,
		// no input); registered scenes stay.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			toDestroy.Clear();
			pendingLoad = null;
			fixedTime = 0;
			building = false;
			Quit = false;
			Exceptions.Clear();
			MousePosition = new Vector3(400, 240, 0);
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Physics.Reset();
			Random.Reset();
			AudioListener.volume = 1f;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			QualitySettings.vSyncCount = 1;
		}
	}
}
