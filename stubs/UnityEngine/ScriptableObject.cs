// Stand-in for UnityEngine.ScriptableObject and TextAsset: data assets.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A type not derived from ScriptableObject throws here; Unity logs an error and returns null
	/// instead.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillBlank(instance);
			Player.Send(instance, "Awake");
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}
}
