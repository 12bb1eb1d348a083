using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The particle effects of the game scene (Jellies.Particles): the effect prefabs, fired at a
/// position by FireEffect, and stopped all at once when the realm changes. Each effect is
/// instantiated when first fired and then played again where it is fired next.
/// </summary>
[System.Serializable]
public class JelliesParticleHub : SubComponent
{
	public ParticleEffect BombExplotion;
	public ParticleEffect BoomBounce;
	public ParticleEffect ColorPickEffect;
	public ParticleEffect CreateJelly;
	public ParticleEffect CreateObject;
	public ParticleEffect DanceBlockHighlight;
	public ParticleEffect DanceSpotlight;
	public ParticleEffect DestroyJelly;
	public ParticleEffect DirectionalJellyAppear;
	public ParticleEffect DirectionalJellyReplace;
	public ParticleEffect DroppedJelly;
	public ParticleEffect FireworkExplosion;
	public ParticleEffect MagicJelly;
	public ParticleEffect MergeIndicationJellies;
	public ParticleEffect NewInventoryItem;
	public ParticleEffect PenMagic;
	public ParticleEffect PopupJelly;
	public ParticleEffect StuckSplat;
	public ParticleEffect SuperBoomBounce;
	public ParticleEffect SwimStrokeBubbles;
	public ParticleEffect TeleportEnd;
	public ParticleEffect TeleportStart;
	public ParticleEffect WaterSplash;
	/// <summary>
	/// The transport trail, instantiated once per character (JCharacterTransporter).
	/// </summary>
	public GameObject TeleportTrail;

	readonly List<ParticleEffect> instances = new List<ParticleEffect>();

	/// <summary>
	/// Plays the effect at the position and gives back the effect that plays; the field is passed
	/// by ref, as the hub keeps the instance in it.
	/// </summary>
	public ParticleEffect FireEffect(ref ParticleEffect effect, Vector3 position)
	{
		return FireEffect(ref effect, position, Quaternion.identity);
	}

	public ParticleEffect FireEffect(ref ParticleEffect effect, Vector3 position, Quaternion rotation)
	{
		if (!instances.Contains(effect))
		{
			effect = Object.Instantiate(effect, master.transform);
			effect.Start();
			instances.Add(effect);
		}
		effect.transform.rotation = rotation;
		effect.SetPosition(position);
		effect.Play();
		return effect;
	}

	public void StopAllParticleEffects()
	{
		foreach (ParticleEffect effect in instances)
		{
			effect.Stop();
		}
	}
}
