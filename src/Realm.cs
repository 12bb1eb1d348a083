using UnityEngine;

/// <summary>
/// One area of a world, outdoor or inside (World holds both): its sections of jelly and objects,
/// its collision system, jelly manager, crumbling and moving platforms; objects are added,
/// deleted and toggled through it.
/// </summary>
public class Realm
{
	readonly World world;

	/// <summary>
	/// Whether this is the outdoor realm; Section fills outdoor ground with grass.
	/// </summary>
	public bool outdoors;

	public Realm(World world, int id, bool outdoors = false)
	{
		this.world = world;
		Id = id;
		this.outdoors = outdoors;
	}

	public int Id { get; private set; }

	public CollisionSystem CollisionSystem
	{
		get { throw new System.NotImplementedException(); }
	}

	public JellyManager JellyManager
	{
		get { throw new System.NotImplementedException(); }
	}

	public SectionManager SectionManager
	{
		get { throw new System.NotImplementedException(); }
	}

	public CrumbleManager CrumbleManager
	{
		get { throw new System.NotImplementedException(); }
	}

	public MovingPlatformManager MovingPlatformManager
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// Readies the realm for play once the world is set up (World.Setup).
	/// </summary>
	public void RealmSetup(World world)
	{
		throw new System.NotImplementedException();
	}

	public void OnLeaveRealm()
	{
		throw new System.NotImplementedException();
	}

	public void Update()
	{
		throw new System.NotImplementedException();
	}

	public void LateUpdate()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Puts the object into the section at its grid position (Section.AddObject).
	/// </summary>
	public void AddObject(JObject jObject, bool removeJellies, bool asNew, bool asTapCreated, bool playJellyRemoveSound = true)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Creates an object of the blueprint at a grid position (a merge that turns into an object).
	/// </summary>
	public void AddNewObjectAt(Vector2 position, JObjectBlueprint blueprint)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Takes the object out of its section. A pick-up passes all false and keeps the view, a
	/// user delete all true, an explosion hides the view only; the fourth flag is set by
	/// JObject.Explode for an object without a view.
	/// </summary>
	public void DeleteObject(JObject jObject, bool playSound, bool fireEffect, bool hideView, bool immediately = false)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Deletes the objects covering a grid position; true when one was deleted.
	/// </summary>
	public bool DeleteObjectsAtPosition(Vector2 position, bool playSound = true, bool fireEffect = true, bool hideView = true)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Flips the object's toggle state (JObjectView reads it right after).
	/// </summary>
	public void ToggleObject(JObject jObject)
	{
		throw new System.NotImplementedException();
	}

	public void SetObjectTimeslot(JObject jObject, byte timeslot)
	{
		throw new System.NotImplementedException();
	}

	public void SetObjectMovementGridPosition(JObject jObject, byte movementGridPosition)
	{
		throw new System.NotImplementedException();
	}
}
