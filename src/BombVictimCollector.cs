/*
 * Collects the colliders handed to it as a collision visitor. Explode then removes each jelly
 * victim from its position and returns it to the pool, explodes each JObject victim, and clears
 * the list.
 */
using System.Collections.Generic;

public class BombVictimCollector : CollisionSystem.IColliderVisitor {

	private List<ICollider> victims = new List<ICollider>();

	public void Reset() {
		victims.Clear();
	}

	public void Visit(ICollider collider) {
		victims.Add(collider);
	}

	public void Explode() {
		foreach (ICollider collider in victims) {
			var jelly = collider.Owner as JellyController;

			if (jelly != null) {
				Jellies.JellyManager.RemoveJellyAtPosition(jelly.Position, JellyAnimationFlag.NONE, true);
				Jellies.ObjectPool.ReleaseJellyController(jelly);
			}

			var obj = collider.Owner as JObject;

			if (obj != null) {
				obj.Explode();
			}
		}

		// Clearing here means the next Explode call will not process these victims again.
		victims.Clear();
	}
}
