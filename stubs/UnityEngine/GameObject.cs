// Stand-in for UnityEngine.GameObject: components, activation and the hierarchy clone of Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		/// <summary>A prefab loaded by Resources: a template that is not in the scene and never runs.</summary>
		internal bool isAsset;
		bool active = true;
		Transform ownTransform;

		public int layer { get; set; }
		public string tag { get; set; }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			this.isAsset = isAsset;
			tag = "Untagged";
			ownTransform = new Transform();
			ownTransform.go = this;
			components.Add(ownTransform);
			if (!isAsset)
			{
				Player.Register(this);
			}
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!active || isAsset)
				{
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == active)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			active = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive)
			{
				Player.HierarchyActivationChanged(this, isActive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.go = this;
			Serialization.FillBlank(component);
			components.Add(component);
			Player.ComponentAdded(component);
			return component;
		}

		/// <summary>Adds a component and hands its fields on from another, as Instantiate does.</summary>
		internal void AddClonedComponent(Component component)
		{
			component.go = this;
			components.Add(component);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			// Only this object's own active flag is checked, so a call on a child under an
			// inactive parent still collects its components here, unlike Unity, which looks at
			// activeInHierarchy when includeInactive is false.
			if (!includeInactive && !active)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			for (int i = 0; i < ownTransform.childCount; i++)
			{
				ownTransform.GetChild(i).gameObject.CollectInChildren(found, includeInactive);
			}
		}

		public static GameObject Find(string name)
		{
			// The name is compared whole, so a path such as "Parent/Child" finds nothing here,
			// unlike Unity, whose Find walks the hierarchy when the name contains '/'.
			foreach (GameObject go in Player.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		internal override Object CloneObject()
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneHierarchy(this, map, true);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component original = pair.Key as Component;
				if (original != null && !(original is Transform))
				{
					if (original.GetType().Assembly == typeof(Object).Assembly)
					{
						Serialization.RemapReferences(pair.Value, map);
					}
					else
					{
						Serialization.CopySerialized(original, pair.Value, map);
					}
				}
			}
			copy.name = name + "(Clone)";
			Player.AwakeHierarchy(copy);
			return copy;
		}

		static GameObject CloneHierarchy(GameObject original, Dictionary<Object, Object> map, bool root)
		{
			GameObject copy = new GameObject(original.name, true);
			copy.isAsset = false;
			copy.active = original.active;
			copy.layer = original.layer;
			copy.tag = original.tag;
			map[original] = copy;
			map[original.ownTransform] = copy.ownTransform;
			copy.ownTransform.CopyLocal(original.ownTransform);
			foreach (Component c in original.components)
			{
				if (c is Transform)
				{
					continue;
				}
				// The engine's own components copy all their settings; the game's get new
				// instances that take the serialized fields below.
				Component cc = c.GetType().Assembly == typeof(Object).Assembly ? (Component)c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AddClonedComponent(cc);
				map[c] = cc;
			}
			for (int i = 0; i < original.ownTransform.childCount; i++)
			{
				GameObject child = CloneHierarchy(original.ownTransform.GetChild(i).gameObject, map, false);
				child.ownTransform.SetParentLocal(copy.ownTransform);
			}
			return copy;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			for (int i = ownTransform.childCount - 1; i >= 0; i--)
			{
				ownTransform.GetChild(i).gameObject.DestroyNow();
			}
			bool wasActive = activeInHierarchy;
			for (int i = components.Count - 1; i >= 0; i--)
			{
				Player.ComponentDestroyed(components[i], wasActive);
				components[i].destroyed = true;
			}
			components.Clear();
			ownTransform.SetParentLocal(null);
			destroyed = true;
			Player.Unregister(this);
		}
	}
}
