using UnityEngine;

/// <summary>
/// A part of a MasterBehaviour, made by its InitSubComponent and run along with it.
/// </summary>
[System.Serializable]
public class SubComponent
{
	[System.NonSerialized]
	public MasterBehaviour master;

	public Transform transform
	{
		get { return master.transform; }
	}

	public virtual void Init()
	{
	}

	public virtual void Setup()
	{
	}

	public virtual void LateSetup()
	{
	}

	public virtual void Tick()
	{
	}

	public virtual void LateTick()
	{
	}
}
