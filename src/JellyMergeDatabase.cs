using UnityEngine;

/// <summary>
/// The merge recipes (JellyHub.JellyMergeDatabase): which blueprint a compound of jelly types
/// turns into when jellies are mixed.
/// </summary>
public class JellyMergeDatabase : ScriptableObject
{
	public MergeCase[] MergeCases;

	/// <summary>
	/// The blueprint the compound type turns into, or null when no recipe matches.
	/// </summary>
	public Blueprint MergeResultFromCompoundType(CompoundType compoundType)
	{
		throw new System.NotImplementedException();
	}
}
