/*
 * In Setup, builds lookup tables from jelly type to blueprint: one covers every blueprint in
 * Blueprints, and one covers only the blueprints that appear as merge results in the merge
 * database.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class JellyHub : SubComponent
{
    public JellyMergeDatabase JellyMergeDatabase;
    public JellyBlueprint[] Blueprints;
    private Dictionary<int, JellyBlueprint> typeToBlueprint;
    private Dictionary<JellyType, JellyBlueprint> typeToBlueprintOnlyMergeResults;

    public override void Setup()
    {
        typeToBlueprint = new Dictionary<int, JellyBlueprint>();
        foreach (var blueprint in Blueprints)
        {
            // Dictionary.Add throws on a duplicate key, so each blueprint type may appear only
            // once; a type missing from Blueprints makes BlueprintForType throw.
            typeToBlueprint.Add((int)blueprint.Type, blueprint);
        }

        typeToBlueprintOnlyMergeResults = new Dictionary<JellyType, JellyBlueprint>();
        // Reads the merge database through the Jellies root instance rather than this object's own
        // field, so that instance must be reachable here. Merge results that are not
        // JellyBlueprints are skipped.
        foreach (var mergeCase in RootBehaviour<Jellies>.Instance.jellyHub.JellyMergeDatabase.MergeCases)
        {
            var b = mergeCase.Result as JellyBlueprint;
            if (b != null)
            {
                typeToBlueprintOnlyMergeResults.Add(b.Type, b);
            }
        }
    }

    public JellyBlueprint BlueprintForType(JellyType type)
    {
        return typeToBlueprint[(int)type];
    }

    public bool IsJellyTypeMergeResult(JellyType type)
    {
        return typeToBlueprintOnlyMergeResults.ContainsKey(type);
    }

    public IEnumerable<JellyBlueprint> GetMergeResultJellyBlueprints()
    {
        return typeToBlueprintOnlyMergeResults.Values;
    }
}
