using System.Collections.Generic;

/// <summary>
/// A map that keeps at most capacity entries, dropping the least recently used one past that
/// (InventoryManager keeps the last patterned jellies in one). Adding or getting an entry makes
/// it the most recent.
/// </summary>
public class LRUCache<TKey, TValue>
{
	/// <summary>
	/// One entry, as AllVallues lists them.
	/// </summary>
	public class Entry
	{
		public TKey key;
		public TValue value;
	}

	readonly int capacity;

	/// <summary>
	/// The least recently used entry first.
	/// </summary>
	readonly LinkedList<Entry> entries = new LinkedList<Entry>();
	readonly Dictionary<TKey, LinkedListNode<Entry>> nodes = new Dictionary<TKey, LinkedListNode<Entry>>();

	public LRUCache(int capacity)
	{
		this.capacity = capacity;
	}

	public bool HasKey(TKey key)
	{
		return nodes.ContainsKey(key);
	}

	/// <summary>
	/// The value of the key, or default(TValue) when it is not there.
	/// </summary>
	public TValue Get(TKey key)
	{
		LinkedListNode<Entry> node;
		if (!nodes.TryGetValue(key, out node))
		{
			return default(TValue);
		}
		entries.Remove(node);
		entries.AddLast(node);
		return node.Value.value;
	}

	public void Add(TKey key, TValue value)
	{
		LinkedListNode<Entry> node;
		if (nodes.TryGetValue(key, out node))
		{
			entries.Remove(node);
			nodes.Remove(key);
		}
		else if (entries.Count >= capacity)
		{
			nodes.Remove(entries.First.Value.key);
			entries.RemoveFirst();
		}
		nodes.Add(key, entries.AddLast(new Entry { key = key, value = value }));
	}

	public int Count()
	{
		return entries.Count;
	}

	public void Clear()
	{
		entries.Clear();
		nodes.Clear();
	}

	/// <summary>
	/// A new list of the values, which the caller may change; the least recently used first.
	/// </summary>
	public List<TValue> AllValuesAsList()
	{
		List<TValue> values = new List<TValue>();
		foreach (Entry entry in entries)
		{
			values.Add(entry.value);
		}
		return values;
	}

	/// <summary>
	/// The least recently used first, so that adding them again in this order keeps their order.
	/// </summary>
	public IEnumerable<Entry> AllVallues()
	{
		return entries;
	}
}
