// Stand-in for Unity's coroutine types: what a coroutine may yield, and the running coroutine itself.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string sceneName;

		internal AsyncOperation(string sceneName)
		{
			this.sceneName = sceneName;
			allowSceneActivation = true;
		}

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; }

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool finished;
		object waitingFor;
		int yieldFrame;
		float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Wait(object instruction)
		{
			waitingFor = instruction;
			yieldFrame = Time.frameCount;
			WaitForSeconds seconds = instruction as WaitForSeconds;
			if (seconds != null)
			{
				resumeTime = Time.time + seconds.seconds;
			}
		}

		/// <summary>Whether the coroutine goes on in this phase: after Update, or at the end of the frame.</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (waitingFor is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (waitingFor is WaitForSeconds)
			{
				return Time.time >= resumeTime;
			}
			Coroutine nested = waitingFor as Coroutine;
			if (nested != null)
			{
				return nested.finished;
			}
			AsyncOperation operation = waitingFor as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			return Time.frameCount > yieldFrame;
		}
	}
}
