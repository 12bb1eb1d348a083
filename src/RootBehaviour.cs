using UnityEngine;

/// <summary>
/// The root of a scene: it finds the scene's MasterBehaviours, active or not, runs all their Init,
/// then all Setup, then all LateSetup, and then their Tick and LateTick every frame. Those made
/// later are brought up to date before their first Tick.
/// </summary>
public class RootBehaviour<T> : SingleMasterBehaviour<T> where T : RootBehaviour<T>
{
	void Start()
	{
		foreach (MasterBehaviour behaviour in FindObjectsOfType<MasterBehaviour>(true))
		{
			Register(behaviour);
		}
		RunAll(this, b => b.RunInit());
		RunAll(this, b => b.RunSetup());
		RunAll(this, b => b.RunLateSetup());
	}

	void Update()
	{
		RunAll(this, b => b.RunTick());
	}

	void LateUpdate()
	{
		RunAll(this, b => b.RunLateTick());
	}
}
