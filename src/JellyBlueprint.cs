/// <summary>
/// The data asset of one jelly type (JellyHub.Blueprints, a merge result): which JellyType it is,
/// how it acts on characters, how it is drawn, and what grows on its open top.
/// </summary>
public class JellyBlueprint : Blueprint
{
	public JellyType Type;
	public JellyBehaviour Behaviour;
	public JellyRenderType RenderType;
	public TopgrowthBlueprint[] Topgrowths;
}
