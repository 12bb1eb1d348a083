/// <summary>
/// One recipe of the JellyMergeDatabase: what a mix of jellies turns into (a jelly type or an
/// object). The mix is the jelly types of a compound, in any order.
/// </summary>
[System.Serializable]
public class MergeCase
{
	public JellyType[] Types;
	public Blueprint Result;
}
