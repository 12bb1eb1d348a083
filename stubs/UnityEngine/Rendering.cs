// Stand-in for Unity's rendering types. Nothing is drawn: materials keep the values set on them, and
// meshes keep their data. Missing art is a blank placeholder: a renderer without a mesh stands for a
// unit quad, so it still has a size.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
			globalFloats[nameID] = value;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> properties = new Dictionary<int, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			properties = new Dictionary<int, object>(source.properties);
		}

		public Color color
		{
			get { return GetColor(Shader.PropertyToID("_Color")); }
			set { SetColor(Shader.PropertyToID("_Color"), value); }
		}

		public Texture mainTexture
		{
			get { return Get<Texture>(Shader.PropertyToID("_MainTex")); }
			set { properties[Shader.PropertyToID("_MainTex")] = value; }
		}

		T Get<T>(int id)
		{
			object value;
			return properties.TryGetValue(id, out value) ? (T)value : default(T);
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			properties[nameID] = value;
		}

		public void SetColor(int nameID, Color value)
		{
			properties[nameID] = value;
		}

		public Color GetColor(int nameID)
		{
			return Get<Color>(nameID);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			properties[nameID] = value;
		}

		public void SetTexture(int nameID, Texture value)
		{
			properties[nameID] = value;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			properties[Shader.PropertyToID(name + "_ST")] = value;
		}

		internal override Object CloneObject()
		{
			Material copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	public sealed class Mesh : Object
	{
		Color32[] meshColors = new Color32[0];

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public int vertexCount
		{
			get { return vertices.Length; }
		}

		public Color32[] colors32
		{
			get { return meshColors; }
			set { meshColors = value; }
		}

		public Color[] colors
		{
			get { return System.Array.ConvertAll(meshColors, c => (Color)c); }
		}

		public void MarkDynamic()
		{
		}

		/// <summary>Joins the meshes into this one, each moved by its matrix.</summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> allVertices = new List<Vector3>();
			List<Vector2> allUv = new List<Vector2>();
			List<Vector2> allUv2 = new List<Vector2>();
			List<Color32> allColors = new List<Color32>();
			List<int> allTriangles = new List<int>();
			foreach (CombineInstance instance in combine)
			{
				Mesh part = instance.mesh;
				int offset = allVertices.Count;
				foreach (Vector3 v in part.vertices)
				{
					allVertices.Add(instance.transform.MultiplyPoint(v));
				}
				allUv.AddRange(part.uv);
				allUv2.AddRange(part.uv2);
				allColors.AddRange(part.colors32);
				foreach (int index in part.triangles)
				{
					allTriangles.Add(index + offset);
				}
			}
			vertices = allVertices.ToArray();
			uv = allUv.ToArray();
			uv2 = allUv2.ToArray();
			colors32 = allColors.ToArray();
			triangles = allTriangles.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		/// <summary>A blank placeholder for the material that the missing art would have had.</summary>
		Material sharedMat = new Material();
		bool instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return sharedMat; }
			set
			{
				sharedMat = value;
				instanced = false;
			}
		}

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!instanced)
				{
					sharedMat = sharedMat != null ? new Material(sharedMat) : new Material();
					instanced = true;
				}
				return sharedMat;
			}
			set { sharedMaterial = value; }
		}

		/// <summary>The world bounds of the mesh, or of the unit quad that stands in for missing art.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				Vector3[] corners = mesh != null && mesh.vertexCount > 0 ? mesh.vertices : new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
				Bounds world = new Bounds(transform.TransformPoint(corners[0]), Vector3.zero);
				foreach (Vector3 corner in corners)
				{
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform rootBone { get; set; }
	}

	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}
	}

	public struct LayerMask
	{
		/// <summary>The layers that every Unity project has.</summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default":
					return 0;
				case "UI":
					return 5;
				default:
					return -1;
			}
		}
	}
}
