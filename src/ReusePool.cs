using System.Collections.Generic;

/// <summary>
/// Keeps released objects for reuse. It starts with initialSize objects and keeps at most maxSize
/// free ones; new objects come from the create delegate, or the default constructor without one.
/// A released object's PrepareForReuse runs as it goes back.
/// </summary>
public class ReusePool<T> where T : class, IReusable, new()
{
	readonly Stack<T> free = new Stack<T>();
	readonly int maxSize;
	readonly InitReusableDelegate<T> create;

	public ReusePool(int initialSize, int maxSize, InitReusableDelegate<T> create = null)
	{
		this.maxSize = maxSize;
		this.create = create;
		for (int i = 0; i < initialSize; i++)
		{
			free.Push(Create());
		}
	}

	T Create()
	{
		return create != null ? create() : new T();
	}

	public T AcquireReusable()
	{
		return free.Count > 0 ? free.Pop() : Create();
	}

	public void ReleaseReusable(T reusable)
	{
		reusable.PrepareForReuse();
		if (free.Count < maxSize)
		{
			free.Push(reusable);
		}
	}
}
