using UnityEngine;

/// <summary>
/// A particle effect prefab (JelliesParticleHub fires them; ObjectPool pools the merge
/// indications): it can be shown or hidden, moved and stopped.
/// </summary>
public class ParticleEffect : MonoBehaviour, IReusable
{
	/// <summary>
	/// Public so that a pool can ready a fresh copy at once (ObjectPool).
	/// </summary>
	public void Start()
	{
		throw new System.NotImplementedException();
	}

	public bool Active
	{
		set { throw new System.NotImplementedException(); }
	}

	public void SetPosition(Vector3 position)
	{
		throw new System.NotImplementedException();
	}

	public void Stop()
	{
		throw new System.NotImplementedException();
	}

	public void PrepareForReuse()
	{
		throw new System.NotImplementedException();
	}
}
