using UnityEngine;
using Xunit;

public class ObjectTests
{
	/// <summary>
	/// The blueprint's collider behaviour picks the object's layer; without one, a side that acts
	/// like a jelly puts it on the jelly-behaviour layer, solid against movement onto that side.
	/// </summary>
	[Fact]
	public void BlueprintGivesCollisionLayer()
	{
		Assert.Equal(CollisionLayer.Objects, ColliderOf(JObjectBlueprint.CollisionBehaviour.None, JellyBehaviour.None).Layer);
		Assert.Equal(CollisionLayer.CollectibleObjects, ColliderOf(JObjectBlueprint.CollisionBehaviour.Collectible, JellyBehaviour.None).Layer);
		Assert.Equal(CollisionLayer.ClimbableObjects, ColliderOf(JObjectBlueprint.CollisionBehaviour.Climbable, JellyBehaviour.None).Layer);
		ICollider blocking = ColliderOf(JObjectBlueprint.CollisionBehaviour.Blocking, JellyBehaviour.Bouncy);
		Assert.Equal(CollisionLayer.BlockingObjects, blocking.Layer);
		Assert.Equal(CollisionDirection.All, blocking.CollisionDirection);
		ICollider bouncyTop = ColliderOf(JObjectBlueprint.CollisionBehaviour.None, JellyBehaviour.Bouncy);
		Assert.Equal(CollisionLayer.JellyBehaviourObjects, bouncyTop.Layer);
		Assert.Equal(CollisionDirection.Down, bouncyTop.CollisionDirection);
	}

	static ICollider ColliderOf(JObjectBlueprint.CollisionBehaviour behaviour, JellyBehaviour top)
	{
		JObjectBlueprint blueprint = ScriptableObject.CreateInstance<JObjectBlueprint>();
		blueprint.Prefab = Resources.Load<JObjectBlueprint>("Objects/Rock").Prefab;
		blueprint.Size = Vector2.one;
		blueprint.ColliderBehaviour = behaviour;
		blueprint.TopBehaviour = top;
		return new JObject(blueprint).Collider;
	}
}
