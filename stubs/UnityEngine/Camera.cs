// Stand-in for UnityEngine.Camera: the projection math of an orthographic or perspective camera on the
// fixed screen, for the conversions between screen, viewport and world points. Nothing is drawn.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	public sealed class Camera : Behaviour
	{
		Matrix4x4 customProjection;
		bool hasCustomProjection;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; } = 60f;
		public float nearClipPlane { get; } = 0.3f;
		public float farClipPlane { get; } = 1000f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (hasCustomProjection)
				{
					return customProjection;
				}
				if (orthographic)
				{
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set
			{
				customProjection = value;
				hasCustomProjection = true;
			}
		}

		/// <summary>Camera space looks down -z, while the camera looks down +z in the world.</summary>
		Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		/// <summary>The point of the viewport at z world units in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			float x = position.x * 2f - 1f;
			float y = position.y * 2f - 1f;
			Vector3 near = inverseProjection.MultiplyPoint(new Vector3(x, y, -1f));
			Vector3 far = inverseProjection.MultiplyPoint(new Vector3(x, y, 1f));
			float t = (-position.z - near.z) / (far.z - near.z);
			Vector3 inCamera = near + (far - near) * t;
			return worldToCameraMatrix.inverse.MultiplyPoint(inCamera);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 inCamera = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(inCamera.x, inCamera.y, inCamera.z, 1f);
			return new Vector3((clip.x / clip.w + 1f) / 2f * Screen.width, (clip.y / clip.w + 1f) / 2f * Screen.height, -inCamera.z);
		}
	}
}
