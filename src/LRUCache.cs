using System.Collections.Generic;

/// <summary>
/// A map that keeps at most capacity entries, dropping the least recently used one past that
/// (InventoryManager keeps the last patterned jellies in one).
/// </summary>
public class LRUCache<TKey, TValue>
{
	/// <summary>
	/// One entry, as AllVallues lists them.
	/// </summary>
	public class Entry
	{
		public TValue value;
	}

	readonly int capacity;

	public LRUCache(int capacity)
	{
		this.capacity = capacity;
	}

	public bool HasKey(TKey key)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The value of the key, or default(TValue) when it is not there.
	/// </summary>
	public TValue Get(TKey key)
	{
		throw new System.NotImplementedException();
	}

	public void Add(TKey key, TValue value)
	{
		throw new System.NotImplementedException();
	}

	public int Count()
	{
		throw new System.NotImplementedException();
	}

	public void Clear()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// A new list of the values, which the caller may change.
	/// </summary>
	public List<TValue> AllValuesAsList()
	{
		throw new System.NotImplementedException();
	}

	public IEnumerable<Entry> AllVallues()
	{
		throw new System.NotImplementedException();
	}
}
