using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the touches its receiver is given. Events it reports stay set until its Tick.
/// </summary>
public abstract class TouchGesture
{
	/// <summary>
	/// Where a gesture takes a touch to be, such as its point in the world.
	/// </summary>
	public delegate Vector2 PositionFunc(TiTouch touch);

	protected readonly TouchReceiver receiver;

	protected TouchGesture(TouchReceiver receiver)
	{
		this.receiver = receiver;
		receiver.AddGesture(this);
	}

	public abstract void OnUpdateInput(List<TiTouch> touches);

	public virtual void Tick()
	{
	}

	public virtual void Release()
	{
	}
}
