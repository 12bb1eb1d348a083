using UnityEngine;

/// <summary>
/// Instantiates a prefab whose MasterBehaviours are ready on return: their Init and Setup have run.
/// </summary>
public static class Root
{
	public static T Instantiate<T>(T original) where T : Component
	{
		return Ready(Object.Instantiate(original));
	}

	public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
	{
		return Ready(Object.Instantiate(original, position, rotation));
	}

	static T Ready<T>(T copy) where T : Component
	{
		foreach (MasterBehaviour behaviour in copy.GetComponentsInChildren<MasterBehaviour>(true))
		{
			MasterBehaviour.Register(behaviour);
			behaviour.RunSetup();
		}
		return copy;
	}
}
