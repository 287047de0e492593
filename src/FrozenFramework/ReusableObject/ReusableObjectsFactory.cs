/*
 * Pool of reusable objects, filed by the type they were asked for.
 * RiseReusableObject hands out a free object of that type, or a new one from the creator, and marks it used;
 * it never activates it (the caller sets it up first, then calls Activate).
 * DownReusableObject (called by every Deactivate) marks an object free again; a second call, or an object the
 * factory did not hand out, changes nothing.
 * DeactivateAll deactivates every used object that is active and frees the used ones that never were.
 * GetNotUsedObjects hands out the free objects and forgets them: they are never handed out again.
 */
using System;
using System.Collections.Generic;

namespace FrozenFramework.ReusableObject
{
	public class ReusableObjectsFactory<T>
	{
		private readonly ICreateReusableObject<T> _creator;
		private readonly Dictionary<T, List<IReusableObject<T>>> _free = new Dictionary<T, List<IReusableObject<T>>>();
		private readonly List<IReusableObject<T>> _used = new List<IReusableObject<T>>();
		// The type each object of this factory is filed under (objects are told apart by reference).
		private readonly Dictionary<IReusableObject<T>, T> _types = new Dictionary<IReusableObject<T>, T>(ReferenceEqualityComparer.Instance);

		public ReusableObjectsFactory(ICreateReusableObject<T> creator)
		{
			_creator = creator;
		}

		public IReusableObject<T> RiseReusableObject(T type)
		{
			IReusableObject<T> obj;
			List<IReusableObject<T>> free;
			if (_free.TryGetValue(type, out free) && free.Count > 0)
			{
				obj = free[0];
				free.RemoveAt(0);
			}
			else
			{
				obj = _creator.Create(type);
				if (obj == null)
					throw new InvalidOperationException("No reusable object can be created for type " + type + ".");
				_types[obj] = type;
			}
			_used.Add(obj);
			return obj;
		}

		public void DownReusableObject(IReusableObject<T> obj)
		{
			T type;
			if (!_types.TryGetValue(obj, out type))
				return;
			int index = IndexOfUsed(obj);
			if (index < 0)
				return;
			_used.RemoveAt(index);

			List<IReusableObject<T>> free;
			if (!_free.TryGetValue(type, out free))
			{
				free = new List<IReusableObject<T>>();
				_free[type] = free;
			}
			free.Add(obj);
		}

		public void DeactivateAll()
		{
			foreach (IReusableObject<T> obj in _used.ToArray())
			{
				// An earlier Deactivate may already have handed this one back (a boss frees its parts).
				if (IndexOfUsed(obj) >= 0 && obj.IsActive)
					obj.Deactivate();
			}
			foreach (IReusableObject<T> obj in _used.ToArray())
				DownReusableObject(obj);
		}

		public IList<IReusableObject<T>> GetNotUsedObjects()
		{
			List<IReusableObject<T>> notUsed = new List<IReusableObject<T>>();
			foreach (List<IReusableObject<T>> free in _free.Values)
			{
				foreach (IReusableObject<T> obj in free)
				{
					notUsed.Add(obj);
					_types.Remove(obj);
				}
				free.Clear();
			}
			return notUsed;
		}

		private int IndexOfUsed(IReusableObject<T> obj)
		{
			for (int i = 0; i < _used.Count; i++)
			{
				if (ReferenceEquals(_used[i], obj))
					return i;
			}
			return -1;
		}
	}
}
