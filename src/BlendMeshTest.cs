/*
 * Previews a mesh morph: Start builds a JellyBlendMesh from A and B, and each frame shows the
 * shape at the inspector-set progress.
 */
using UnityEngine;

public class BlendMeshTest : MonoBehaviour
{
    public BlendMeshInstance A;
    public BlendMeshInstance B;

    public JellyBlendMesh JellyBlendMesh;

    [Range(0, 1)]
    public float progress;

    void Start()
    {
        JellyBlendMesh = new JellyBlendMesh();
        JellyBlendMesh.SetBlendMeshes(A, B);
    }

    void Update()
    {
        Mesh mesh = JellyBlendMesh.Blend(progress);
        GetComponent<MeshFilter>().mesh = mesh;
    }
}
