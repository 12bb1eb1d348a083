// Stand-in for UnityEngine.Color32: only the members this game calls.
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// Four bytes r, g, b, a in that order: arrays of it are pinned and handed to native code.
	// The conversion to Color is declared on Color.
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
	}
}
