/*
 * Builds singly linked lists of pooled entries, each pairing a reference of type T with a 2D
 * position. Entries come from a ReusePool and are appended in order, with a private tail pointer
 * so each append needs no walk down the chain.
 */
using UnityEngine;

public class JellyCombineInstance<T> : IReusable where T: class
{
    public T Mesh;
    public Vector2 pos;
    public JellyCombineInstance<T> Next = null;
    
    public JellyCombineInstance() { }

    public void PrepareForReuse()
    {
        Next = null;
    }
}

public class JellyCombineInstanceList<T> where T: class
{
    private JellyCombineInstance<T> prev = null;
    public JellyCombineInstance<T> First = null;
    public int Count = 0;
    
    public JellyCombineInstanceList()
    {
        Reset();
    }

    public void Reset()
    {
        this.prev = null;
        this.Count = 0;
        this.First = null;
    }

    /// <summary>
    /// Appends at the tail. The first item becomes both head and tail, and Count rises by one on
    /// each call.
    /// </summary>
    public JellyCombineInstance<T> AddFrom(ReusePool<JellyCombineInstance<T>> pool)
    {
        var item = pool.AcquireReusable();
        
        if (First == null)
        {
            First = item;
            prev = item;
        }
        else
        {
            prev.Next = item;
            prev = item;
            // Ends the chain at the new tail so nothing past it is reachable.
            prev.Next = null;
        }

        Count++;
        return item;
    }
}
