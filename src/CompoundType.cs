/*
 * Packs up to four JellyType values into one int, one byte per slot, so a compound jelly type can
 * be stored, compared and hashed as a plain number. Slots are written through the indexer and read
 * back by the enumerator, FilledCount and IndexOf. Explicit casts convert between the struct and
 * its int form in both directions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Internally holds an int to save memory. 
/// </summary>
public struct CompoundType : IEnumerable<JellyType>
{
    private int rawValue;

    public CompoundType(int rawValue)
    {
        this.rawValue = rawValue;
    }

    public CompoundType(
        JellyType firstType,
        JellyType secondType = JellyType.None,
        JellyType thirdType = JellyType.None,
        JellyType forthType = JellyType.None)
    {
        // A struct constructor must assign every field before it can use the indexer on this, so
        // the value is zeroed first and the four setters then write their slots into it.
        rawValue = 0;
        this[0] = firstType;
        this[1] = secondType;
        this[2] = thirdType;
        this[3] = forthType;
    }

    public static CompoundType None = new CompoundType(JellyType.None, JellyType.None, JellyType.None, JellyType.None);

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int Count { get { return 4; } }

    public int FilledCount
    {
        // Returns the index of the first slot that reads as JellyType.None, or Count (4) when no
        // slot does.
        get
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i] == JellyType.None)
                {
                    return i;
                }
            }
            return Count;
        }
    }

    public JellyType this[int i]
    {
        get
        {
            return (JellyType)(rawValue >> (i * 8));
        }
        set
        {
            // Subtracting the slot's masked bits clears that byte only. For example, writing 3 to
            // slot 1 of 0x0502 subtracts 0x0500, and adding 3 << 8 then gives 0x0302.
            rawValue -= (0xFF << ((i * 8) & 31)) & rawValue;
            rawValue += ((int)value << ((i * 8) & 31));
        }
    }

    public int IndexOf(JellyType type)
    {
        for (int i = 0; i < Count; i++)
        {
            if (this[i] == type)
            {
                return i;
            }
        }
        return -1;
    }

    public IEnumerator<JellyType> GetEnumerator()
    {
        for (int i = 0; i < Count; i++)
        {
            yield return this[i];
        }
    }

    public override bool Equals(object obj)
    {
        if (!(obj is CompoundType))
        {
            return false;
        }

        var type = (CompoundType)obj;
        // Equality, ==, != and GetHashCode all rest on the raw int, so two values are equal
        // exactly when every packed byte matches.
        return (int) type == rawValue;
    }

    public override int GetHashCode()
    {
        return rawValue;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("(");
        sb.Append(rawValue);
        sb.Append(": ");
        for (int i = 0; i < Count; i++)
        {
            sb.Append(this[i]);
            sb.Append(" ");
        }

        sb.Append(")");
        return sb.ToString();
    }

    public JellyRenderType GetRenderType()
    {
        return FilledCount > 1 ? JellyRenderType.MULTI : Jelly.GetFirstRenderType(this);
    }

    public static explicit operator int(CompoundType ct)
    {
        return ct.rawValue;
    }

    public static explicit operator CompoundType(int raw)
    {
        return new CompoundType(raw);
    }

    public static bool operator ==(CompoundType a, CompoundType b)
    {
        return (int)a == (int)b;
    }

    public static bool operator !=(CompoundType a, CompoundType b)
    {
        return (int)a != (int)b;
    }
}
