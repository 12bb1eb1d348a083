using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spreads magic through touching magic jellies from a tapped or touched one and triggers the
/// objects it reaches (Jellies.MagicManager). Each spread moves one ring of side neighbours a
/// step, a step every StepInterval seconds, lighting its jellies and triggering, once each, the
/// objects next to them; it ends when no magic jelly is left to reach.
/// </summary>
[System.Serializable]
public class MagicManager : SubComponent
{
	const float StepInterval = 0.1f;

	class Spread : CollisionSystem.IObjectVisitor
	{
		public HashSet<JellyController> Ring;
		public HashSet<Vector2> Visited = new HashSet<Vector2>();
		public HashSet<JObject> Triggered = new HashSet<JObject>();
		public float NextStepTime;

		public void Visit(JObject jobject)
		{
			if (Triggered.Add(jobject))
			{
				jobject.MagicTrigger();
			}
		}
	}

	readonly List<Spread> spreads = new List<Spread>();

	public void StartMagic(Vector2 position)
	{
		JellyController jellyController = Jellies.JellyManager.JellyControllerAtPosition(position);
		if (jellyController == null)
		{
			return;
		}
		Spread spread = new Spread();
		spread.Ring = new HashSet<JellyController> { jellyController };
		spread.Visited.Add(jellyController.Position);
		spread.NextStepTime = Time.time;
		spreads.Add(spread);
	}

	public override void Tick()
	{
		for (int i = 0; i < spreads.Count; i++)
		{
			Spread spread = spreads[i];
			if (Time.time < spread.NextStepTime)
			{
				continue;
			}
			Step(spread);
			if (spread.Ring.Count == 0)
			{
				spreads.RemoveAt(i--);
			}
		}
	}

	void Step(Spread spread)
	{
		foreach (JellyController jellyController in spread.Ring)
		{
			Jellies.Particles.FireEffect(ref Jellies.Particles.MagicJelly, jellyController.Position + Vector2.one * Jellies.Settings.GridSize / 2f);
			Rect reach = Jelly.BoundsAtPosition(jellyController.Position).Expand(Jellies.Settings.GridSize / 2f);
			Jellies.CollisionSystem.GridObjectsWithinRect(reach, CollisionLayerMask.AllObjectsMask, spread);
		}
		HashSet<JellyController> next = Jellies.JellyManager.MagicFloodfillJelliesFromPositionStep(spread.Ring, ref spread.Visited);
		Jellies.ObjectPool.ReleaseJellyControllers(spread.Ring);
		spread.Ring = next;
		spread.NextStepTime = Time.time + StepInterval;
	}

	public void StopAllMagic()
	{
		foreach (Spread spread in spreads)
		{
			Jellies.ObjectPool.ReleaseJellyControllers(spread.Ring);
		}
		spreads.Clear();
	}
}
