// Stand-in for Unity's colliders: their shapes, as the code reads them, and the ray tests of the 3D ones.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; } = true;

		/// <summary>Where along the ray, in the collider's own space, it enters the shape; -1 for a miss.</summary>
		internal abstract float Enter(Vector3 origin, Vector3 direction);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 origin = transform.InverseTransformPoint(ray.origin);
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
			float t = Enter(origin, direction);
			if (!enabled || !gameObject.activeInHierarchy || t < 0f)
			{
				return false;
			}
			hitInfo.point = transform.TransformPoint(origin + direction * t);
			hitInfo.distance = (hitInfo.point - ray.origin).magnitude;
			return hitInfo.distance <= maxDistance;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; }
		public Vector3 size { get; } = Vector3.one;

		internal override float Enter(Vector3 origin, Vector3 direction)
		{
			float near = 0f;
			float far = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = origin[axis] - center[axis];
				float d = direction[axis];
				float half = size[axis] / 2f;
				if (Mathf.Abs(d) < 1e-9f)
				{
					if (o < -half || o > half)
					{
						return -1f;
					}
					continue;
				}
				float t1 = (-half - o) / d;
				float t2 = (half - o) / d;
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			return near <= far ? near : -1f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; }
		public float radius { get; } = 0.5f;

		internal override float Enter(Vector3 origin, Vector3 direction)
		{
			Vector3 o = origin - center;
			float a = Vector3.Dot(direction, direction);
			float b = 2f * Vector3.Dot(o, direction);
			float c = Vector3.Dot(o, o) - radius * radius;
			float discriminant = b * b - 4f * a * c;
			if (discriminant < 0f)
			{
				return -1f;
			}
			float root = Mathf.Sqrt(discriminant);
			float t = (-b - root) / (2f * a);
			return t >= 0f ? t : (-b + root) / (2f * a);
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }

		internal virtual Vector2 Size
		{
			get { return Vector2.zero; }
		}

		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.TransformPoint(offset), new Vector3(Size.x * Mathf.Abs(scale.x), Size.y * Mathf.Abs(scale.y), 0f));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Vector2 Size
		{
			get { return size; }
		}
	}
}
