using System.Linq;
using UnityEngine;

/// <summary>
/// The merge recipes (JellyHub.JellyMergeDatabase): which blueprint a compound of jelly types
/// turns into when jellies are mixed.
/// </summary>
public class JellyMergeDatabase : ScriptableObject
{
	public MergeCase[] MergeCases;

	/// <summary>
	/// The blueprint the compound type turns into, or null when no recipe matches. A recipe matches
	/// when the compound's filled slots hold its types, whatever their order.
	/// </summary>
	public Blueprint MergeResultFromCompoundType(CompoundType compoundType)
	{
		JellyType[] types = compoundType.Take(compoundType.FilledCount).OrderBy(type => type).ToArray();
		foreach (MergeCase mergeCase in MergeCases)
		{
			if (mergeCase.Types.OrderBy(type => type).SequenceEqual(types))
			{
				return mergeCase.Result;
			}
		}
		return null;
	}
}
