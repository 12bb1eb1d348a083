using System.Collections.Generic;

/// <summary>
/// A map that keeps at most capacity entries, dropping the least recently used one past that
/// (InventoryManager keeps the last patterned jellies in one). Adding or getting a key makes it
/// the most recently used; the entries are listed from the least to the most recently used, so
/// adding them again in that order gives the same cache.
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
		}
		else
		{
			node = new LinkedListNode<Entry>(new Entry { key = key });
			nodes.Add(key, node);
		}
		node.Value.value = value;
		entries.AddLast(node);
		if (entries.Count > capacity)
		{
			nodes.Remove(entries.First.Value.key);
			entries.RemoveFirst();
		}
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
	/// A new list of the values, which the caller may change.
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

	public IEnumerable<Entry> AllVallues()
	{
		return entries;
	}
}
