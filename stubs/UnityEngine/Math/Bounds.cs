// Stand-in for UnityEngine.Bounds: only the members this game calls.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// An axis-aligned box kept as its center and its half-size (extents).
	// DataContract: Newtonsoft.Json writes only center and extents.
	[Serializable]
	[DataContract]
	public struct Bounds
	{
		[DataMember] public Vector3 center;
		[DataMember] public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size
		{
			get { return extents * 2f; }
		}

		public Vector3 min
		{
			get { return center - extents; }
		}

		public Vector3 max
		{
			get { return center + extents; }
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
			hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
			center = (lo + hi) * 0.5f;
			extents = (hi - lo) * 0.5f;
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		// Inclusive on every face.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = center + extents;
			return point.x >= lo.x && point.x <= hi.x
				&& point.y >= lo.y && point.y <= hi.y
				&& point.z >= lo.z && point.z <= hi.z;
		}
	}
}
