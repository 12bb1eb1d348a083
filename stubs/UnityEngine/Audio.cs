// Stand-in for Unity's audio: nothing is heard. A source keeps its clip, volume and pitch, and its
// time runs on while it plays, so the code sees sounds end. A missing clip is a blank placeholder:
// one second of silence.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
	}

	public sealed class AudioClip : Object
	{
		public int frequency { get; } = 44100;
		public int samples { get; } = 44100;

		public float length
		{
			get { return (float)samples / frequency; }
		}
	}

	public static class AudioSettings
	{
		public static double dspTime
		{
			get { return Time.realtimeSinceStartup; }
		}
	}

	public sealed class AudioSource : Behaviour, IAdvancing
	{
		AudioClip playedClip;
		bool paused;

		/// <summary>Another clip stops the source, as in Unity.</summary>
		public AudioClip clip
		{
			get { return playedClip; }
			set
			{
				if (value != playedClip)
				{
					Stop();
				}
				playedClip = value;
			}
		}
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public float time { get; set; }

		public int timeSamples
		{
			get { return clip == null ? 0 : (int)(time * clip.frequency); }
		}

		public void Play()
		{
			isPlaying = clip != null;
			paused = false;
			time = 0f;
		}

		public void Stop()
		{
			isPlaying = false;
			paused = false;
			time = 0f;
		}

		/// <summary>Stops where it is; UnPause goes on from there.</summary>
		public void Pause()
		{
			paused |= isPlaying;
			isPlaying = false;
		}

		/// <summary>Starts only a paused source, as in Unity.</summary>
		public void UnPause()
		{
			isPlaying = paused;
			paused = false;
		}

		void IAdvancing.Advance(float deltaTime)
		{
			if (!isPlaying)
			{
				return;
			}
			time += deltaTime * pitch;
			if (time >= clip.length)
			{
				if (loop)
				{
					time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}
}
