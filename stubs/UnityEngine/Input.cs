// Stand-in for UnityEngine.Input: the touches and keys that the host injects, and the mouse that
// follows the first finger. An injected event
// shows in the next frame; a finger takes one event a frame, and a key is down for one frame and
// up the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27,
		Menu = 319
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly List<Touch> queued = new List<Touch>();
		static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
		static readonly List<KeyCode> keysDown = new List<KeyCode>();
		static readonly List<KeyCode> keysUp = new List<KeyCode>();

		public static Touch[] touches
		{
			get { return touchList.ToArray(); }
		}

		/// <summary>The mouse follows the first finger, as on a device.</summary>
		public static Vector3 mousePosition
		{
			get { return touchList.Count > 0 ? (Vector3)touchList[0].position : Vector3.zero; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && touchList.Count > 0 && touchList[0].phase != TouchPhase.Ended && touchList[0].phase != TouchPhase.Canceled;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && touchList.Count > 0 && touchList[0].phase == TouchPhase.Began;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		/// <summary>The host puts a finger down at a screen point.</summary>
		public static void TouchDown(int fingerId, Vector2 position)
		{
			queued.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
		}

		public static void TouchMove(int fingerId, Vector2 position)
		{
			queued.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Moved });
		}

		public static void TouchUp(int fingerId, Vector2 position)
		{
			queued.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Ended });
		}

		public static void PressKey(KeyCode key)
		{
			queuedKeys.Add(key);
		}

		internal static void NextFrame()
		{
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				touchList[i] = t;
			}
			List<int> fingers = new List<int>();
			foreach (Touch e in queued.ToArray())
			{
				if (fingers.Contains(e.fingerId))
				{
					continue;
				}
				fingers.Add(e.fingerId);
				queued.Remove(e);
				int index = touchList.FindIndex(t => t.fingerId == e.fingerId);
				if (index < 0)
				{
					touchList.Add(e);
					continue;
				}
				touchList[index] = e;
			}
			keysUp.Clear();
			keysUp.AddRange(keysDown);
			keysDown.Clear();
			keysDown.AddRange(queuedKeys);
			queuedKeys.Clear();
		}

		internal static void Reset()
		{
			touchList.Clear();
			queued.Clear();
			queuedKeys.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}
	}
}
