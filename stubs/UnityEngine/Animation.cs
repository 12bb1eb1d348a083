// Stand-in for Unity's animation types. Nothing is posed: a clip is a length and its events, and
// the Animation component plays clips on the clock and sends their events by name, as Unity does;
// the Animator follows the transitions of its controller.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; } = WrapMode.Once;

		public AnimationEvent[] events
		{
			get { return clipEvents.ToArray(); }
		}

		public void AddEvent(AnimationEvent animationEvent)
		{
			clipEvents.Add(animationEvent);
		}
	}

	public sealed class Animation : Behaviour, IAdvancing
	{
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float time;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		public bool isPlaying
		{
			get { return playing != null; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
		}

		public bool Play()
		{
			return Start(clip);
		}

		/// <summary>A clip that the object does not have does not play.</summary>
		public bool Play(string animation)
		{
			AnimationClip named;
			return clips.TryGetValue(animation, out named) && Start(named);
		}

		bool Start(AnimationClip started)
		{
			playing = started;
			time = 0f;
			fresh = true;
			return started != null;
		}

		/// <summary>Moves the clip on and sends the events that it passes; one at 0 is sent on the first step.</summary>
		void IAdvancing.Advance(float deltaTime)
		{
			if (!autoPlayed && playAutomatically && clip != null)
			{
				Start(clip);
			}
			autoPlayed = true;
			if (playing == null || !enabled || !gameObject.activeInHierarchy)
			{
				return;
			}
			AnimationClip current = playing;
			bool loop = current.wrapMode == WrapMode.Loop && current.length > 0f;
			float from = time;
			time += deltaTime;
			foreach (AnimationEvent e in current.events)
			{
				for (float at = e.time; at <= time; at += current.length)
				{
					if (at > from || fresh && at >= from)
					{
						SendMessage(e.functionName);
					}
					if (!loop)
					{
						break;
					}
				}
			}
			fresh = false;
			if (time >= current.length && playing == current)
			{
				if (loop)
				{
					time %= current.length;
				}
				else
				{
					playing = null;
				}
			}
		}

		bool fresh;
		bool autoPlayed;
	}

	public struct AnimatorStateInfo
	{
		internal string name;

		public bool IsName(string stateName)
		{
			return name == stateName;
		}
	}

	/// <summary>
	/// An animator controller as data: the state an animator starts in, and its transitions. A
	/// transition leaves its "from" state ("" for any state) when its parameter, a trigger or a
	/// bool, is set, or, with no parameter, once the state has played exitTime seconds.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public string defaultState = "";
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
	}

	[System.Serializable]
	public class AnimatorTransition
	{
		public string from = "";
		public string parameter = "";
		public float exitTime;
		public string to = "";
	}

	/// <summary>
	/// Keeps its parameters and its state: the state it was last told to play, or where its
	/// controller's transitions took it. A trigger is used up by the transition it takes.
	/// </summary>
	public class Animator : Behaviour, IAdvancing
	{
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
		readonly HashSet<string> triggers = new HashSet<string>();
		string state;
		float stateTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetTrigger(string name)
		{
			parameters[name] = true;
			triggers.Add(name);
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public void Play(string stateName)
		{
			state = stateName;
			stateTime = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { name = state ?? "" };
		}

		void IAdvancing.Advance(float deltaTime)
		{
			if (runtimeAnimatorController == null || !isActiveAndEnabled)
			{
				return;
			}
			if (state == null)
			{
				Play(runtimeAnimatorController.defaultState);
			}
			stateTime += deltaTime;
			foreach (AnimatorTransition transition in runtimeAnimatorController.transitions)
			{
				bool on;
				if ((transition.from == "" || transition.from == state) && (transition.parameter == "" ? stateTime >= transition.exitTime : parameters.TryGetValue(transition.parameter, out on) && on))
				{
					if (triggers.Remove(transition.parameter))
					{
						parameters[transition.parameter] = false;
					}
					Play(transition.to);
					return;
				}
			}
		}
	}

	public sealed class ParticleSystem : Component
	{
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play(bool withChildren = true)
		{
			isPlaying = true;
		}

		public void Stop(bool withChildren = true)
		{
			isPlaying = false;
		}
	}
}
