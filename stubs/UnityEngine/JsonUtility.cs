// Stand-in for UnityEngine.JsonUtility, through Newtonsoft.Json: the fields that Unity serializes, and
// references to assets written as their Resources paths.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new AssetReferenceConverter() }
		};

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, Settings);
		}

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, Formatting.None, Settings);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
		}

		/// <summary>The game's types show their serialized fields; the engine's their public members.</summary>
		class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				if (objectType.Assembly == typeof(Object).Assembly || !typeof(Object).IsAssignableFrom(objectType) && !objectType.IsDefined(typeof(SerializableAttribute), false))
				{
					return base.GetSerializableMembers(objectType);
				}
				return new List<MemberInfo>(Serialization.SerializedFields(objectType));
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = member is FieldInfo || ((PropertyInfo)member).CanWrite;
				return property;
			}
		}

		/// <summary>An asset is written as its path under Resources, as a scene names the asset it holds; a
		/// prefab, or a component on it, by the prefab's path. Inside a prefab, a path under the prefab's
		/// root names one of its own objects first. A data asset may also be written in place, as an
		/// object of its fields.</summary>
		class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType))
				{
					ScriptableObject asset = ScriptableObject.CreateInstance(objectType);
					serializer.Populate(reader, asset);
					return asset;
				}
				if (reader.TokenType != JsonToken.String)
				{
					reader.Skip();
					return null;
				}
				string path = (string)reader.Value;
				if (objectType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(objectType))
				{
					return Resources.Load(path, objectType);
				}
				GameObject prefab = serializer.Context.Context as GameObject;
				Transform own = prefab == null ? null : path == "" ? prefab.transform : prefab.transform.Find(path);
				GameObject go = own != null ? own.gameObject : Resources.Load(path, typeof(GameObject)) as GameObject;
				return go == null || objectType == typeof(GameObject) ? go : (object)go.GetComponent(objectType);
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
	}
}
