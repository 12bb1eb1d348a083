/*
 * Holds three shared RenderLayer objects in static fields, which stay null until Init runs.
 */
using UnityEngine;
 
public class RenderLayerManager
{
    public static RenderLayer JellyLayer;
    public static RenderLayer DoorPopupLayer;
    public static RenderLayer MovingPlatformLayer;

    public static void Init()
    {
        JellyLayer = new RenderLayer();
        DoorPopupLayer = new RenderLayer();
        MovingPlatformLayer = new RenderLayer();
    }
}
