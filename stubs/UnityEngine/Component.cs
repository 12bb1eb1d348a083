// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component model, coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		/// <summary>Calls the named method on every component of the object that has it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (method != null)
				{
					method.Invoke(c, method.GetParameters().Length == 0 ? null : new object[] { value });
				}
			}
		}

		internal override Object CloneObject()
		{
			GameObject copy = (GameObject)go.CloneObject();
			return copy.components[go.components.IndexOf(this)];
		}

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			if (this is Transform)
			{
				throw new InvalidOperationException("A Transform can only be destroyed with its GameObject");
			}
			go.components.Remove(this);
			Player.ComponentDestroyed(this, go.activeInHierarchy);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled)
				{
					return;
				}
				isEnabled = value;
				Player.BehaviourEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && go != null && go.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			Player.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			Player.ScheduleInvoke(this, methodName, time);
		}
	}
}
