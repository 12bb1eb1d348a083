//! \brief Inventory category enumeration for Construct Mode
//! 
public enum InventoryCategory
{
	//! Layering off, assuming that we preseve the stored storage type
	Blocks,
	HomeBuilding,
	Nature,
	Tech,
	Misc,
    /// <summary>
    /// PatternedBlocks is last (5), so add new categories after it to keep the existing numbers.
    /// </summary>
    PatternedBlocks
}
