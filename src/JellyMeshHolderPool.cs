using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of cell meshes for one set of neighbour links (JellyMeshLibrary): Pop hands out a
/// holder with a copy of the mesh of its own, which goes back with JellyMeshHolder.Return.
/// </summary>
public class JellyMeshHolderPool
{
	readonly Mesh mesh;
	readonly Stack<JellyMeshHolder> free = new Stack<JellyMeshHolder>();

	public JellyMeshHolderPool(Mesh mesh)
	{
		this.mesh = mesh;
	}

	public JellyMeshHolder Pop()
	{
		return free.Count > 0 ? free.Pop() : new JellyMeshHolder(this, Object.Instantiate(mesh));
	}

	public void Push(JellyMeshHolder holder)
	{
		free.Push(holder);
	}
}
