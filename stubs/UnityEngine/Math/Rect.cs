// Stand-in for UnityEngine.Rect: only the members this game calls.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// DataContract: Newtonsoft.Json writes only x, y, width and height.
	[Serializable]
	[DataContract]
	public struct Rect
	{
		[DataMember] public float x;
		[DataMember] public float y;
		[DataMember] public float width;
		[DataMember] public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Vector2 position, Vector2 size)
		{
			x = position.x;
			y = position.y;
			width = size.x;
			height = size.y;
		}

		public Vector2 position
		{
			get { return new Vector2(x, y); }
		}

		public Vector2 size
		{
			get { return new Vector2(width, height); }
		}

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}

		public Vector2 min
		{
			get { return new Vector2(xMin, yMin); }
		}

		public Vector2 max
		{
			get { return new Vector2(xMax, yMax); }
		}

		// Setting xMin moves only the left edge: xMax stays put.
		public float xMin
		{
			get { return x; }
			set { float oldXMax = xMax; x = value; width = oldXMax - x; }
		}

		public float yMin
		{
			get { return y; }
		}

		public float xMax
		{
			get { return x + width; }
		}

		public float yMax
		{
			get { return y + height; }
		}

		// The min edges are inside, the max edges are not.
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
	}
}
