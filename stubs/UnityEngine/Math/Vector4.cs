// Stand-in for UnityEngine.Vector4: only the members this game and the engine's Camera call.
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// DataContract: Newtonsoft.Json writes only the fields.
	[Serializable]
	[DataContract]
	public struct Vector4
	{
		[DataMember] public float x;
		[DataMember] public float y;
		[DataMember] public float z;
		[DataMember] public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		// As in Unity, a Vector3 turned into a Vector4 gets w = 0; the other way drops w.
		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
		}
	}
}
