using System;
using System.IO;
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

	/// <summary>
	/// Versions 1 and 2 kept the cell as floats (cut toward zero), version 1 no toggle; version 4,
	/// the one written, reads back what it wrote.
	/// </summary>
	[Fact]
	public void ObjectRecordOfEachVersion()
	{
		using (Game game = new Game())
		{
			Scenes.BuildGameObjects(new GameObject("Jellies", typeof(Jellies)).GetComponent<Jellies>());
			JObject v1 = Record(w => { w.Write(1); w.Write((int)JObjectType.Lamp); w.Write(3.7f); w.Write(-2.5f); });
			JObject v2 = Record(w => { w.Write(2); w.Write((int)JObjectType.Lamp); w.Write(3.7f); w.Write(-2.5f); w.Write(true); });
			JObject v3 = Record(w => { w.Write(3); w.Write((int)JObjectType.Lamp); w.Write(3); w.Write(-2); w.Write(true); });
			Assert.Equal(new Vector2i(3, -2), v1.GridPosition);
			Assert.False(v1.State.ToggleOn);
			Assert.Equal(new Vector2i(3, -2), v2.GridPosition);
			Assert.True(v2.State.ToggleOn);
			Assert.Equal(new Vector2i(3, -2), v3.GridPosition);
			Assert.True(v3.State.ToggleOn && v3.LoadedFromDisk);
			Assert.Equal(JObjectType.Lamp, v3.Blueprint.Type);
			JObject v4 = Record(v3.Write);
			Assert.Equal(v3.GridPosition, v4.GridPosition);
			Assert.True(v4.State.ToggleOn);
		}
	}

	static JObject Record(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		write(new BinaryWriter(stream));
		stream.Position = 0;
		JObject jObject = new JObject();
		Assert.True(jObject.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);
		return jObject;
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
