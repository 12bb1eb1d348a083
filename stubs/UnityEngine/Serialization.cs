// Stand-in for Unity's serializer: which fields are serialized, the blank values a new component's
// fields get in an empty scene, and the copy of serialized fields that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialization
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
					{
						found.Add(f);
					}
				}
			}
			fields = found.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			}
			if (IsList(type))
			{
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			return !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool IsAsset(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object);
		}

		static object NewPlain(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>Gives the null serialized fields the values that Unity gives them in an empty scene.</summary>
		internal static void FillBlank(object target, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				object value = f.GetValue(target);
				Type type = f.FieldType;
				if (value == null)
				{
					if (type == typeof(string))
					{
						value = "";
					}
					else if (type.IsArray)
					{
						value = Array.CreateInstance(type.GetElementType(), 0);
					}
					else if (IsList(type))
					{
						value = Activator.CreateInstance(type);
					}
					else if (IsAsset(type))
					{
						value = Blank(type);
					}
					else if (!typeof(Object).IsAssignableFrom(type) && depth < MaxDepth)
					{
						value = NewPlain(type);
					}
					f.SetValue(target, value);
				}
				if (value != null && !type.IsValueType && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) && depth < MaxDepth)
				{
					FillBlank(value, depth + 1);
				}
			}
		}

		/// <summary>A blank asset: a placeholder for art and data that the scene would have held.</summary>
		static Object Blank(Type type)
		{
			if (type.IsAbstract)
			{
				return null;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return ScriptableObject.CreateInstance(type);
			}
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = "";
			return blank;
		}

		/// <summary>Copies the serialized fields, as Instantiate does: objects inside the copied
		/// hierarchy are pointed at their copies, plain serializable classes are copied deeply.</summary>
		internal static void CopySerialized(object original, object copy, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(original.GetType()))
			{
				f.SetValue(copy, CloneValue(f.GetValue(original), map, depth));
			}
		}

		/// <summary>Points an engine component's copied references to objects of the copied hierarchy at
		/// their copies (a skinned mesh's root bone).</summary>
		internal static void RemapReferences(object copy, Dictionary<Object, Object> map)
		{
			for (Type t = copy.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					Object value = f.GetValue(copy) as Object;
					Object mapped;
					if (!ReferenceEquals(value, null) && map.TryGetValue(value, out mapped))
					{
						f.SetValue(copy, mapped);
					}
				}
			}
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object unityObject = value as Object;
			if (!ReferenceEquals(unityObject, null))
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || type == typeof(string))
			{
				return value;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					array.SetValue(CloneValue(source.GetValue(i), map, depth), i);
				}
				return array;
			}
			if (IsList(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(CloneValue(item, map, depth));
				}
				return list;
			}
			if (depth >= MaxDepth)
			{
				return null;
			}
			object copy = NewPlain(type);
			CopySerialized(value, copy, map, depth + 1);
			return copy;
		}
	}
}
