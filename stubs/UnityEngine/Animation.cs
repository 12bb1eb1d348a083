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

	/// <summary>A clip as an Animation component plays it: its time and speed (negative plays it backwards).</summary>
	public sealed class AnimationState
	{
		internal AnimationClip clip;

		public float speed { get; set; } = 1f;
		public float time { get; set; }
	}

	public sealed class Animation : Behaviour, IAdvancing
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; } = true;

		public bool isPlaying
		{
			get { return playing != null; }
		}

		/// <summary>The state of the named clip, or null when the object does not have it.</summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return states.TryGetValue(name, out state) ? state : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { clip = clip };
		}

		public bool Play()
		{
			return Start(clip != null ? new AnimationState { clip = clip } : null);
		}

		/// <summary>A clip that the object does not have does not play.</summary>
		public bool Play(string animation)
		{
			return Start(this[animation]);
		}

		/// <summary>Plays the clip at once: nothing is posed, so there is nothing to blend over the fade.</summary>
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		bool Start(AnimationState started)
		{
			playing = started;
			if (started != null)
			{
				started.time = started.speed < 0f ? started.clip.length : 0f;
			}
			fresh = true;
			return started != null;
		}

		/// <summary>A copy has the same clips, in states of its own.</summary>
		internal override void Copied()
		{
			Dictionary<string, AnimationState> copied = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> state in states)
			{
				copied[state.Key] = new AnimationState { clip = state.Value.clip };
			}
			states = copied;
			playing = null;
		}

		/// <summary>Moves the clip on, forwards or backwards by its speed, and sends the events that it
		/// passes; one where it starts is sent on the first step.</summary>
		void IAdvancing.Advance(float deltaTime)
		{
			if (!autoPlayed && playAutomatically && clip != null)
			{
				Play();
			}
			autoPlayed = true;
			if (playing == null || !enabled || !gameObject.activeInHierarchy)
			{
				return;
			}
			AnimationState current = playing;
			float length = current.clip.length;
			bool loop = current.clip.wrapMode == WrapMode.Loop && length > 0f;
			float from = current.time;
			float to = from + deltaTime * current.speed;
			float low = Mathf.Min(from, to);
			float high = Mathf.Max(from, to);
			foreach (AnimationEvent e in current.clip.events)
			{
				float first = loop ? e.time + Mathf.Floor((low - e.time) / length) * length : e.time;
				for (float at = first; at <= high; at += length)
				{
					if (at > low && at < high || at == to || fresh && at == from)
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
			current.time = to;
			if ((to >= length || to <= 0f && current.speed < 0f) && playing == current)
			{
				if (loop)
				{
					current.time = Mathf.Repeat(to, length);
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
		public bool loop { get; }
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
