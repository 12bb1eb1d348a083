using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of jellies lifted off the grid (JellyManager) or shown on a toolbar or inventory button
/// (JellyItem, InventoryJellyItem): it follows the finger given as its Pan, renders itself, and
/// calls back with its position in the game world when released.
/// </summary>
public class JellyGroupController
{
	/// <summary>
	/// A group of jellies picked up from the grid.
	/// </summary>
	public JellyGroupController(HashSet<JellyController> jellyControllers, Action<JellyGroupController, Vector3> onRelease)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// A single jelly shown in the GUI camera at depth guiZ; the flag is passed as true by both
	/// callers (JellyItem, InventoryJellyItem).
	/// </summary>
	public JellyGroupController(JellyController jellyController, Action<JellyGroupController, Vector3> onRelease, bool inGui, float guiZ)
	{
		throw new System.NotImplementedException();
	}

	public JellyGroup JellyGroup
	{
		get { throw new System.NotImplementedException(); }
	}

	public JellyGroupView View
	{
		get { throw new System.NotImplementedException(); }
	}

	public ICollider Collider
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// The finger that drags the group; null lets it go.
	/// </summary>
	public PanGesture Pan
	{
		set { throw new System.NotImplementedException(); }
	}

	public Vector2 Position
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// Where the group moves to on its own.
	/// </summary>
	public Vector2 TargetPosition
	{
		set { throw new System.NotImplementedException(); }
	}

	public float Scale
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// Whether the group is over the game world rather than the GUI.
	/// </summary>
	public bool InGameCamera
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// Whether the group has more jellies than may be carried.
	/// </summary>
	public bool IsTooHeavy
	{
		get { throw new System.NotImplementedException(); }
	}

	public bool IsMoving()
	{
		throw new System.NotImplementedException();
	}

	public void SetPositionImmediate(Vector2 position)
	{
		throw new System.NotImplementedException();
	}

	public void SetPanOffset(Vector3 panOffset)
	{
		throw new System.NotImplementedException();
	}

	public void SetGuiZ(float guiZ)
	{
		throw new System.NotImplementedException();
	}

	public void SetActive(bool active)
	{
		throw new System.NotImplementedException();
	}

	public void AddSingleEye()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Takes over an eye that sat on one of the group's cells; the eye may be null.
	/// </summary>
	public void MoveJellyEyeFromGrid(JellyEye eye)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Readies the group to be dropped back into the grid (JellyManager's drop animation).
	/// </summary>
	public void PrepareDrop()
	{
		throw new System.NotImplementedException();
	}

	public void Render()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Ends the group: its controllers and eyes go back to their pools.
	/// </summary>
	public void Deinit()
	{
		throw new System.NotImplementedException();
	}
}
