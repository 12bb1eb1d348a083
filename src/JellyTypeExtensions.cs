/*
 * Gives each JellyType a fixed debug colour, either as a Color or as a hex string, and draws a
 * random type.
 */
using UnityEngine;

public static class JellyTypeExtensions
{
    public static string DebugColorString(this JellyType type)
    {
        // A hash and the colour's red, green and blue as two hex digits each, as in markup.
        Color color = DebugColor(type);
        // Each channel is scaled to 0 to 255 and rounded; Grass (0, 0.6, 0) gives 0.6 * 255 = 153,
        // so the result is #009900.
        return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Mathf.Round(color.r * 255f), (int)Mathf.Round(color.g * 255f), (int)Mathf.Round(color.b * 255f));
    }
    
    public static JellyType Random()
    {
        // The int overload of Random.Range excludes its upper bound, so the result is one of the
        // enum values 1 through 15.
        return (JellyType) UnityEngine.Random.Range(1, 16);
    }
    
    public static Color DebugColor(this JellyType type)
    {
        switch (type)
        {
            case JellyType.None:
                return Color.black;
            case JellyType.Grass:
                return new Color(0.0f, 0.6f, 0.0f, 1.0f);
            case JellyType.Red:
                return Color.red;
            case JellyType.Yellow:
                return Color.yellow;
            case JellyType.Magic:
                return Color.white;
            case JellyType.Crumbling:
                // The three-argument Color constructors leave alpha at 1.
                return new Color(0.7f, 0.0f, 1.0f);
            case JellyType.Sticky:
                return new Color(0.5f, 1.0f, 0.0f);
            case JellyType.Water:
                return Color.blue;
            case JellyType.Brick:
                return new Color(1.0f, 0.5f, 0.0f);
            case JellyType.Bouncy:
                return new Color(1.0f, 0.5f, 0.5f);
            case JellyType.Transport:
                return new Color(1.0f, 0.5f, 0.25f);
            case JellyType.Dance:
                return new Color(1.0f, 0.5f, 0.75f);
            case JellyType.ConveyorUL:
                return new Color(0.75f, 0.5f, 0.5f);
            case JellyType.ConveyorDR:
                return new Color(0.5f, 0.7f, 0.5f);
            case JellyType.SuperBounce:
                return Color.magenta;
            case JellyType.TransparentMagic:
                return new Color(0.8f, 0.8f, 0.8f);
            // Unlisted types fall back to white, the same colour as Magic.
            default:
                return Color.white;
        }
    }
}
