using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A behaviour whose life the scene's root runs: Init, then Setup, then LateSetup once each, then
/// Tick and LateTick every frame, for it and its sub-components. It runs whether or not its object
/// is active, so a hidden object can bring itself back.
/// </summary>
public class MasterBehaviour : MonoBehaviour
{
	static readonly List<MasterBehaviour> live = new List<MasterBehaviour>();

	readonly List<SubComponent> subComponents = new List<SubComponent>();
	/// <summary>0 until Init ran, 1 after Init, 2 after Setup, 3 after LateSetup.</summary>
	int stage;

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

	public virtual void Destroy()
	{
	}

	protected void InitComponent<T>(ref T component) where T : Component
	{
		if (component == null)
		{
			component = GetComponent<T>();
		}
	}

	/// <summary>
	/// Creates the sub-component when it is still null, hands it its master and runs its Init; it
	/// then follows this behaviour's Setup, LateSetup, Tick and LateTick.
	/// </summary>
	protected void InitSubComponent<T>(ref T subComponent) where T : SubComponent, new()
	{
		if (subComponent == null)
		{
			subComponent = new T();
		}
		subComponent.master = this;
		subComponents.Add(subComponent);
		subComponent.Init();
		if (stage >= 2)
		{
			subComponent.Setup();
		}
	}

	void Awake()
	{
		Register(this);
	}

	void OnDestroy()
	{
		live.Remove(this);
		Unregistered();
		Destroy();
	}

	internal static void Register(MasterBehaviour behaviour)
	{
		if (!live.Contains(behaviour))
		{
			live.Add(behaviour);
			behaviour.Registered();
		}
	}

	protected virtual void Registered()
	{
	}

	protected virtual void Unregistered()
	{
	}

	internal void RunInit()
	{
		if (stage < 1)
		{
			stage = 1;
			Init();
		}
	}

	internal void RunSetup()
	{
		RunInit();
		if (stage < 2)
		{
			stage = 2;
			Setup();
			foreach (SubComponent sub in subComponents.ToArray())
			{
				sub.Setup();
			}
		}
	}

	internal void RunLateSetup()
	{
		RunSetup();
		if (stage < 3)
		{
			stage = 3;
			LateSetup();
			foreach (SubComponent sub in subComponents.ToArray())
			{
				sub.LateSetup();
			}
		}
	}

	internal void RunTick()
	{
		RunLateSetup();
		Tick();
		foreach (SubComponent sub in subComponents.ToArray())
		{
			sub.Tick();
		}
	}

	internal void RunLateTick()
	{
		RunLateSetup();
		LateTick();
		foreach (SubComponent sub in subComponents.ToArray())
		{
			sub.LateTick();
		}
	}

	/// <summary>
	/// Runs one step for every live behaviour, those registered while it runs included; the root
	/// goes first, so input is read before anything acts on it.
	/// </summary>
	internal static void RunAll(MasterBehaviour root, System.Action<MasterBehaviour> step)
	{
		live.RemoveAll(behaviour => !behaviour);
		if (root)
		{
			step(root);
		}
		for (int i = 0; i < live.Count; i++)
		{
			MasterBehaviour behaviour = live[i];
			if (behaviour != root && behaviour)
			{
				step(behaviour);
			}
		}
	}
}
