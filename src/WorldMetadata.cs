/*
 * Pairs a world id with an optional screenshot texture; the constructor sets only the id.
 */
using UnityEngine;

public class WorldMetadata
{
    public long Id;
    public Texture2D Screenshot;

    public WorldMetadata(long id)
    {
        Id = id;
    }
}
