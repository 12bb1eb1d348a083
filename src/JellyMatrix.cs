/*
 * Stores a grid of jellies as longs in a row-major flat array, where zero means an empty cell.
 * Writes through the indexers, SetJelly or SetData grow a dirty rectangle in cell coordinates.
 * UnmarkDirty hands that rectangle to a caller and clears the flag, so the next write starts a
 * fresh one. BatchSetJelly and FillWithData write the array directly, and FillWithData then marks
 * the whole grid dirty.
 */
using System.Linq;
using UnityEngine;

public class JellyMatrix
{
    public const int EmptyJelly = 0;

    public long[] _data;
    public Vector2i Size;

    private bool dirtyFlag;
    private Rect dirtyRect;

    public JellyMatrix()
    {
        Size = Jellies.Settings.SectionSize;
        _data = new long[(Size.X * Size.Y)];
        Reset();
    }

    /// <summary>
    /// Keeps the given array itself rather than a copy, and starts with the whole grid dirty.
    /// </summary>
    public JellyMatrix(long[] data, Vector2i size)
    {
        Size = size;
        _data = data;
        Reset();
    }

    public void Reset()
    {
        this.dirtyFlag = true;
        this.dirtyRect = new Rect(0,0,Size.X, Size.Y);
    }
    
    public void MarkDirty()
    {
        Reset();
    }

    public long this[int i]
    {
        get { return _data[i]; }
        // Example with Size.X 4: after UnmarkDirty, setting index 5 starts a 1x1 rect at (1,1).
        // Setting index 14 then encapsulates (2,3), giving a rect from (1,1) to (3,4).
        set
        {
            if (dirtyFlag)
            {
                dirtyRect = dirtyRect.Encapsulate(new Rect(IToXY(i), Vector2.one));
            }
            else
            {
                dirtyRect = new Rect(IToXY(i), Vector2.one);
                dirtyFlag = true;
            }
            _data[i] = value;
        }
    }

    public bool IsDirty() => dirtyFlag;

    /// <summary>
    /// Returns the rectangle gathered since the previous call. A caller that ignores it loses those
    /// bounds, since the next write starts over.
    /// </summary>
    public Rect UnmarkDirty()
    {
        this.dirtyFlag = false;
        return this.dirtyRect;
    }

    public long this[int x, int y]
    {
        get { return this[XYToI(x, y)]; }
        set { this[XYToI(x, y)] = value; }
    }

    private Vector2 IToXY(int i)
    {
        int y = i / Size.X;
        int x = i % Size.X;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Row-major: with Size.X 4, (1,2) maps to 9.
    /// </summary>
    public int XYToI(int x, int y)
    {
        return y * Size.X + x;
    }


    public int Length => Size.Area;

    public Jelly GetJelly(int x, int y)
    {
        return GetJelly(XYToI(x, y));
    }

    public Jelly GetJelly(int i)
    {
        long v = this[i];
        // Zero decodes to null; any other value is unpacked into a new Jelly.
        return v == EmptyJelly ? null : new Jelly(v);
    }

    public int GetConnections(int i)
    {
        return Jelly.ConnectionFromInt64(this[i]);
    }

    public void DebugPrintMatrix()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < _data.Length; i++)
        {
            Jelly jelly = GetJelly(i);
            if (jelly == null)
            {
                sb.Append("0:0 ");
            }
            else
            {
                sb.Append(jelly.ToString());
                sb.Append(" ");
            }

            // Breaks the line after every Size.X cells so the output follows the rows.
            if ((i + 1) % Size.X == 0)
            {
                sb.Append("\n");
            }
        }

        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Indices at or beyond Length count as empty rather than throwing.
    /// </summary>
    public bool IsEmpty(int i)
    {
        return i >= Length || this[i] == EmptyJelly;
    }

    public bool IsEmpty(int x, int y)
    {
        return IsEmpty(XYToI(x, y));
    }

    public void SetJelly(int i, Jelly jelly)
    {
        SetData(i, jelly == null ? EmptyJelly : jelly.DataAsInt64());
    }

    /// <summary>
    /// Skips dirty tracking. After a batch, the caller needs MarkDirty, or these changes stay out
    /// of the rectangle returned by UnmarkDirty.
    /// </summary>
    public void BatchSetJelly(int i, Jelly jelly)
    {
        if (jelly == null)
            _data[i] = EmptyJelly;
        else
            _data[i] = jelly.DataAsInt64();
    }

    public void BatchSetJelly(int x, int y, Jelly jelly)
    {
        BatchSetJelly(XYToI(x, y), jelly);
    }

    public void SetJelly(int x, int y, Jelly jelly)
    {
        SetJelly(XYToI(x, y), jelly);
    }

    public void SetData(int i, long dataPoint)
    {
        this[i] = dataPoint;
    }

    public void SetData(int x, int y, long data)
    {
        SetData(XYToI(x, y), data);
    }

    public void FillWithData(long dataPoint)
    {
        for (int i = 0; i < _data.Length; i++)
        {
            _data[i] = dataPoint;
        }

        MarkDirty();
    }

    public void DebugDrawMatrix(Rect bounds)
    {
        // Scales each cell so the whole grid fills bounds, then outlines bounds in white.
        float xUnitSize = bounds.width / Size.X;
        float yUnitSize = bounds.height / Size.Y;
        for (int x = 0; x < Size.X; x++)
        {
            for (int y = 0; y < Size.Y; y++)
            {
                if (!IsEmpty(x, y))
                {
                    var cell = new Rect(bounds.position + new Vector2(xUnitSize * x, yUnitSize * y),
                        new Vector2(xUnitSize, yUnitSize));
                    DebugDraw.Rect(cell, GetJelly(XYToI(x, y)).DebugColor());
                }
            }
        }

        DebugDraw.Rect(bounds, Color.white);
    }
}
