// Stand-in for Unity's Android bridge: a device without the studio's Java plugins. Each call is
// logged and answered with a default: 0, false, "", or a new object for a Java object; save for the
// photo album, the folder Album under Application.persistentDataPath: a PNG saved to the album is
// written there, and the picker answers with the newest picture there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using StbImageSharp;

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
			if (method == "LoadImageFromAlbum")
			{
				return (T)(object)AndroidJNI.PickPhoto((string)args[1], (string)args[2]);
			}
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
		static int handlesFrame;
		static ImageResult picked;

		/// <summary>A local reference: it lasts until DeleteLocalRef, or here at most until the frame is over.</summary>
		internal static IntPtr Handle(object value)
		{
			if (handlesFrame != Time.frameCount)
			{
				handles.Clear();
				handlesFrame = Time.frameCount;
			}
			handles.Add(value);
			return new IntPtr(handles.Count);
		}

		internal static object Resolve(IntPtr handle)
		{
			return handles[handle.ToInt32() - 1];
		}

		static DirectoryInfo Album
		{
			get { return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Album")); }
		}

		/// <summary>
		/// The picker sends the callback the newest picture's size in RGBA bytes, or no size when the
		/// album is empty.
		/// </summary>
		internal static bool PickPhoto(string callbackObject, string callbackMethod)
		{
			FileInfo newest = Album.GetFiles().OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name).LastOrDefault();
			picked = newest == null ? null : ImageResult.FromMemory(File.ReadAllBytes(newest.FullName), ColorComponents.RedGreenBlueAlpha);
			GameObject.Find(callbackObject).transform.SendMessage(callbackMethod, picked == null ? "{}" : JsonConvert.SerializeObject(new { width = picked.Width, height = picked.Height, size = picked.Data.Length }));
			return true;
		}

		/// <summary>The album's calls: a PNG saved as a new file, the picked picture's pixels, top row first.</summary>
		public static bool CallStaticBooleanMethod(IntPtr javaClass, IntPtr methodID, jvalue[] args)
		{
			string method = (string)Resolve(methodID);
			byte[] array = (byte[])Resolve(args[0].l);
			bool done = false;
			if (method.EndsWith(".SavePngToAlbum([B)Z"))
			{
				File.WriteAllBytes(Path.Combine(Album.FullName, DateTime.UtcNow.Ticks + ".png"), array);
				done = true;
			}
			else if (method.EndsWith(".CollectImageData([B)Z") && picked != null)
			{
				picked.Data.CopyTo(array, 0);
				picked = null;
				done = true;
			}
			Debug.Log("Android: " + method + " (" + done + ")");
			return done;
		}

		public static byte[] FromByteArray(IntPtr array)
		{
			return (byte[])((byte[])Resolve(array)).Clone();
		}

		public static void DeleteLocalRef(IntPtr obj)
		{
			handles[obj.ToInt32() - 1] = null;
		}
	}
}
