// Stand-in for Unity's physics (engine): Collider, BoxCollider, SphereCollider, Rigidbody, ForceMode, Collision, Physics.
// Plain 2D-style physics: colliders are axis-aligned boxes, bodies move by velocity, no rotation, friction or bounce.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The nearest Rigidbody up the parent chain (its colliders make one compound body).
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if ((object)body != null)
						return body;
				}
				return null;
			}
		}

		// World-space box: centre and half size.
		internal virtual void Box(out Vector3 center, out Vector3 half) { center = transform.position; half = Vector3.zero; }

		// The box of a rotated local box of the given size: the rotation's absolute matrix times the half size.
		internal void Box(Vector3 localCenter, Vector3 size, out Vector3 center, out Vector3 half)
		{
			center = transform.TransformPoint(localCenter);
			Vector3 scale = transform.lossyScale;
			Vector3 h = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) / 2f;
			float[,] m = transform.rotation.Matrix();
			half = Vector3.zero;
			for (int i = 0; i < 3; i++)
				half[i] = Math.Abs(m[i, 0]) * h.x + Math.Abs(m[i, 1]) * h.y + Math.Abs(m[i, 2]) * h.z;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }

		internal override void Box(out Vector3 c, out Vector3 half) { Box(center, size, out c, out half); }
	}

	// A box as wide as the sphere.
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }

		internal override void Box(out Vector3 c, out Vector3 half)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			c = transform.TransformPoint(center);
			half = new Vector3(r, r, r);
		}
	}

	public class Rigidbody : Component
	{
		internal Vector3 pending;   // velocity change from AddForce, applied at the next step

		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: pending += force / mass * dt; break;
				case ForceMode.Acceleration: pending += force * dt; break;
				case ForceMode.Impulse: pending += force / mass; break;
				default: pending += force; break;
			}
		}
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		const float Touch = 0.02f, Eps = 1e-4f;
		static Dictionary<long, Collider[]> _contacts = new Dictionary<long, Collider[]>(), _triggers = new Dictionary<long, Collider[]>();

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			_contacts.Clear();
			_triggers.Clear();
		}

		class Shape
		{
			public Collider collider;
			public Rigidbody body;
			public bool Dynamic { get { return (object)body != null && !body.isKinematic; } }
		}

		// One fixed step: move the bodies, push them out of solids, then tell the scripts about contacts and triggers.
		internal static void Step(float dt)
		{
			var shapes = new List<Shape>();
			var bodies = new List<Rigidbody>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.enabled && !c.destroyed)
							shapes.Add(new Shape { collider = col, body = col.attachedRigidbody });
						else if (c is Rigidbody rb && !rb.isKinematic && !c.destroyed)
							bodies.Add(rb);
			foreach (Rigidbody body in bodies)
			{
				body.velocity += body.pending + (body.useGravity ? gravity * dt : Vector3.zero);
				body.pending = Vector3.zero;
				Move(body, body.velocity * dt, shapes);
			}
			var contacts = new Dictionary<long, Collider[]>();
			var triggers = new Dictionary<long, Collider[]>();
			foreach (Shape a in shapes)
				if ((object)a.body != null)
					foreach (Shape b in shapes)
						if (b.body != a.body && (a.collider.isTrigger || b.collider.isTrigger ? Overlap(a.collider, b.collider, 0) : a.Dynamic && Overlap(a.collider, b.collider, Touch)))
							(a.collider.isTrigger || b.collider.isTrigger ? triggers : contacts)[Key(a.collider, b.collider)] = new[] { a.collider, b.collider };
			Report(_contacts, contacts, "OnCollisionEnter", null, "OnCollisionExit");
			Report(_triggers, triggers, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit");
			_contacts = contacts;
			_triggers = triggers;
		}

		static long Key(Collider a, Collider b) { return a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id; }

		static void Report(Dictionary<long, Collider[]> before, Dictionary<long, Collider[]> now, string enter, string stay, string exit)
		{
			foreach (var pair in now)
				if (!before.ContainsKey(pair.Key))
					Send(pair.Value, enter);
				else if (stay != null)
					Send(pair.Value, stay);
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && Live(pair.Value[0]) && Live(pair.Value[1]))
					Send(pair.Value, exit);
		}

		static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

		// To the scripts of each side's object and of its body's object, about the other side.
		static void Send(Collider[] pair, string message)
		{
			for (int i = 0; i < 2; i++)
			{
				Collider self = pair[i], other = pair[1 - i];
				if (!Live(self) || !Live(other))
					continue;
				object arg = message.StartsWith("OnCollision") ? new Collision(other) : (object)other;
				Rigidbody body = self.attachedRigidbody;
				SendTo(self.gameObject, message, arg);
				if ((object)body != null && body.gameObject != self.gameObject)
					SendTo(body.gameObject, message, arg);
			}
		}

		static void SendTo(GameObject go, string message, object arg)
		{
			if (go.destroyed || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour script && script.live && !script.destroyed)
					Engine.Call(script, message, arg, true);
		}

		// Moves a body along the gravity axis first, then the other one, stopping at solids entered on the way;
		// overlaps that were there before the move are pushed out along the shallower axis.
		static void Move(Rigidbody body, Vector3 delta, List<Shape> shapes)
		{
			var own = shapes.FindAll(s => s.body == body && !s.collider.isTrigger);
			var others = shapes.FindAll(s => s.body != body && !s.collider.isTrigger);
			int first = Math.Abs(gravity.x) > Math.Abs(gravity.y) ? 0 : 1;
			foreach (int axis in new[] { first, 1 - first })
			{
				body.transform.position += Axis(axis) * delta[axis];
				if (delta[axis] == 0)
					continue;
				foreach (Shape a in own)
					foreach (Shape b in others)
					{
						a.collider.Box(out Vector3 ca, out Vector3 ha);
						b.collider.Box(out Vector3 cb, out Vector3 hb);
						if (!Overlap(ca, ha, cb, hb, -Eps))
							continue;
						float depth = delta[axis] > 0 ? ca[axis] + ha[axis] - (cb[axis] - hb[axis]) : cb[axis] + hb[axis] - (ca[axis] - ha[axis]);
						if (depth > Math.Abs(delta[axis]) + 1e-3f)
							continue;
						float sign = delta[axis] > 0 ? -1 : 1;
						body.transform.position += Axis(axis) * (sign * depth);
						Stop(body, axis, sign);
					}
			}
			body.transform.position += new Vector3(0, 0, delta.z);
			foreach (Shape a in own)
				foreach (Shape b in others)
				{
					a.collider.Box(out Vector3 ca, out Vector3 ha);
					b.collider.Box(out Vector3 cb, out Vector3 hb);
					if (!Overlap(ca, ha, cb, hb, -Eps))
						continue;
					float ox = ha.x + hb.x - Math.Abs(ca.x - cb.x), oy = ha.y + hb.y - Math.Abs(ca.y - cb.y);
					int axis = ox < oy ? 0 : 1;
					float sign = ca[axis] >= cb[axis] ? 1 : -1;
					body.transform.position += Axis(axis) * (sign * (axis == 0 ? ox : oy));
					Stop(body, axis, sign);
				}
		}

		static Vector3 Axis(int axis) { return axis == 0 ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0); }

		// Zeroes the velocity on the axis if it points into the solid (the push goes along sign).
		static void Stop(Rigidbody body, int axis, float sign)
		{
			Vector3 v = body.velocity;
			if (v[axis] * sign < 0)
			{
				v[axis] = 0;
				body.velocity = v;
			}
		}

		static bool Overlap(Collider a, Collider b, float margin)
		{
			a.Box(out Vector3 ca, out Vector3 ha);
			b.Box(out Vector3 cb, out Vector3 hb);
			return Overlap(ca, ha, cb, hb, margin);
		}

		// Boxes closer than margin on every axis (a negative margin asks for a real overlap).
		static bool Overlap(Vector3 ca, Vector3 ha, Vector3 cb, Vector3 hb, float margin)
		{
			for (int i = 0; i < 3; i++)
				if (ha[i] + hb[i] - Math.Abs(ca[i] - cb[i]) <= -margin)
					return false;
			return true;
		}
	}
}
