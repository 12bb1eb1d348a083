// Stand-in for UnityEngine.AnimationCurve: only the members this game calls.
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// Keys sorted by time. Evaluate clamps outside the first and last key, gives 0 when there are
	// no keys, and between two keys runs a cubic Hermite with their tangents (a key without
	// tangents takes the straight slope to its neighbour, so two such keys give a line).
	[Serializable]
	[DataContract]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// A copy each way, as in Unity; setting sorts the keys by time.
		[DataMember]
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray();
			}
		}

		public int length
		{
			get { return m_Keys.Length; }
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Keys;
			if (k.Length == 0)
				return 0f;
			if (k.Length == 1 || time <= k[0].time)
				return k[0].value;
			int last = k.Length - 1;
			if (time >= k[last].time)
				return k[last].value;

			int i = 0;
			while (i < last - 1 && time >= k[i + 1].time)
				i++;
			Keyframe a = k[i];
			Keyframe b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
				return b.value;

			float slope = (b.value - a.value) / dt;
			float m0 = float.IsNaN(a.outTangent) ? slope : a.outTangent;
			float m1 = float.IsNaN(b.inTangent) ? slope : b.inTangent;
			// An infinite tangent holds the value until the next key, as a step.
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
				return a.value;

			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * m0 + h01 * b.value + h11 * dt * m1;
		}
	}
}
