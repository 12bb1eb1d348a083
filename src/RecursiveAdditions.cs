using UnityEngine;

/// <summary>
/// Helpers that walk a GameObject and its children.
/// </summary>
public static class RecursiveAdditions
{
	/// <summary>
	/// The bounds of the renderers of the object and its children; inactive children count only
	/// when includeInactive is set. Without renderers, a point at the object's position.
	/// </summary>
	public static Bounds TotalBounds(this GameObject gameObject, bool includeInactive = false)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(includeInactive);
		if (renderers.Length == 0)
		{
			return new Bounds(gameObject.transform.position, Vector3.zero);
		}
		Bounds total = renderers[0].bounds;
		foreach (Renderer renderer in renderers)
		{
			total.Encapsulate(renderer.bounds);
		}
		return total;
	}

	/// <summary>
	/// Runs the action on the object and every child; inactive children only when includeInactive
	/// is set.
	/// </summary>
	public static void PerformActionRecursively(this GameObject gameObject, RecursiveGameObjectDelegate action, bool includeInactive)
	{
		action(gameObject);
		foreach (Transform child in gameObject.transform)
		{
			if (includeInactive || child.gameObject.activeSelf)
			{
				child.gameObject.PerformActionRecursively(action, includeInactive);
			}
		}
	}
}
