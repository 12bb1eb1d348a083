// Stand-in for UnityEngine.Object: names, cloning, destruction and the null test of destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's HideFlags also names None (0), HideInInspector (2), DontSave and HideAndDontSave,
	/// while this stub defines only these five flags.
	/// </summary>
	[Flags]
	public enum HideFlags
	{
		HideInHierarchy = 1,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32
	}

	public class Object
	{
		static int nextInstanceId = 1;

		internal bool destroyed;
		int instanceId = nextInstanceId++;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return IsNull(this);
			}
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		/// <summary>Assets clone their fields; GameObjects and components clone their hierarchy.</summary>
		internal virtual Object CloneObject()
		{
			Object copy = ShallowCopy();
			copy.objectName = objectName + "(Clone)";
			return copy;
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			copy.instanceId = nextInstanceId++;
			copy.Copied();
			return copy;
		}

		/// <summary>Lets a copy stop sharing what it must hold alone.</summary>
		internal virtual void Copied()
		{
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// A null original throws NullReferenceException in this stub, unlike Unity, which
			// throws ArgumentException; the other two overloads do the same.
			return (T)original.CloneObject();
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			Object copy = original.CloneObject();
			Transform t = TransformOf(copy);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return (T)copy;
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			Object copy = original.CloneObject();
			Transform t = TransformOf(copy);
			if (t != null)
			{
				t.SetParent(parent, false);
			}
			return (T)copy;
		}

		static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		/// <summary>Destroys at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Player.ScheduleDestroy(obj);
		}

		/// <summary>The old name of Destroy.</summary>
		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = TransformOf(target);
			if (t != null)
			{
				t.root.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (T found in FindObjectsOfType<T>())
			{
				return found;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in Player.SceneObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (go is T)
				{
					found.Add(go as T);
				}
				foreach (Component c in go.components)
				{
					if (c is T)
					{
						found.Add(c as T);
					}
				}
			}
			return found.ToArray();
		}
	}
}
