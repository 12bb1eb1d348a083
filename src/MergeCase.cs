/// <summary>
/// One recipe of the JellyMergeDatabase: what a mix of jellies turns into (a jelly type or an
/// object).
/// </summary>
[System.Serializable]
public class MergeCase
{
	public Blueprint Result;
}
