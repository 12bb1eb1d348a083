using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One area of a world, outdoor or inside (World holds both): its sections of jelly and objects,
/// its collision system, jelly manager, crumbling and moving platforms; objects are added,
/// deleted and toggled through it, so that their section is saved again.
/// </summary>
public class Realm
{
	/// <summary>
	/// Whether this is the outdoor realm; Section fills outdoor ground with grass.
	/// </summary>
	public bool outdoors;

	public Realm(World world, int id, bool outdoors = false)
	{
		Id = id;
		this.outdoors = outdoors;
	}

	public int Id { get; private set; }

	public CollisionSystem CollisionSystem { get; private set; }

	public JellyManager JellyManager { get; private set; }

	public SectionManager SectionManager { get; private set; }

	public CrumbleManager CrumbleManager { get; private set; }

	public MovingPlatformManager MovingPlatformManager { get; private set; }

	/// <summary>
	/// Readies the realm for play once the world is set up (World.Setup): a realm read from a file
	/// has no managers before this.
	/// </summary>
	public void RealmSetup(World world)
	{
		CollisionSystem = new CollisionSystem(this);
		JellyManager = new JellyManager(this);
		SectionManager = new SectionManager(world, this);
		CrumbleManager = new CrumbleManager(this);
		MovingPlatformManager = new MovingPlatformManager();
	}

	/// <summary>
	/// Stops showing the realm's sections; their objects' views go.
	/// </summary>
	public void OnLeaveRealm()
	{
		foreach (Section section in SectionManager.Sections)
		{
			if (section.Visible)
			{
				section.Visible = false;
				section.OnStopRender();
			}
		}
	}

	public void Update()
	{
		JellyManager.Update();
		MovingPlatformManager.Update();
	}

	/// <summary>
	/// Nothing of the realm runs after the frame's updates; the world calls it for the current
	/// realm.
	/// </summary>
	public void LateUpdate()
	{
	}

	/// <summary>
	/// Puts the object into the section at its grid position (Section.AddObject). A new or
	/// tap-created object counts as made by the player.
	/// </summary>
	public void AddObject(JObject jObject, bool removeJellies, bool asNew, bool asTapCreated, bool playJellyRemoveSound = true)
	{
		SectionOf(jObject).AddObject(jObject, removeJellies, asNew, asTapCreated, playJellyRemoveSound, asNew || asTapCreated);
	}

	/// <summary>
	/// Creates an object of the blueprint at a grid position (a merge that turns into an object).
	/// </summary>
	public void AddNewObjectAt(Vector2 position, JObjectBlueprint blueprint)
	{
		JObject jObject = new JObject(blueprint, false);
		Vector2 gridPosition = GridUtils.PositionToGridPosition(position);
		jObject.Collider.Position = JObject.GridPositionToViewPosition(jObject, new Vector2i((int)gridPosition.x, (int)gridPosition.y));
		AddObject(jObject, false, true, false);
	}

	/// <summary>
	/// Takes the object out of its section. A pick-up passes all false and keeps the view, a
	/// user delete all true, an explosion hides the view only; JObject.Explode passes immediately
	/// for an object without a view, which is taken out at once like any other.
	/// </summary>
	public void DeleteObject(JObject jObject, bool playSound, bool fireEffect, bool hideView, bool immediately = false)
	{
		if (playSound)
		{
			Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyDelete);
		}
		if (fireEffect)
		{
			Vector3 position = jObject.Center;
			position.z = -2f;
			Jellies.Particles.FireEffect(ref Jellies.Particles.DestroyJelly, position);
		}
		SectionOf(jObject).RemoveObject(jObject, hideView);
	}

	/// <summary>
	/// Deletes the objects covering a grid position; true when one was deleted.
	/// </summary>
	public bool DeleteObjectsAtPosition(Vector2 position, bool playSound = true, bool fireEffect = true, bool hideView = true)
	{
		ObjectCollector collector = new ObjectCollector();
		CollisionSystem.GridObjectsAtPosition(position, CollisionLayerMask.AllObjectsMask, collector);
		foreach (JObject jObject in collector.Objects)
		{
			DeleteObject(jObject, playSound, fireEffect, hideView);
		}
		return collector.Objects.Count > 0;
	}

	/// <summary>
	/// Flips the object's toggle state (JObjectView reads it right after).
	/// </summary>
	public void ToggleObject(JObject jObject)
	{
		jObject.State.ToggleOn = !jObject.State.ToggleOn;
		SectionOf(jObject).DiskDirty = true;
	}

	public void SetObjectTimeslot(JObject jObject, byte timeslot)
	{
		jObject.MovingObjectState.Timeslot = timeslot;
		SectionOf(jObject).DiskDirty = true;
	}

	public void SetObjectMovementGridPosition(JObject jObject, byte movementGridPosition)
	{
		jObject.MovingObjectState.MovementGridPosition = movementGridPosition;
		SectionOf(jObject).DiskDirty = true;
	}

	Section SectionOf(JObject jObject)
	{
		return SectionManager.SectionAtPosition(new Vector2(jObject.GridPosition.X, jObject.GridPosition.Y));
	}

	/// <summary>
	/// Gathers the objects first, so that none is deleted while the collision system is visited.
	/// </summary>
	class ObjectCollector : CollisionSystem.IObjectVisitor
	{
		public readonly List<JObject> Objects = new List<JObject>();

		public void Visit(JObject jobject)
		{
			Objects.Add(jobject);
		}
	}
}
