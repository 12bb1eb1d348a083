/// <summary>
/// The data asset of one jelly type (JellyHub.Blueprints, a merge result): which JellyType it is.
/// </summary>
public class JellyBlueprint : Blueprint
{
	public JellyType Type;
}
