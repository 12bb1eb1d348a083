// Stand-in for UnityEngine.Resources: reads the project's Resources/ folder. A prefab is a JSON file
// (name, components with their fields, children); a data asset is JSON with its type; a texture is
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
			set { root = value; }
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

		public static Object Load(string path, Type type)
		{
			Object asset;
			string key = path + ":" + type.Name;
			if (loaded.TryGetValue(key, out asset))
			{
				return asset;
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
					return Prefab(JObject.Parse(File.ReadAllText(file)));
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

		static void Populate(JObject data, object target)
		{
			JToken fields = data["fields"];
			if (fields != null)
			{
				JsonConvert.PopulateObject(fields.ToString(), target, JsonUtility.Settings);
			}
		}

		/// <summary>A prefab asset: a template hierarchy that is outside the scene until it is instantiated.
		/// Its components' fields are filled once the whole hierarchy is built, so that a field may name
		/// an object of the prefab by its path from the root ("" for the root itself).</summary>
		static GameObject Prefab(JObject data)
		{
			List<KeyValuePair<JObject, Component>> fill = new List<KeyValuePair<JObject, Component>>();
			GameObject go = Prefab(data, fill);
			JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = JsonUtility.Settings.ContractResolver };
			settings.Converters.Add(new PrefabReferenceConverter(go.transform));
			foreach (JsonConverter converter in JsonUtility.Settings.Converters)
			{
				settings.Converters.Add(converter);
			}
			foreach (KeyValuePair<JObject, Component> pair in fill)
			{
				JToken fields = pair.Key["fields"];
				if (fields != null)
				{
					JsonConvert.PopulateObject(fields.ToString(), pair.Value, settings);
				}
			}
			return go;
		}

		static GameObject Prefab(JObject data, List<KeyValuePair<JObject, Component>> fill)
		{
			GameObject go = new GameObject((string)data["name"] ?? "", true);
			if (data["active"] != null)
			{
				go.SetActive((bool)data["active"]);
			}
			foreach (JObject child in (JArray)data["children"] ?? new JArray())
			{
				Prefab(child, fill).transform.SetParentLocal(go.transform);
			}
			foreach (JObject component in (JArray)data["components"] ?? new JArray())
			{
				Component c = (Component)Activator.CreateInstance(FindType((string)component["type"]), true);
				go.AddClonedComponent(c);
				Serialization.FillBlank(c);
				fill.Add(new KeyValuePair<JObject, Component>(component, c));
			}
			return go;
		}

		/// <summary>A GameObject or component of the prefab, written as the path of its object from the root.</summary>
		class PrefabReferenceConverter : JsonConverter
		{
			readonly Transform root;

			public PrefabReferenceConverter(Transform root)
			{
				this.root = root;
			}

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType != JsonToken.String)
				{
					return null;
				}
				string path = (string)reader.Value;
				Transform found = path.Length == 0 ? root : root.Find(path);
				if (found == null)
				{
					throw new ArgumentException("No object " + path + " in prefab " + root.name);
				}
				return objectType == typeof(GameObject) ? (object)found.gameObject : found.GetComponent(objectType);
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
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
