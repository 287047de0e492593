// Stand-in for Unity's scene objects (engine): Object, Component, Behaviour, MonoBehaviour, GameObject, Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _lastId;
		internal readonly int id = ++_lastId;
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		// Unity's null: a destroyed object equals null.
		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (IsNull(x) || IsNull(y))
				return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target) { Engine.Keep(target); }
		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position, rotation); }
		public static Object[] FindSceneObjectsOfType(Type type) { return Engine.FindSceneObjectsOfType(type); }
	}

	public class Component : Object
	{
		// Engine state: not copied by Instantiate (it copies fields of the subclasses only).
		internal GameObject _gameObject;
		internal bool live;      // last state told to the script (OnEnable/OnDisable)
		internal bool awoken;
		internal bool started;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public Collider collider { get { return _gameObject.collider; } }
		public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

		// Whether the component should get messages now (its object active in the hierarchy, enabled).
		internal virtual bool ShouldLive { get { return !destroyed && _gameObject.activeInHierarchy; } }
		// Engine components (not scripts) hear about activation here.
		internal virtual void LiveChanged() { }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; Engine.Refresh(_gameObject); }
		}

		internal override bool ShouldLive { get { return _enabled && base.ShouldLive; } }
	}

	// Scripts: the engine calls their Unity messages (Awake, OnEnable, Start, FixedUpdate, Update, OnGUI, ...) by name.
	public class MonoBehaviour : Behaviour
	{
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool _active = true;
		internal bool kept;
		readonly Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			components.Add(_transform);
			Engine.Register(this);
		}

		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when a tag not defined in the
		/// project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// The object's own flag (Unity 3's active); setting it tells the scripts of the subtree.
		public bool active
		{
			get { return _active; }
			set { _active = value; Engine.Refresh(this); }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; (object)t != null; t = t._parent)
					if (!t._gameObject._active || t._gameObject.destroyed)
						return false;
				return true;
			}
		}

		// Sets the flag of the whole subtree first, then tells the scripts.
		public void SetActiveRecursively(bool state)
		{
			SetFlags(_transform, state);
			Engine.Refresh(this);
		}

		static void SetFlags(Transform t, bool state)
		{
			t._gameObject._active = state;
			foreach (Transform child in t.children)
				SetFlags(child, state);
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T), true);
			component._gameObject = this;
			components.Add(component);
			Engine.Refresh(this);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					list.Add(t);
			return list.ToArray();
		}

		// Works for interfaces too (typeof(IOriginator)).
		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					list.Add(c);
			return list.ToArray();
		}

		// Self and descendants that are active (Unity's default).
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			CollectInChildren(_transform, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(Transform t, List<T> list) where T : Component
		{
			if (!t._gameObject.activeInHierarchy)
				return;
			list.AddRange(t._gameObject.GetComponents<T>());
			foreach (Transform child in t.children)
				CollectInChildren(child, list);
		}

		public void SendMessage(string methodName) { Send(methodName, null, false); }

		// Calls methodName on every script of this object that has it with one parameter or none.
		public void SendMessage(string methodName, object value) { Send(methodName, value, true); }

		void Send(string methodName, object value, bool withValue)
		{
			if (!activeInHierarchy)
				return;
			// A message that no script has is skipped silently here, while Unity's SendMessage by
			// default logs an error when nothing receives it.
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour script && !c.destroyed)
					Engine.Call(script, methodName, value, withValue);
		}

		// Active objects by name.
		public static GameObject Find(string name)
		{
			// Compares the whole name only, so "A/B" finds an object literally named that, while
			// Unity's GameObject.Find also walks a path split at slashes.
			foreach (GameObject go in Engine.objects)
				if (go.name == name && !go.destroyed && go.activeInHierarchy)
					return go;
			return null;
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform _parent;
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (ReferenceEquals(value, _parent))
					return;
				// Unity keeps the world position, rotation and scale.
				Vector3 position = this.position, scale = lossyScale;
				Quaternion rotation = this.rotation;
				if ((object)_parent != null)
					Engine.RemoveRef(_parent.children, this);
				_parent = value;
				if ((object)value != null)
					value.children.Add(this);
				this.rotation = rotation;
				Vector3 parentScale = (object)value == null ? Vector3.one : value.lossyScale;
				_localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
				this.position = position;
				Engine.Refresh(_gameObject);
			}
		}

		static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

		public Transform root { get { return (object)_parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the List here, while Unity
		/// throws its own UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// Direct children, active or not.
		public Transform FindChild(string name)
		{
			// Matches one direct child by exact name, while Unity's Transform.FindChild also takes
			// a path such as "A/B" and descends through it.
			foreach (Transform child in children)
				if (child.name == name)
					return child;
			return null;
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 lossyScale { get { return (object)_parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 position
		{
			get { return (object)_parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set
			{
				if ((object)_parent == null)
				{
					_localPosition = value;
					return;
				}
				Vector3 p = Quaternion.Inverse(_parent.rotation) * (value - _parent.position), s = _parent.lossyScale;
				_localPosition = new Vector3(Divide(p.x, s.x), Divide(p.y, s.y), Divide(p.z, s.z));
			}
		}

		public Quaternion rotation
		{
			get { return (object)_parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = (object)_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		// Around the object's own axes (Space.Self).
		public void Rotate(Vector3 eulerAngles) { _localRotation = _localRotation * Quaternion.Euler(eulerAngles); }

		// Instantiate: the clone takes the source's local values under its cloned parent.
		internal void CopyFrom(Transform source, Transform parent)
		{
			_parent = parent;
			if ((object)parent != null)
				parent.children.Add(this);
			_localPosition = source._localPosition;
			_localRotation = source._localRotation;
			_localScale = source._localScale;
		}

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }
	}
}
