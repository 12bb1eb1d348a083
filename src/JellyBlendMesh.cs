/*
 * Morphs one dynamic mesh between a start and an end vertex set. A SetBlendMeshes variant picks
 * the two shapes, optionally moving and scaling one into a buffer this object owns. Blend writes
 * the interpolated positions, normals and UVs into the mesh. SetFromCurrentBlendMesh makes the
 * last blended shape the new start. The same Mesh object is returned every time.
 */
using UnityEngine;
using System;

public class JellyBlendMesh : IReusable
{
    private Mesh mesh;
    private int vertexCount;
    private BlendMeshInstance meshInstanceB;
    private BlendMeshInstance meshInstanceA;
    private BlendMeshInstance currentMeshInstance;
    private Vector3[] vertices;
    private Vector3[] normals;
    private Color32[] color32;
    public Color32[] Color32
    {
        get
        {
            return color32;
        }
        set
        {
            mesh.colors32 = value;
            color32 = value;
        }
    }
    public Vector2[] Uv2 { set { mesh.uv2 = value; } }
    private Vector2[] uv;
    private Vector3[] tempVertices;
    private Vector3[] tempNormals;
    public JellyRenderType CurrentRenderType;
    public int CurrentSort;

    public JellyBlendMesh()
    {
        // Every shape must have this vertex count, since Blend indexes both inputs up to it.
        // Triangles and bounds also come from this mesh, and the bounds are not recomputed when
        // vertices move.
        BlendMeshInstance b0 = Jellies.Meshes.JellyMeshLib.GetBlendMeshByConnectionIndex(0);

        vertexCount = b0.Vertices.Length;

        mesh = new Mesh();
        mesh.MarkDynamic();

        currentMeshInstance = ScriptableObject.CreateInstance<BlendMeshInstance>();

        mesh.vertices = vertices = new Vector3[vertexCount];
        mesh.normals = normals = new Vector3[vertexCount];
        mesh.uv = uv = new Vector2[vertexCount];

        tempVertices = new Vector3[vertexCount];
        tempNormals = new Vector3[vertexCount];

        mesh.triangles = b0.Triangles;
        mesh.bounds = b0.OriginalMesh.bounds;
    }

    public void SetBlendMeshes(BlendMeshInstance _meshInstanceA, BlendMeshInstance _meshInstanceB)
    {
        meshInstanceA = _meshInstanceA;
        meshInstanceB = _meshInstanceB;
    }

    public void SetBlendMeshes(BlendMeshInstance _meshInstanceA, BlendMeshInstance _meshInstanceB, Vector3 translation, Vector3 scale)
    {
        // Results go into tempVertices, the buffer this object owns, rather than into the source's
        // array.
        currentMeshInstance.Vertices = tempVertices;

        Vector3 scaleTranslation = Vector3.zero;
        // Scales x and y about 0.5: x' = 0.5 + s(x - 0.5) + t. With scale 0.5, a vertex at x = 1
        // lands at 0.75 and one at 0 lands at 0.25.
        scaleTranslation.x = (1 - scale.x) * 0.5f;
        scaleTranslation.y = (1 - scale.y) * 0.5f;
        translation += scaleTranslation;

        for (int i = 0; i < _meshInstanceA.Vertices.Length; i++)
        {
            Vector3 vertex = _meshInstanceA.Vertices[i];
            vertex.x *= scale.x;
            vertex.y *= scale.y;
            currentMeshInstance.Vertices[i] = vertex + translation;
        }

        // Shares A's normals array instead of copying it; SetFromCurrentBlendMesh later points
        // Normals back at tempNormals.
        currentMeshInstance.Normals = _meshInstanceA.Normals;

        meshInstanceA = currentMeshInstance;
        meshInstanceB = _meshInstanceB;
    }

    public void SetBlendMeshesTo(BlendMeshInstance _meshInstanceA, BlendMeshInstance _meshInstanceB, Vector3 translation, Vector3 scale)
    {
        currentMeshInstance.Vertices = tempVertices;

        Vector3 scaleTranslation = Vector3.zero;
        scaleTranslation.x = (1 - scale.x) * 0.5f;
        scaleTranslation.y = (1 - scale.y) * 0.5f;
        translation += scaleTranslation;

        for (int i = 0; i < _meshInstanceB.Vertices.Length; i++)
        {
            Vector3 vertex = _meshInstanceB.Vertices[i];
            vertex.x *= scale.x;
            vertex.y *= scale.y;
            currentMeshInstance.Vertices[i] = vertex + translation;
        }

        currentMeshInstance.Normals = _meshInstanceB.Normals;

        meshInstanceA = _meshInstanceA;
        meshInstanceB = currentMeshInstance;
    }

    public void SetFromCurrentBlendMesh(BlendMeshInstance _meshInstanceB)
    {
        currentMeshInstance.Vertices = tempVertices;
        currentMeshInstance.Normals = tempNormals;

        // Copies are needed because Blend overwrites vertices and normals in place. Reading those
        // arrays directly as the start shape would shift the start during the blend.
        Array.Copy(vertices, currentMeshInstance.Vertices, vertices.Length);
        Array.Copy(normals, currentMeshInstance.Normals, vertices.Length);

        meshInstanceA = currentMeshInstance;
        meshInstanceB = _meshInstanceB;
    }

    public Mesh Blend(float progress)
    {
        for (var i = 0; i < vertexCount; i++)
        {
            // Lerp and Slerp clamp progress to [0, 1]. With progress 0.25, A = (0,0,0) and B =
            // (1,2,0), the vertex becomes (0.25,0.5,0) and its UV becomes (0.25,0.5).
            Vector3 temp = vertices[i] = Vector3.Lerp(meshInstanceA.Vertices[i], meshInstanceB.Vertices[i], progress);
            normals[i] = Vector3.Slerp(meshInstanceA.Normals[i], meshInstanceB.Normals[i], progress);
            uv[i] = temp;
        }

        // Assigning the arrays back is what updates the mesh; changing the arrays alone does not.
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uv;

        return mesh;
    }

    public Mesh GetMesh() { return mesh; }

    public void PrepareForReuse()
    {
    }
}
