using System.IO;
using UnityEngine;
using Xunit;

public class EditRuleTests
{
	[Fact]
	public void AMergeRecipeMatchesItsTypesInAnyOrderAndNothingElse()
	{
		JellyMergeDatabase database = Resources.Load<JellyMergeDatabase>("Blueprints/JellyMergeDatabase");
		JellyBlueprint result = (JellyBlueprint)database.MergeResultFromCompoundType(new CompoundType(JellyType.Red, JellyType.Grass));
		Assert.Equal(JellyType.Crumbling, result.Type);
		Assert.Same(result, database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass, JellyType.Red)));
		Assert.Null(database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass, JellyType.Red, JellyType.Yellow)));
		Assert.Null(database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass)));
	}

	[Fact]
	public void PatternJelliesKeepTheFifteenLastUsedThroughASave()
	{
		InventoryManager inventory = new InventoryManager();
		for (int i = 1; i <= 16; i++)
		{
			inventory.PatternJellies.Add(i, new CompoundType(i));
			if (i == 2)
			{
				inventory.PatternJellies.Get(1);
			}
		}
		MemoryStream stream = new MemoryStream();
		inventory.Write(new BinaryWriter(stream));
		InventoryManager loaded = new InventoryManager();
		stream.Position = 0;
		loaded.Read(new BinaryReader(stream));

		Assert.Equal(15, loaded.PatternJellies.Count());
		Assert.False(loaded.PatternJellies.HasKey(2));
		Assert.Equal(new CompoundType(1), loaded.PatternJellies.AllValuesAsList()[0]);
		Assert.Equal(new CompoundType(16), loaded.PatternJellies.AllValuesAsList()[14]);
	}
}
