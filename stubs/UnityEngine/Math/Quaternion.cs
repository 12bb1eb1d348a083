// Stand-in for UnityEngine.Quaternion: only the members this game calls.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
	// DataContract: Newtonsoft.Json writes only x, y, z and w, not eulerAngles.
	[Serializable]
	[DataContract]
	public struct Quaternion
	{
		[DataMember] public float x;
		[DataMember] public float y;
		[DataMember] public float z;
		[DataMember] public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Degrees in [0, 360), for the order Euler uses (z, then x, then y).
		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix entries r[row][col] that the angles are read from.
				float r02 = 2f * (x * z + y * w);
				float r10 = 2f * (x * y + z * w);
				float r11 = 1f - 2f * (x * x + z * z);
				float r12 = 2f * (y * z - x * w);
				float r22 = 1f - 2f * (x * x + y * y);
				float sinX = Mathf.Clamp(-r12, -1f, 1f);
				float ax = (float)Math.Asin(sinX);
				float ay, az;
				if (Math.Abs(sinX) < 0.99999f)
				{
					ay = (float)Math.Atan2(r02, r22);
					az = (float)Math.Atan2(r10, r11);
				}
				else
				{
					// Gimbal lock: only y + z (or y - z) is defined, so z is taken as 0.
					float r00 = 1f - 2f * (y * y + z * z);
					float r20 = 2f * (x * z - y * w);
					ay = (float)Math.Atan2(-r20, r00);
					az = 0f;
				}
				return new Vector3(WrapDegrees(ax * Mathf.Rad2Deg), WrapDegrees(ay * Mathf.Rad2Deg), WrapDegrees(az * Mathf.Rad2Deg));
			}
		}

		static float WrapDegrees(float angle)
		{
			angle = Mathf.Repeat(angle, 360f);
			return angle >= 360f ? 0f : angle;
		}

		// Angles in degrees; the rotation turns about z, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AxisRadians(y * Mathf.Deg2Rad, 0f, 1f, 0f)
				* AxisRadians(x * Mathf.Deg2Rad, 1f, 0f, 0f)
				* AxisRadians(z * Mathf.Deg2Rad, 0f, 0f, 1f);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		static Quaternion AxisRadians(float radians, float ax, float ay, float az)
		{
			float s = (float)Math.Sin(radians * 0.5f);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(radians * 0.5f));
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float m = axis.magnitude;
			if (m < 1E-06f)
				return identity;
			return AxisRadians(angle * Mathf.Deg2Rad, axis.x / m, axis.y / m, axis.z / m);
		}

		// Turns +z to forward and +y as close to upwards as it can; a zero forward gives identity.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 0.5f)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-12f)
			{
				// upwards is parallel to forward: any perpendicular right will do.
				r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.right, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		// The rotation whose matrix has the columns r, u and f (orthonormal).
		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(Dot(q, q));
			if (m < 1E-12f)
				return identity;
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = Dot(rotation, rotation);
			if (n < 1E-12f)
				return identity;
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		// t is clamped to [0, 1]; the result is normalized and takes the shorter way round.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float sign = Dot(a, b) < 0f ? -1f : 1f;
			return Normalize(new Quaternion(
				a.x + (sign * b.x - a.x) * t,
				a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t,
				a.w + (sign * b.w - a.w) * t));
		}

		// t is clamped to [0, 1]; turns at a constant rate the shorter way round.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float dot = Dot(a, b);
			float sign = 1f;
			if (dot < 0f)
			{
				dot = -dot;
				sign = -1f;
			}
			float wa, wb;
			if (dot > 0.9995f)
			{
				// Nearly the same rotation: a normalized lerp is as good and avoids dividing by ~0.
				wa = 1f - t;
				wb = t;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sinTheta = Math.Sin(theta);
				wa = (float)(Math.Sin((1.0 - t) * theta) / sinTheta);
				wb = (float)(Math.Sin(t * theta) / sinTheta);
			}
			wb *= sign;
			return Normalize(new Quaternion(
				wa * a.x + wb * b.x,
				wa * a.y + wb * b.y,
				wa * a.z + wb * b.z,
				wa * a.w + wb * b.w));
		}

		// lhs * rhs rotates by rhs first, then by lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}
	}
}
