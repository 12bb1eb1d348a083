/*
 * Wraps a set of jelly controllers, exposing the set's size and the compound type read from
 * whichever member AnyObject returns.
 */
using System.Collections.Generic;
public class JellyGroup
{
	public HashSet<JellyController> JellyControllers;
	
	public JellyGroup(HashSet<JellyController> jellyControllers)
	{
		JellyControllers = jellyControllers;
	}
	
	public CompoundType Type
	{
		get
		{
			return JellyControllers.AnyObject().Jelly.CompoundType;
		}
	}
	
	public int Count { get { return JellyControllers.Count; } }
}
