// Stand-in for Unity's Android bridge: a device without the studio's Java plugins. Each call is
// logged and answered with a default: 0, false, "", or a new object for a Java object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Log("new " + className, args);
		}

		/// <summary>A Java class, or an object that a call gave back.</summary>
		protected AndroidJavaObject(string className)
		{
			this.className = className;
		}

		static void Log(string call, object[] args)
		{
			List<string> shown = new List<string>();
			foreach (object arg in args)
			{
				shown.Add(arg is AndroidJavaObject ? ((AndroidJavaObject)arg).className : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
			}
			Debug.Log("Android: " + call + "(" + string.Join(", ", shown) + ")");
		}

		T Answer<T>(string method, object[] args)
		{
			Log(className + "." + method, args);
			if (typeof(T) == typeof(string))
			{
				return (T)(object)"";
			}
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(className + "." + method);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(fieldName, new object[0]);
		}

		public IntPtr GetRawClass()
		{
			return AndroidJNI.Handle(className);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}

	public struct jvalue
	{
		public IntPtr l;
	}

	public static class AndroidJNIHelper
	{
		/// <summary>The Java array is the same bytes, kept under a handle.</summary>
		public static IntPtr ConvertToJNIArray(Array array)
		{
			return AndroidJNI.Handle(array);
		}

		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature, bool isStatic)
		{
			return AndroidJNI.Handle(AndroidJNI.Resolve(javaClass) + "." + methodName + signature);
		}
	}

	public static class AndroidJNI
	{
		static readonly List<object> handles = new List<object>();

		internal static IntPtr Handle(object value)
		{
			handles.Add(value);
			return new IntPtr(handles.Count);
		}

		internal static object Resolve(IntPtr handle)
		{
			return handles[handle.ToInt32() - 1];
		}

		public static bool CallStaticBooleanMethod(IntPtr javaClass, IntPtr methodID, jvalue[] args)
		{
			Debug.Log("Android: " + Resolve(methodID) + " (no plugin: false)");
			return false;
		}

		public static byte[] FromByteArray(IntPtr array)
		{
			return (byte[])((byte[])Resolve(array)).Clone();
		}
	}
}
