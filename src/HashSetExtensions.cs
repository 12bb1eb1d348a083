using System.Collections.Generic;

/// <summary>
/// HashSet helpers: any one element of a set (JellyGroup reads its type from one member).
/// </summary>
public static class HashSetExtensions
{
	public static T AnyObject<T>(this HashSet<T> set)
	{
		using (HashSet<T>.Enumerator enumerator = set.GetEnumerator())
		{
			enumerator.MoveNext();
			return enumerator.Current;
		}
	}
}
