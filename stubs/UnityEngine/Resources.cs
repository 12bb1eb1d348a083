// Stand-in for UnityEngine.Resources: reads the project's Resources/ folder. A prefab is a JSON file
// (name, local position, components with their fields, children); a data asset is JSON with its type; a texture is
// an image file; any other file is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string root;

		/// <summary>The Resources folder: the nearest one above the program or the working folder.</summary>
		public static string Root
		{
			get
			{
				if (root == null)
				{
					root = Find(AppContext.BaseDirectory) ?? Find(Directory.GetCurrentDirectory());
				}
				return root;
			}
		}

		static string Find(string start)
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "Resources");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>An asset already loaded from the path as another type that this type includes is the
		/// same object, as in Unity.</summary>
		public static Object Load(string path, Type type)
		{
			Object asset;
			string key = path + ":" + type.Name;
			if (loaded.TryGetValue(key, out asset))
			{
				return asset;
			}
			foreach (KeyValuePair<string, Object> entry in loaded)
			{
				if (entry.Key.StartsWith(path + ":") && type.IsInstanceOfType(entry.Value))
				{
					return entry.Value;
				}
			}
			asset = Read(path, type);
			if (asset != null)
			{
				asset.name = Path.GetFileName(path);
				loaded[key] = asset;
			}
			return asset;
		}

		/// <summary>Nothing is unloaded: assets stay cached. The operation is done at once.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation(null);
			operation.Complete();
			return operation;
		}

		/// <summary>The assets of the type in the folder, named by their files.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> found = new List<T>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir))
				{
					T asset = Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(file)));
					if (asset != null)
					{
						found.Add(asset);
					}
				}
			}
			return found.ToArray();
		}

		static Object Read(string path, Type type)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, name + ".*"))
			{
				string extension = Path.GetExtension(file);
				if (Path.GetFileNameWithoutExtension(file) != name)
				{
					continue;
				}
				if (extension == ".prefab" && type.IsAssignableFrom(typeof(GameObject)))
				{
					List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
					GameObject prefab = Prefab(JObject.Parse(File.ReadAllText(file)), fields);
					foreach (KeyValuePair<Component, JObject> pair in fields)
					{
						Populate(pair.Value, pair.Key, prefab);
					}
					return prefab;
				}
				if (extension == ".asset")
				{
					JObject data = JObject.Parse(File.ReadAllText(file));
					Type assetType = FindType((string)data["type"]);
					if (type.IsAssignableFrom(assetType))
					{
						Object asset = typeof(ScriptableObject).IsAssignableFrom(assetType) ? ScriptableObject.CreateInstance(assetType) : (Object)Activator.CreateInstance(assetType, true);
						Populate(data, asset);
						return asset;
					}
				}
				if ((extension == ".png" || extension == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
				{
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					return texture;
				}
				if (type.IsAssignableFrom(typeof(TextAsset)))
				{
					return new TextAsset(File.ReadAllBytes(file));
				}
			}
			return null;
		}

		/// <summary>Fills the fields; in a prefab, a reference names first an object of the prefab by its
		/// path under the root ("" for the root), then an asset by its Resources path.</summary>
		static void Populate(JObject data, object target, GameObject prefab = null)
		{
			JToken fields = data["fields"];
			if (fields != null)
			{
				JsonSerializer serializer = JsonSerializer.Create(JsonUtility.Settings);
#pragma warning disable SYSLIB0050 // Json.NET hands its converters the context it takes in this form
				serializer.Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Other, prefab);
#pragma warning restore SYSLIB0050
				serializer.Populate(fields.CreateReader(), target);
			}
		}

		/// <summary>A prefab asset: a template hierarchy that is outside the scene until it is instantiated.
		/// The fields of its components are filled once the whole hierarchy is there.</summary>
		static GameObject Prefab(JObject data, List<KeyValuePair<Component, JObject>> fields)
		{
			GameObject go = new GameObject((string)data["name"] ?? "", true);
			if (data["active"] != null)
			{
				go.SetActive((bool)data["active"]);
			}
			if (data["position"] != null)
			{
				go.transform.localPosition = data["position"].ToObject<Vector3>();
			}
			foreach (JObject child in (JArray)data["children"] ?? new JArray())
			{
				Prefab(child, fields).transform.SetParentLocal(go.transform);
			}
			foreach (JObject component in (JArray)data["components"] ?? new JArray())
			{
				Component c = (Component)Activator.CreateInstance(FindType((string)component["type"]), true);
				go.AddClonedComponent(c);
				Serialization.FillBlank(c);
				fields.Add(new KeyValuePair<Component, JObject>(c, component));
			}
			return go;
		}

		internal static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name) ?? assembly.GetType("UnityEngine." + name);
				if (type != null)
				{
					return type;
				}
			}
			throw new ArgumentException("No type named " + name);
		}
	}
}
