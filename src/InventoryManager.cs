/*
 * Tracks which jelly types, object types and pattern jellies the player owns, and tells the GUI
 * when one is added. Blueprints are split by runtime type with as-casts, and each typed HasItem
 * treats null as not owned. New types go into a list and get a GUI inventory item, while pattern
 * jellies are kept in an LRU cache keyed by their int value.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager
{
    public const int MAX_PATTERN_JELLIES = 15;
    public List<JellyType> JellyTypes;
    public List<JObjectType> JObjectTypes;
    /// <summary>
    /// Created with a capacity of MAX_PATTERN_JELLIES entries.
    /// </summary>
    public LRUCache<int, CompoundType> PatternJellies;

    public InventoryManager()
    {
        JellyTypes = new List<JellyType>();
        JObjectTypes = new List<JObjectType>();
        PatternJellies = new LRUCache<int, CompoundType>(MAX_PATTERN_JELLIES);
    }

    public bool HasItem(Blueprint item)
    {
        var jellyBlueprint = item as JellyBlueprint;
        var jObjectBlueprint = item as JObjectBlueprint;
        // A blueprint of neither kind gives two null casts and so returns false.
        return HasItem(jellyBlueprint) || HasItem(jObjectBlueprint);
    }

    public bool HasItem(JObjectBlueprint item)
    {
        return item != null && JObjectTypes.Contains(item.Type);
    }

    public bool HasItem(JellyBlueprint item)
    {
        return item != null && JellyTypes.Contains(item.Type);
    }

    public bool HasItem(CompoundType patternType)
    {
        return PatternJellies.HasKey((int) patternType);
    }

    public void AddItem(Blueprint item)
    {
        // if we already have Item, we can bail early
        if(HasItem(item))
            return;

        var jellyBlueprint = item as JellyBlueprint;
        var jObjectBlueprint = item as JObjectBlueprint;
        if(jellyBlueprint != null && !HasItem(jObjectBlueprint))
        {
            AddItem(jellyBlueprint);
            Jellies.GuiManager.AddInventoryItem(jellyBlueprint.Type);
        }
        else if(jObjectBlueprint != null && !HasItem(jObjectBlueprint))
        {
            AddItem(jObjectBlueprint);
            Jellies.GuiManager.AddInventoryItem(jObjectBlueprint.Type);
        }
    }

    public void AddItem(CompoundType patternJelly)
    {
        // A Get result of CompoundType.None is taken to mean the pattern is absent.
        if(PatternJellies.Get((int) patternJelly) == CompoundType.None)
        {
            PatternJellies.Add((int) patternJelly, patternJelly);
            Jellies.GuiManager.Toolbar.Inventory.UpdatePatternedItems(PatternJellies.AllValuesAsList());
        }
    }

    public void AddItems(List<CompoundType> patternJellies)
    {
        // The GUI's patterned items are refreshed once, after the whole batch, and only if at
        // least one pattern was new.
        bool dirty = false;
        for(int i = 0; i < patternJellies.Count; ++i)
        {
            int id = (int)patternJellies[i];
            if (PatternJellies.Get(id) == CompoundType.None)
            {
                PatternJellies.Add(id, patternJellies[i]);
                dirty = true;
            }
        }
        if (dirty)
            Jellies.GuiManager.Toolbar.Inventory.UpdatePatternedItems(PatternJellies.AllValuesAsList());
    }
    

    private void AddItem(JObjectBlueprint item)
    {
        JObjectTypes.Add(item.Type);
    }

    private void AddItem(JellyBlueprint item)
    {
        JellyTypes.Add(item.Type);
    }

    public override string ToString()
    {
        return "Inventory items " + JObjectTypes.Count + " jellies " + JellyTypes.Count + " patterns " + PatternJellies.Count();
    }
}
