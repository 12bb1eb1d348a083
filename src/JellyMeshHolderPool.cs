/// <summary>
/// The pool of cell meshes for one set of neighbour links (JellyMeshLibrary): Pop hands out a
/// holder, which goes back with JellyMeshHolder.Return.
/// </summary>
public class JellyMeshHolderPool
{
	public JellyMeshHolder Pop()
	{
		throw new System.NotImplementedException();
	}
}
