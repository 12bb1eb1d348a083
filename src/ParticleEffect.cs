using UnityEngine;

/// <summary>
/// A particle effect prefab (JelliesParticleHub fires them; ObjectPool pools the merge
/// indications): it can be shown or hidden, moved, played and stopped.
/// </summary>
public class ParticleEffect : MonoBehaviour, IReusable
{
	ParticleSystem[] systems;

	/// <summary>
	/// Public so that a pool can ready a fresh copy at once (ObjectPool).
	/// </summary>
	public void Start()
	{
		systems = GetComponentsInChildren<ParticleSystem>(true);
	}

	public bool Active
	{
		set { gameObject.SetActive(value); }
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = position;
	}

	public void Play()
	{
		foreach (ParticleSystem system in systems)
		{
			system.Play(true);
		}
	}

	public void Stop()
	{
		foreach (ParticleSystem system in systems)
		{
			system.Stop(true);
		}
	}

	public void PrepareForReuse()
	{
		Stop();
	}
}
