/*
 * Manages the jellies on the realm's sectioned grid: placing, merging, drawing, removing and
 * picking up jellies, keeping the connection bits between neighbouring jellies consistent, and
 * spawning eyes on jellies in view. Every cell lookup goes through the realm's SectionManager to
 * the section under the position. Edits that affect connections share one pattern: read the
 * neighbours in Jelly.AllConnections order, deep-copy them, let UpdateConnections rewrite the bits
 * on the centre jelly and on the copies, then write back only the neighbours whose bits changed,
 * and the centre last. Jelly controllers and eyes come from Jellies.ObjectPool and are handed back
 * to it when dropped. Update is meant to be called once per frame to drive the eye timer and
 * culling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JellyManager
{
	private const int maxJellyEyes = 4;
	/// <summary>
	/// Outcome of one connection pass. Both flags can be true at once, because a pass can link some
	/// directions and unlink others.
	/// </summary>
	public struct JellyConnectionResult
	{
		public bool didConnect;
		public bool didDisconnect;
	}
	/// <summary>
	/// Outcome of dropping one jelly. When transformedToObject is set, the jelly became a realm
	/// object, and connectionResult is left at its defaults.
	/// </summary>
	public struct DropJellyResult
	{
		public JellyManager.JellyConnectionResult connectionResult;
		public bool didMerge;
		public bool transformedToObject;
	}
	private Realm realm;
	/// <summary>
	/// Eyes currently placed on the grid. Each one is acquired from the object pool and goes back
	/// to the pool when it is removed from this list.
	/// </summary>
	private List<JellyEye> randomEyes = new List<JellyEye>();
	/// <summary>
	/// Seconds left until the next attempt to spawn an eye. It is counted down in UpdateEyes.
	/// </summary>
	private float JellyEyeAppearTimer;
	/// <summary>
	/// A single shared instance. It holds no state, so it can be reused for every deletion.
	/// </summary>
	private JellyManager.JellyRemovedNearbyNotification jellyRemovedNearbyNotification = new JellyManager.JellyRemovedNearbyNotification();
	/// <summary>
	/// Tells each nearby character that a jelly next to it was removed.
	/// </summary>
	private class JellyRemovedNearbyNotification : JellyManager.CharacterNotifier
	{
		protected override void Notify(JCharacterController jcc)
		{
			jcc.JellyWasRemovedNearby();
		}
	}
	/// <summary>
	/// Adapts the collision system's visitor to characters. Colliders whose owner is not a
	/// JCharacterController are ignored, and Notify is called once for each character collider
	/// visited.
	/// </summary>
	private abstract class CharacterNotifier : CollisionSystem.IColliderVisitor
	{
		protected abstract void Notify(JCharacterController jcc);
		public void Visit(ICollider collider)
		{
			JCharacterController jCharacterController = collider.Owner as JCharacterController;
			if (jCharacterController != null)
			{
				this.Notify(jCharacterController);
			}
		}
	}
	public JellyManager(Realm realm)
	{
		this.realm = realm;
	}
	/// <summary>
	/// Places an eye on the cell, or reuses the one already there, and makes it follow the given
	/// character.
	/// </summary>
	public void AddEyeAtPositionFollowingCharacter(Vector2 position, JCharacterId character)
	{
		JellyEye jellyEye = this.AddEyeAtPosition(position);
		jellyEye.FollowCharacter(character);
	}
	/// <summary>
	/// Snaps the position to the grid and returns the eye already in that cell, so a cell never
	/// gets a second eye from this method. A new eye is pulled from the pool, put at z -0.3, and
	/// offset half a unit on each axis from the cell position.
	/// </summary>
	public JellyEye AddEyeAtPosition(Vector2 position)
	{
		position = GridUtils.PositionToGridPosition(position);
		JellyEye jellyEye = this.EyeAtPosition(position);
		if (jellyEye == null)
		{
			jellyEye = Jellies.ObjectPool.AcquireJellyEye();
			this.randomEyes.Add(jellyEye);
			jellyEye.ParentPosition = new Vector3(position.x, position.y, -0.3f);
			jellyEye.LocalPosition = new Vector3(0.5f, 0.5f);
		}
		return jellyEye;
	}
	/// <summary>
	/// Spawns at most one eye per timer expiry and culls eyes that are asleep or off-screen. It
	/// then puts one eye to sleep per frame while more than four are still active.
	/// </summary>
	private void UpdateEyes()
	{
		this.JellyEyeAppearTimer -= Time.deltaTime;
		if (this.JellyEyeAppearTimer < 0f)
		{
			// The integer overload of Random.Range excludes its maximum, so this sets a 3 second
			// delay.
			this.JellyEyeAppearTimer = (float)UnityEngine.Random.Range(3, 4);
			float value = UnityEngine.Random.value;
			// The chance falls with the number of eyes. With 0 eyes it is 0.9, with 2 eyes 0.45,
			// and with 4 or more it is 0 or below, so no eye spawns.
			if (value < 0.9f * (1f - (float)this.randomEyes.Count / 4f))
			{
				// A random viewport point is mapped to world space, so the eye lands somewhere
				// inside the camera view.
				Vector3 position = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value);
				Vector3 position2 = SingleMasterBehaviour<GameCamera>.Instance.UnityCamera.ViewportToWorldPoint(position);
				JellyController jellyController = this.JellyControllerAtPosition(position2);
				if (jellyController != null)
				{
					Vector2 position3 = jellyController.Position;
					this.AddEyeAtPosition(position3);
					// The controller returned by the lookup is pooled, so it is released once its
					// position has been read.
					Jellies.ObjectPool.ReleaseJellyController(jellyController);
				}
				else
				{
					// No jelly under the random point. Zeroing the timer lets the next frame's
					// decrement take it below zero, so the spawn is retried right away instead of
					// after another delay.
					this.JellyEyeAppearTimer = 0f;
				}
			}
		}
		int num = 0;
		for (int i = 0; i < this.randomEyes.Count; i++)
		{
			// The frustum is read again on each pass of the loop.
			Rect frustum = SingleMasterBehaviour<GameCamera>.Instance.GetFrustum();
			if (this.randomEyes[i].CurrentState == JellyEye.State.Asleep || !frustum.Contains(this.randomEyes[i].ParentPosition))
			{
				Jellies.ObjectPool.ReleaseJellyEye(this.randomEyes[i]);
				// The post-decrement makes the next pass revisit the same index, which now holds
				// the element that followed the removed one.
				this.randomEyes.RemoveAt(i--);
			}
			else if (!this.randomEyes[i].IsDisappearing())
			{
				num++;
			}
		}
		// Only eyes that are not already disappearing count. Sleeping one per frame lowers the
		// count gradually over several frames.
		if (num > 4)
		{
			for (int j = 0; j < this.randomEyes.Count; j++)
			{
				if (!this.randomEyes[j].IsDisappearing())
				{
					this.randomEyes[j].Sleep();
					break;
				}
			}
		}
	}
	/// <summary>
	/// Recomputes the bits between the jelly in this cell and its neighbours. It writes back the
	/// changed neighbours from their copies, passing each one's previous bits as the existing
	/// connections. It then rewrites the centre jelly, which UpdateConnections has changed in
	/// place.
	/// </summary>
	public void UpdateConnectionsAtPosition(Vector2 position)
	{
		Jelly jelly = this.JellyAtPosition(position);
		Jelly[] array = this.SurroundingJellies(position);
		Jelly[] list = this.DeepCopy(array);
		JellyManager.UpdateConnections(jelly, list, false);
		JellyConnection[] allConnections = Jelly.AllConnections;
		for (int i = 0; i < array.Length; i++)
		{
			Jelly jelly2 = array[i];
			if (jelly2 != null)
			{
				Jelly jelly3 = list[i];
				if (jelly2.Connections != jelly3.Connections)
				{
					// Index i in the neighbour arrays matches allConnections[i], so this offset is
					// the neighbour's own cell.
					this.SetJellyAtPosition(jelly3, position + allConnections[i].PositionOffsetFromConnection(), JellyAnimationFlag.NONE, jelly2.Connections);
				}
			}
		}
		if (jelly != null)
		{
			this.SetJellyAtPosition(jelly, position, JellyAnimationFlag.NONE, jelly.Connections);
		}
	}
	public void Update()
	{
		this.UpdateEyes();
	}
	/// <summary>
	/// Returns every tracked eye to the pool and empties the list.
	/// </summary>
	public void RemoveAllEyes()
	{
		for (int i = 0; i < this.randomEyes.Count; i++)
		{
			Jellies.ObjectPool.ReleaseJellyEye(this.randomEyes[i]);
		}
		this.randomEyes.Clear();
	}
	/// <summary>
	/// Removes the eye from tracking without releasing it, so the caller takes ownership. Returns
	/// null if the cell has no eye.
	/// </summary>
	private JellyEye PickUpEyeAtPosition(Vector2 position)
	{
		JellyEye jellyEye = this.EyeAtPosition(position);
		if (jellyEye != null)
		{
			this.randomEyes.Remove(jellyEye);
		}
		return jellyEye;
	}
	/// <summary>
	/// Linear search comparing each eye's parent position with the grid-snapped query. Returns the
	/// first match or null.
	/// </summary>
	private JellyEye EyeAtPosition(Vector2 position)
	{
		for (int i = 0; i < this.randomEyes.Count; i++)
		{
			if (Vec2.New(this.randomEyes[i].ParentPosition) == GridUtils.PositionToGridPosition(position))
			{
				JellyEye result = this.randomEyes[i];
				return result;
			}
		}
		return null;
	}
	/// <summary>
	/// Visits the collider of every jelly controller whose cell lies in the rect. Both corners are
	/// snapped to the grid and the loops include both ends.
	/// </summary>
	public void VisitJellyControllersWithinRect(Rect rect, CollisionSystem.IColliderVisitor visitor)
	{
		Vector2 a = GridUtils.PositionToGridPosition(rect.min);
		Vector2 a2 = GridUtils.PositionToGridPosition(rect.max);
		// A max edge that lies exactly on a grid line only touches the next row, so that row is
		// excluded. The same applies to columns below. For example, a rect ending at x = 4 visits
		// columns up to 3.
		if (a2.y == rect.max.y)
		{
			a2.y -= 1f;
		}
		if (a2.x == rect.max.x)
		{
			a2.x -= 1f;
		}
		for (int i = (int)a.y; i <= (int)a2.y; i++)
		{
			for (int j = (int)a.x; j <= (int)a2.x; j++)
			{
				JellyController jellyController = this.JellyControllerAtPosition(new Vector2((float)j, (float)i));
				if (jellyController != null)
				{
					visitor.Visit(jellyController.Collider);
				}
			}
		}
	}
	/// <summary>
	/// Asks the section under the position for its controller. Elsewhere in this class, controllers
	/// obtained this way are released to the pool after use.
	/// </summary>
	public JellyController JellyControllerAtPosition(Vector2 position)
	{
		Section section = this.realm.SectionManager.SectionAtPosition(position);
		return section.JellyControllerAtPosition(position);
	}
	public Jelly JellyAtPosition(Vector2 position)
	{
		Section section = this.realm.SectionManager.SectionAtPosition(position);
		return section.JellyAtPosition(position);
	}
	/// <summary>
	/// Picks up just the one jelly at the position: a flood fill limited to 1 returns at most the
	/// start cell. Its connections are cleared before removal, so the lifted jelly carries no
	/// links. Any eye in the cell is released to the pool by RemoveJellyAtPosition rather than
	/// moved into the group. Returns null on an empty cell.
	/// </summary>
	public JellyGroupController SingleJellyGroupControllerAtPosition(Vector2 position, Action<JellyGroupController, Vector3> onRelease, bool playRemoveSound = true)
	{
		HashSet<JellyController> jellies = this.FloodfillJelliesFromPosition(position, 1);
		if (jellies.Count == 0)
		{
			return null;
		}
		foreach (JellyController current in jellies)
		{
			current.Jelly.Connections = 0;
			this.RemoveJellyAtPosition(current.Position, JellyAnimationFlag.REMOVE_AS_PICKED_UP, playRemoveSound);
		}
		JellyGroupController result = new JellyGroupController(jellies, onRelease);
		return result;
	}
	/// <summary>
	/// Picks up the connected group of same-type jellies, capped at Settings.MaxMovableJellyCount,
	/// and removes them from the grid. Returns null on an empty cell.
	/// </summary>
	public JellyGroupController JellyGroupControllerAtPosition(Vector2 position, Action<JellyGroupController, Vector3> onRelease)
	{
		HashSet<JellyController> jellies = this.FloodfillJelliesFromPosition(position, Jellies.Settings.MaxMovableJellyCount);
		if (jellies.Count == 0)
		{
			return null;
		}
		JellyGroupController jellyGroupController = new JellyGroupController(jellies, onRelease);
		using (HashSet<JellyController>.Enumerator enumerator = jellies.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				JellyController current = enumerator.Current;
				// The eye must be taken before the removal, because RemoveJellyAtPosition would
				// otherwise find the eye and release it to the pool.
				jellyGroupController.MoveJellyEyeFromGrid(this.PickUpEyeAtPosition(current.Position));
				this.RemoveJellyAtPosition(current.Position, JellyAnimationFlag.REMOVE_AS_PICKED_UP);
			}
		}
		return jellyGroupController;
	}
	/// <summary>
	/// Starts the drop as a coroutine on the Jellies root behaviour and returns at once. Merging
	/// and placement happen frames later, in AnimateIntoDrop.
	/// </summary>
	public void DropJellyGroupControllerAtPosition(JellyGroupController jellyGroupController, Vector2 position, JellyAnimationFlag animationFlag, bool animateSnap = true, bool playConnectSound = true)
	{
		RootBehaviour<Jellies>.Instance.StartCoroutine(this.AnimateIntoDrop(jellyGroupController, position, animationFlag, animateSnap, playConnectSound));
	}
	/// <summary>
	/// Shifts the effect by half a unit in x and y and sets z to -1 before firing it.
	/// </summary>
	private static void FireParticles(Vector3 pos, ref ParticleEffect effect)
	{
		Vector3 pos2 = new Vector3(0.5f, 0.5f, -1f) + pos;
		Jellies.Particles.FireEffect(ref effect, pos2);
	}
	/// <summary>
	/// Places a copy of the jelly, so originalJelly is not modified. If the cell is occupied, the
	/// copy is merged with the jelly already there. The merge result may set a new base type or
	/// turn the cell into a realm object. A cell covered by a character rejects the drop: it plays
	/// the destroy effect and returns all flags false.
	/// </summary>
	public JellyManager.DropJellyResult DropJellyAtPosition(Jelly originalJelly, Vector2 position, JellyAnimationFlag animationFlag, bool addToInventory = true)
	{
		JellyManager.DropJellyResult result = default(JellyManager.DropJellyResult);
		if (!this.IsAllowedToDrop(position))
		{
			JellyManager.FireParticles(position, ref Jellies.Particles.DestroyJelly);
			return result;
		}
		Jelly replaceJelly = new Jelly(originalJelly.DataAsInt64());
		Jelly jelly = this.JellyAtPosition(position);
		if (jelly != null)
		{
			// Merging only happens when it would change the compound type. A jelly that matches
			// the existing type is simply placed over it.
			CompoundType a = replaceJelly.TypeAfterMergeWithJelly(jelly);
			if (originalJelly.CompoundType != a)
			{
				replaceJelly.MergeWithJelly(jelly);
				// The animation switches to merge, and didMerge is set, only for move or
				// new-appear drops where the type actually changed. Other animation flags are
				// kept, and didMerge stays false even though a merge took place.
				if (animationFlag == JellyAnimationFlag.APPEAR_AS_MOVED || animationFlag == JellyAnimationFlag.APPEAR_AS_NEW)
				{
					if (replaceJelly.CompoundType != originalJelly.CompoundType)
					{
						animationFlag = JellyAnimationFlag.APPEAR_AS_MERGE;
						result.didMerge = true;
					}
				}
				Blueprint blueprint = Jellies.JellyHub.JellyMergeDatabase.MergeResultFromCompoundType(replaceJelly.CompoundType);
				if (blueprint != null)
				{
					if (!Jellies.InventoryManager.HasItem(blueprint))
					{
						Jellies.InventoryManager.AddItem(blueprint);
					}
					JellyBlueprint jellyBlueprint = blueprint as JellyBlueprint;
					if (jellyBlueprint != null)
					{
						// The blueprint's type becomes the base type of the merged compound type.
						replaceJelly.SetBaseType(ref replaceJelly.CompoundType, jellyBlueprint.Type);
					}
					else
					{
						JObjectBlueprint jObjectBlueprint = blueprint as JObjectBlueprint;
						if (jObjectBlueprint != null)
						{
							// The existing jelly is removed and an object is added in its place.
							// The method returns here, so no jelly is placed and no connections
							// are computed.
							this.RemoveJellyAtPosition(position, JellyAnimationFlag.REMOVE_AS_PICKED_UP);
							this.realm.AddNewObjectAt(position, jObjectBlueprint);
							result.didMerge = false;
							result.transformedToObject = true;
							return result;
						}
					}
				}
			}
		}
		if (result.didMerge)
		{
			Jellies.GuiManager.DrawItem.DrawCompoundType = replaceJelly.CompoundType;
		}
		// Only compound types with more than one filled part are added to the inventory.
		if (addToInventory && replaceJelly.CompoundType.FilledCount > 1)
		{
			Jellies.InventoryManager.AddItem(replaceJelly.CompoundType);
		}
		result.connectionResult = this.DropAndGroupJellyAtPosition(replaceJelly, position, animationFlag);
		return result;
	}
	/// <summary>
	/// True when a character collider overlaps the bounds of the cell containing the position.
	/// </summary>
	public bool IsCharacterOccupying(Vector2 position)
	{
		Vector2 position2 = GridUtils.PositionToGridPosition(position);
		return this.realm.CollisionSystem.HitTest(Jelly.BoundsAtPosition(position2), CollisionLayer.Characters);
	}
	/// <summary>
	/// A cell accepts a spawn only if no grid object and no jelly or character collider overlaps
	/// its bounds.
	/// </summary>
	public bool IsAllowedToSpawn(Vector2 position)
	{
		Vector2 position2 = GridUtils.PositionToGridPosition(position);
		bool flag = this.realm.CollisionSystem.GridObjectHitTestWithinRect(Jelly.BoundsAtPosition(position2), CollisionLayerMask.AllObjectsMask);
		bool flag2 = this.realm.CollisionSystem.HitTest(Jelly.BoundsAtPosition(position2), CollisionLayerMask.AllJelliesMask | CollisionLayer.Characters);
		return !flag && !flag2;
	}
	/// <summary>
	/// Only characters block a drop. Jellies and objects in the cell are handled by merging in
	/// DropJellyAtPosition.
	/// </summary>
	public bool IsAllowedToDrop(Vector2 position)
	{
		Vector2 position2 = GridUtils.PositionToGridPosition(position);
		bool flag = this.realm.CollisionSystem.HitTest(Jelly.BoundsAtPosition(position2), CollisionLayer.Characters);
		return !flag;
	}
	/// <summary>
	/// Paints a copy of the jelly with the directional animation, without merging or touching the
	/// inventory. If a character is in the cell, or an identical jelly is already there, nothing
	/// changes and both result flags are false.
	/// </summary>
	public JellyManager.JellyConnectionResult DrawJellyAtPosition(Jelly originalJelly, Vector2 position)
	{
		if (!this.IsAllowedToDrop(position))
		{
			return default(JellyManager.JellyConnectionResult);
		}
		Jelly jelly = this.JellyAtPosition(position);
		if (jelly != null && originalJelly.SameAsJelly(jelly))
		{
			return default(JellyManager.JellyConnectionResult);
		}
		Jelly jelly2 = new Jelly(originalJelly.DataAsInt64());
		return this.DropAndGroupJellyAtPosition(jelly2, position, JellyAnimationFlag.APPEAR_WITH_DIRECTION);
	}
	private void NotifyCharactersOfDeletion(IColliderOwner jellyController)
	{
		this.NotifyAllCharacters(jellyController, this.jellyRemovedNearbyNotification);
	}
	/// <summary>
	/// Shared removal. UpdateConnections runs with remove set, giving the neighbour bits as if this
	/// cell were empty. A permanent removal writes the updated copies with their old bits as the
	/// existing connections, deletes the jelly, notifies nearby characters and returns true. A
	/// temporary one (prepare-remove) writes the untouched neighbours with the new bits as the
	/// existing connections, restores the centre's bits and keeps it in place. Either way the
	/// function returns false if the cell has no controller.
	/// </summary>
	private bool RemoveCommon(Vector2 position, JellyAnimationFlag animationFlag, bool temporary, bool playSound = true)
	{
		Section section = this.realm.SectionManager.SectionAtPosition(position);
		JellyController jellyController = section.JellyControllerAtPosition(position);
		bool result = false;
		if (jellyController != null)
		{
			// Saved because UpdateConnections clears the centre's bits, and a temporary removal
			// needs to restore them.
			int connections = jellyController.Jelly.Connections;
			JellyAnimationFlag animationFlag2 = (!temporary) ? JellyAnimationFlag.NONE : JellyAnimationFlag.PREPARE_REMOVE_CONNECTION;
			Jelly[] array = this.SurroundingJellies(position);
			Jelly[] list = this.DeepCopy(array);
			JellyManager.UpdateConnections(jellyController.Jelly, list, true);
			JellyConnection[] allConnections = Jelly.AllConnections;
			for (int i = 0; i < array.Length; i++)
			{
				Jelly jelly = array[i];
				if (jelly != null)
				{
					Jelly jelly2 = list[i];
					if (jelly.Connections != jelly2.Connections)
					{
						if (temporary)
						{
							this.SetJellyAtPosition(jelly, position + allConnections[i].PositionOffsetFromConnection(), animationFlag2, jelly2.Connections);
						}
						else
						{
							this.SetJellyAtPosition(jelly2, position + allConnections[i].PositionOffsetFromConnection(), animationFlag2, jelly.Connections);
						}
					}
				}
			}
			if (temporary)
			{
				jellyController.Jelly.Connections = connections;
				section.SetJellyAtPosition(jellyController.Jelly, position, animationFlag, 0);
			}
			else
			{
				section.RemoveJellyAtPosition(position, animationFlag);
				result = true;
				this.NotifyCharactersOfDeletion(jellyController);
				if (playSound)
				{
					Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyDelete, 1f, -1f);
				}
			}
			// Released in both branches: the controller from the lookup is no longer needed once
			// the section has been updated.
			Jellies.ObjectPool.ReleaseJellyController(jellyController);
		}
		else
		{
			// No controller: the section is still asked to clear the cell, without animation.
			section.RemoveJellyAtPosition(position, JellyAnimationFlag.NONE);
		}
		return result;
	}
	/// <summary>
	/// False when the cell has neither a jelly nor an object collider. True when there is only an
	/// object, or a jelly that is not a transport. A transport jelly can be removed only while no
	/// character overlaps its cell.
	/// </summary>
	public bool CanRemoveAtPosition(Vector2 position)
	{
		Jelly jelly = this.JellyAtPosition(position);
		bool flag = jelly == null && !this.realm.CollisionSystem.HitTest(position, CollisionLayerMask.AllObjectsMask);
		if (flag)
		{
			return false;
		}
		if (jelly == null || !jelly.IsTransport())
		{
			return true;
		}
		Vector2 position2 = GridUtils.PositionToGridPosition(position);
		bool flag2 = this.realm.CollisionSystem.HitTest(Jelly.BoundsAtPosition(position2), CollisionLayer.Characters);
		return !flag2;
	}
	/// <summary>
	/// Gated by CanRemoveAtPosition. Any eye on the cell is returned to the pool as well. Returns
	/// whether a jelly was actually deleted.
	/// </summary>
	public bool RemoveJellyAtPosition(Vector2 position, JellyAnimationFlag animationFlag = JellyAnimationFlag.NONE, bool playSound = true)
	{
		if (!this.CanRemoveAtPosition(position))
		{
			return false;
		}
		bool result = this.RemoveCommon(position, animationFlag, false, playSound);
		JellyEye jellyEye = this.PickUpEyeAtPosition(position);
		if (jellyEye != null)
		{
			Jellies.ObjectPool.ReleaseJellyEye(jellyEye);
		}
		return result;
	}
	/// <summary>
	/// Expects a jelly in the cell, since its CompoundType is read without a null check. Adds
	/// multi-part compound types to the inventory and marks the jelly for removal without deleting
	/// it. It returns false in every case, because RemoveCommon only returns true for permanent
	/// removals.
	/// </summary>
	public bool PrepareRemoveJellyAtPosition(Vector2 position)
	{
		Jelly jelly = this.JellyAtPosition(position);
		if (jelly.CompoundType.FilledCount > 1)
		{
			Jellies.InventoryManager.AddItem(jelly.CompoundType);
		}
		return this.RemoveCommon(position, JellyAnimationFlag.PREPARE_REMOVE, true, false);
	}
	private void NotifyAllCharacters(IColliderOwner jellyController, JellyManager.CharacterNotifier notification)
	{
		// Uses the collider bounds scaled by 1.1, so characters just touching the jelly are
		// included.
		Rect bounds = jellyController.Collider.Bounds.Scale(1.1f);
		this.realm.CollisionSystem.VisitCollidersWithinRect(bounds, CollisionLayer.Characters, notification, default(Vector2));
	}
	/// <summary>
	/// Snaps the group onto the grid over several frames, then drops each of its jellies
	/// individually and plays sounds from the combined results. Deinit runs only after every jelly
	/// has been dropped.
	/// </summary>
	private IEnumerator AnimateIntoDrop(JellyGroupController jellyGroupController, Vector2 position, JellyAnimationFlag animationFlag, bool animateSnap, bool playConnectSound = true)
	{
		jellyGroupController.PrepareDrop();
		Vector2 gridPosition = GridUtils.PositionToGridPosition(position);
		if (animateSnap)
		{
			// Waits one frame before reading the group's start position.
			yield return null;
			Vector2 startPosition = jellyGroupController.Position;
			Vector2 diff = startPosition - gridPosition;
			// Duration grows with distance and is capped at 0.5 s. For example, a distance of 1
			// gives clamp(0.1) × 4 = 0.4 s, any distance of 1.25 or more gives 0.5 s, and the
			// minimum is 0.05 × 4 = 0.2 s.
			float duration = Mathf.Min(0.5f, Mathf.Clamp(diff.magnitude / 10f, 0.05f, 1f) * 4f);
			float startTime = Time.time;
			float progress = (duration <= 0f) ? 1f : 0f;
			while (progress < 1f)
			{
				float val = Jellies.Meshes.JellySnapCurve.Evaluate(progress);
				jellyGroupController.SetPositionImmediate(Vector2.Lerp(startPosition, gridPosition, val));
				// The scale is eased toward 1 along the same curve value as the position.
				jellyGroupController.Scale = Mathf.Lerp(jellyGroupController.Scale, 1f, val);
				progress = (Time.time - startTime) / duration;
				// Breaks before rendering once the time is up. The final position is set exactly
				// just after the loop.
				if (progress >= 1f)
				{
					break;
				}
				jellyGroupController.Render();
				yield return null;
			}
		}
		jellyGroupController.SetPositionImmediate(gridPosition);
		Vector2 translation = gridPosition - jellyGroupController.Position;
		bool mergedSomeJelly = false;
		bool connectedSomeJelly = false;
		bool transformedSomeJelly = false;
		foreach (JellyController current in jellyGroupController.JellyGroup.JellyControllers)
		{
			// Each jelly is dropped at its own position plus the group's offset. addToInventory is
			// true, so multi-part types are recorded.
			JellyManager.DropJellyResult dropJellyResult = this.DropJellyAtPosition(current.Jelly, current.Position + translation, animationFlag, true);
			mergedSomeJelly = (mergedSomeJelly || dropJellyResult.didMerge);
			connectedSomeJelly = (connectedSomeJelly || dropJellyResult.connectionResult.didConnect);
			transformedSomeJelly = (transformedSomeJelly || dropJellyResult.transformedToObject);
		}
		// The place sound plays on every drop. The merge, transform and connect sounds are added
		// only when at least one jelly produced that result.
		Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyPlace, 1f, -1f);
		if (mergedSomeJelly)
		{
			Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyMerge, 1f, -1f);
		}
		if (transformedSomeJelly)
		{
			Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyTransformToObject, 1f, -1f);
		}
		if (playConnectSound)
		{
			if (connectedSomeJelly)
			{
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyConnect, 1f, -1f);
			}
		}
		jellyGroupController.Deinit();
		yield break;
	}
	/// <summary>
	/// Places the jelly and links it to matching neighbours. Changed neighbours are written from
	/// their updated copies with 0 as the existing connections. The centre is written with its bits
	/// from before the update as the existing connections, so the section can tell which links are
	/// new.
	/// </summary>
	private JellyManager.JellyConnectionResult DropAndGroupJellyAtPosition(Jelly jelly, Vector2 position, JellyAnimationFlag animationFlag = JellyAnimationFlag.NONE)
	{
		int connections = jelly.Connections;
		Jelly[] array = this.SurroundingJellies(position);
		Jelly[] list = this.DeepCopy(array);
		JellyManager.JellyConnectionResult result = JellyManager.UpdateConnections(jelly, list, false);
		JellyConnection[] allConnections = Jelly.AllConnections;
		for (int i = 0; i < array.Length; i++)
		{
			Jelly jelly2 = array[i];
			if (jelly2 != null)
			{
				Jelly jelly3 = list[i];
				if (jelly2.Connections != jelly3.Connections)
				{
					this.SetJellyAtPosition(jelly3, position + allConnections[i].PositionOffsetFromConnection(), JellyAnimationFlag.NONE, 0);
				}
			}
		}
		this.SetJellyAtPosition(jelly, position, animationFlag, connections);
		return result;
	}
	/// <summary>
	/// Routes the write to the section containing the position, so neighbours that fall in another
	/// section are handled by that section.
	/// </summary>
	private void SetJellyAtPosition(Jelly jelly, Vector2 position, JellyAnimationFlag animationFlag = JellyAnimationFlag.NONE, int existingConnections = 0)
	{
		Section section = this.realm.SectionManager.SectionAtPosition(position);
		section.SetJellyAtPosition(jelly, position, animationFlag, existingConnections);
	}
	/// <summary>
	/// Looks up the neighbour in each Jelly.AllAxisConnections direction. Neighbours that pass the
	/// condition are returned and become the caller's to release. Those that fail are released
	/// here.
	/// </summary>
	private List<JellyController> JellyControllersConnectedToJellyController(JellyController jellyController, JellyConnectionDelegate connectedCondition)
	{
		JellyConnection[] allAxisConnections = Jelly.AllAxisConnections;
		List<JellyController> list = new List<JellyController>();
		foreach (JellyConnection jellyConnection in allAxisConnections)
		{
			Vector2 position = jellyController.Position + jellyConnection.PositionOffsetFromConnection();
			JellyController jellyController2 = this.JellyControllerAtPosition(position);
			if (jellyController2 != null)
			{
				if (connectedCondition(jellyController, jellyController2))
				{
					list.Add(jellyController2);
				}
				else
				{
					Jellies.ObjectPool.ReleaseJellyController(jellyController2);
				}
			}
		}
		return list;
	}
	/// <summary>
	/// Breadth-first search from the cell over axis neighbours whose Jelly has the same runtime
	/// type. It stops once maxLimit jellies are collected; -1 means no limit. Returns an empty set
	/// on an empty cell.
	/// </summary>
	private HashSet<JellyController> FloodfillJelliesFromPosition(Vector2 position, int maxLimit = -1)
	{
		JellyController jellyController = this.JellyControllerAtPosition(position);
		HashSet<JellyController> hashSet = new HashSet<JellyController>();
		if (jellyController == null)
		{
			return hashSet;
		}
		HashSet<Vector2> hashSet2 = new HashSet<Vector2>();
		Queue<JellyController> queue = new Queue<JellyController>();
		queue.Enqueue(jellyController);
		JellyConnectionDelegate connectedCondition = delegate(JellyController jellyController1, JellyController otherController)
		{
			return jellyController1.Jelly.GetType() == otherController.Jelly.GetType();
		};
		while (queue.Count != 0 && (maxLimit == -1 || hashSet.Count < maxLimit))
		{
			JellyController jellyController2 = queue.Dequeue();
			// The same cell can be queued more than once through different neighbours. Each lookup
			// yields its own controller, so repeats are filtered by position and released.
			if (hashSet2.Contains(jellyController2.Position))
			{
				Jellies.ObjectPool.ReleaseJellyController(jellyController2);
			}
			else
			{
				hashSet2.Add(jellyController2.Position);
				hashSet.Add(jellyController2);
				List<JellyController> list = this.JellyControllersConnectedToJellyController(jellyController2, connectedCondition);
				using (List<JellyController>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						JellyController current = enumerator.Current;
						queue.Enqueue(current);
					}
				}
			}
		}
		// Controllers still queued when the limit stops the search are returned to the pool.
		Jellies.ObjectPool.ReleaseJellyControllers(queue);
		return hashSet;
	}
	/// <summary>
	/// Expands one ring of a magic flood fill: the axis neighbours of the input controllers whose
	/// first behaviour is Magic and whose position is not yet in visitedPositions. visitedPositions
	/// is updated in place. The input controllers' own positions are not added here, so the caller
	/// seeds them. The returned set can be fed back as the next input. A null input gives an empty
	/// set.
	/// </summary>
	public HashSet<JellyController> MagicFloodfillJelliesFromPositionStep(HashSet<JellyController> inputSet, ref HashSet<Vector2> visitedPositions)
	{
		HashSet<JellyController> hashSet = new HashSet<JellyController>();
		if (inputSet == null)
		{
			return hashSet;
		}
		JellyConnectionDelegate connectedCondition = (JellyController jellyController1, JellyController otherController) => Jelly.GetFirstBehaviour(otherController.Jelly.CompoundType) == JellyBehaviour.Magic;
		foreach (JellyController current in inputSet)
		{
			List<JellyController> list = this.JellyControllersConnectedToJellyController(current, connectedCondition);
			using (List<JellyController>.Enumerator enumerator2 = list.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					JellyController current2 = enumerator2.Current;
					if (visitedPositions.Contains(current2.Position))
					{
						Jellies.ObjectPool.ReleaseJellyController(current2);
					}
					else
					{
						visitedPositions.Add(current2.Position);
						hashSet.Add(current2);
					}
				}
			}
		}
		return hashSet;
	}
	/// <summary>
	/// Clears the bit for this direction on the jelly and the opposite bit on the neighbour. Either
	/// jelly may be null.
	/// </summary>
	private static void DisconnectJellies(Jelly jelly, Jelly otherJelly, JellyConnection connection)
	{
		if (jelly != null)
		{
			jelly.Connections &= ~(int)connection;
		}
		if (otherJelly != null)
		{
			otherJelly.Connections &= ~(int)connection.OppositeConnection();
		}
	}
	/// <summary>
	/// Sets the bit on both jellies symmetrically. Unlike DisconnectJellies, neither jelly may be
	/// null.
	/// </summary>
	private static void ConnectJellies(Jelly jelly, Jelly otherJelly, JellyConnection connection)
	{
		jelly.Connections |= (int)connection;
		otherJelly.Connections |= (int)connection.OppositeConnection();
	}
	/// <summary>
	/// Copies each jelly through its 64-bit data, so UpdateConnections can change the copies while
	/// the originals keep their old bits for comparison. Null entries stay null.
	/// </summary>
	private Jelly[] DeepCopy(Jelly[] list)
	{
		Jelly[] array = new Jelly[list.Length];
		for (int i = 0; i < list.Length; i++)
		{
			Jelly jelly = list[i];
			if (jelly != null)
			{
				array[i] = new Jelly(jelly.DataAsInt64());
			}
		}
		return array;
	}
	/// <summary>
	/// The neighbouring jellies, indexed like Jelly.AllConnections. An entry is null where the cell
	/// is empty.
	/// </summary>
	private Jelly[] SurroundingJellies(Vector2 position)
	{
		JellyConnection[] allConnections = Jelly.AllConnections;
		Jelly[] array = new Jelly[Jelly.AllConnections.Length];
		for (int i = 0; i < allConnections.Length; i++)
		{
			JellyConnection connection = allConnections[i];
			array[i] = this.JellyAtPosition(position + connection.PositionOffsetFromConnection());
		}
		return array;
	}
	/// <summary>
	/// Rewrites the connection bits of the centre jelly and its neighbours. Even indices are
	/// handled directly: connect if the neighbour is the same jelly, otherwise disconnect. Each odd
	/// index i-1 lies between even indices i-2 and i. It is linked only if the centre already has
	/// both of those bits and the neighbour at i has bit i-2, and that neighbour is then also
	/// linked to the neighbour at i-2. With remove set, nothing is connected.
	/// </summary>
	public static JellyManager.JellyConnectionResult UpdateConnections(Jelly jelly, Jelly[] surroundingJellies, bool remove)
	{
		JellyManager.JellyConnectionResult result = default(JellyManager.JellyConnectionResult);
		JellyConnection[] allConnections = Jelly.AllConnections;
		// The loop runs i = 0, 2, … up to Length, so the final pass wraps to index 0 and closes
		// the ring. With eight entries, i = 8 handles index 7, between indices 6 and 0.
		for (int i = 0; i < allConnections.Length + 1; i += 2)
		{
			JellyConnection connection = allConnections[i % allConnections.Length];
			Jelly jelly2 = surroundingJellies[i % allConnections.Length];
			if (i < allConnections.Length)
			{
				if (jelly2 == null)
				{
					JellyManager.DisconnectJellies(jelly, jelly2, connection);
					result.didDisconnect = true;
				}
				else if (jelly != null && jelly.SameAsJelly(jelly2) && !remove)
				{
					JellyManager.ConnectJellies(jelly, jelly2, connection);
					result.didConnect = true;
				}
				else
				{
					JellyManager.DisconnectJellies(jelly, jelly2, connection);
					result.didDisconnect = true;
				}
			}
			// Runs after the direct bit for i has been set this pass, and the bit for i-2 was set
			// on the previous pass, so the combined mask check sees both results.
			if (i != 0)
			{
				JellyConnection a = allConnections[(i - 2) % allConnections.Length];
				int jellyConnection = (int)a | (int)connection;
				JellyConnection connection2 = allConnections[(i - 1) % allConnections.Length];
				Jelly jelly3 = surroundingJellies[(i - 1) % allConnections.Length];
				if (jelly3 == null)
				{
					JellyManager.DisconnectJellies(jelly, jelly3, connection2);
					result.didDisconnect = true;
				}
				else
				{
					Jelly jelly4 = surroundingJellies[(i - 2) % allConnections.Length];
					if (jelly4 == null)
					{
						JellyManager.DisconnectJellies(jelly, jelly3, connection2);
						JellyManager.DisconnectJellies(jelly2, jelly4, allConnections[(i - 3 + allConnections.Length) % allConnections.Length]);
						result.didDisconnect = true;
					}
					else if (jelly != null && (jelly.Connections & jellyConnection) == jellyConnection && (jelly2.Connections & (int)a) == (int)a && !remove)
					{
						JellyManager.ConnectJellies(jelly, jelly3, connection2);
						JellyManager.ConnectJellies(jelly2, jelly4, allConnections[(i - 3 + allConnections.Length) % allConnections.Length]);
						result.didConnect = true;
					}
					else
					{
						JellyManager.DisconnectJellies(jelly, jelly3, connection2);
						JellyManager.DisconnectJellies(jelly2, jelly4, allConnections[(i - 3 + allConnections.Length) % allConnections.Length]);
						result.didDisconnect = true;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Only a jelly whose first behaviour is Magic reacts to a tap: it starts magic at the position
	/// and returns true. Empty cells and other behaviours return false.
	/// </summary>
	public bool TapJellyAtPosition(Vector2 position)
	{
		Jelly jelly = this.JellyAtPosition(position);
		if (jelly == null)
		{
			return false;
		}
		JellyBehaviour firstBehaviour = Jelly.GetFirstBehaviour(jelly.CompoundType);
		if (firstBehaviour == JellyBehaviour.None)
		{
			return false;
		}
		if (firstBehaviour == JellyBehaviour.Magic)
		{
			Jellies.MagicManager.StartMagic(position);
			return true;
		}
		return false;
	}
}
