// Stand-in for UnityEngine.Color32: only the members this game calls.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// Four bytes r, g, b, a in that order: arrays of it are pinned and handed to native code.
	// The conversions to and from Color are declared on Color.
	[Serializable]
	[DataContract]
	[StructLayout(LayoutKind.Sequential)]
	public struct Color32
	{
		[DataMember] public byte r;
		[DataMember] public byte g;
		[DataMember] public byte b;
		[DataMember] public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
		}
	}
}
