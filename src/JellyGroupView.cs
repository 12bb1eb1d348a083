using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The drawing of a JellyGroupController (its View): a mesh of the jelly library for each jelly,
/// coloured for its type and shaped for its links, drawn where the group is, with the top growth
/// of the jellies that have one (the toolbar and inventory buttons turn it off).
/// </summary>
public class JellyGroupView
{
	readonly List<JellyController> jellyControllers = new List<JellyController>();
	readonly List<JellyMeshHolder> meshHolders = new List<JellyMeshHolder>();
	bool renderTopgrowth = true;

	public JellyGroupView(JellyGroup jellyGroup)
	{
		foreach (JellyController jellyController in jellyGroup.JellyControllers)
		{
			Jelly jelly = jellyController.Jelly;
			CompoundType compoundType = jelly.CompoundType;
			JellyMeshHolder meshHolder = Jellies.Meshes.JellyMeshLib.GetMeshPoolByConnectionIndex(jelly.Connections).Pop();
			meshHolder.Mesh.colors32 = Jellies.Meshes.JellyMeshLib.GetColorBuffer(compoundType, meshHolder.Mesh.vertexCount).buffer;
			if (compoundType.FilledCount > 1)
			{
				meshHolder.Mesh.uv2 = Jellies.Meshes.JellyMeshLib.GetUvBuffer(compoundType.FilledCount, meshHolder.Mesh.vertexCount);
			}
			meshHolder.CurrentRenderType = compoundType.GetRenderType();
			jellyControllers.Add(jellyController);
			meshHolders.Add(meshHolder);
		}
	}

	public bool RenderTopgrowth
	{
		set { renderTopgrowth = value; }
	}

	/// <summary>
	/// Draws each jelly at the group's position plus its offset, all scaled about the position.
	/// </summary>
	public void Render(Vector2 position, Dictionary<JellyController, Vector2> offsets, float z, float scale, int layer)
	{
		Vector3 scale3 = Vector3.one * scale;
		for (int i = 0; i < jellyControllers.Count; i++)
		{
			Jelly jelly = jellyControllers[i].Jelly;
			Vector2 jellyPosition = position + offsets[jellyControllers[i]] * scale;
			Jellies.JelliesRenderer.RenderJellyMesh(meshHolders[i].CurrentRenderType, meshHolders[i].Mesh, new Vector3(jellyPosition.x, jellyPosition.y, z), scale3, layer);
			TopgrowthBlueprint topgrowth = renderTopgrowth ? Jelly.GetValidTopGrowth(jelly.Connections, jelly.CompoundType) : null;
			if (topgrowth != null)
			{
				Jellies.JelliesRenderer.RenderJellyTopgrowthMesh(topgrowth.mesh, jellyPosition + new Vector2(0.5f, 1f) * scale, z, scale3, layer);
			}
		}
	}

	/// <summary>
	/// Gives the meshes back to their pools.
	/// </summary>
	public void Deinit()
	{
		foreach (JellyMeshHolder meshHolder in meshHolders)
		{
			meshHolder.Return();
		}
		meshHolders.Clear();
		jellyControllers.Clear();
	}
}
