// Stand-in for UnityEngine.Keyframe: only the members this game calls.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// One key of an AnimationCurve. The tangents are slopes (value per unit of time); NaN means
	// the key has none, and AnimationCurve then runs straight to the neighbouring key.
	[Serializable]
	[DataContract]
	public struct Keyframe
	{
		[DataMember] public float time;
		[DataMember] public float value;
		[DataMember] public float inTangent;
		[DataMember] public float outTangent;

		// A key without tangents: the curve is linear on either side of it.
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = float.NaN;
			outTangent = float.NaN;
		}

		// Newtonsoft.Json calls this before it reads a key, so a key read without tangents has none.
		[OnDeserializing]
		void ClearTangents(StreamingContext context)
		{
			inTangent = float.NaN;
			outTangent = float.NaN;
		}
	}
}
