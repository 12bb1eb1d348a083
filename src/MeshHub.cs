/*
 * Groups serialized references to a jelly mesh library, the merge, snap and prepare animation
 * curves, and placeholder and display meshes and materials, with no logic of its own.
 */
using UnityEngine;

[System.Serializable]
public class MeshHub : SubComponent
{
    public JellyMeshLibrary JellyMeshLib;
    
    public AnimationCurve JellyMergeCurve;
    public AnimationCurve JellySnapCurve;
    public AnimationCurve JellyPrepareCurve;
    
    public Mesh PlaceHolderMesh;
    public Material PlaceHolderMaterial;
    
    public JObjectBlueprint tempObjectBlueprint;
    
    public Material NormalMaterial;
    
    public Mesh DisplayMesh;
}
