/*
 * Converts a camera's view into world-space placement values. The frustum corners come from
 * ScreenToWorldPoint at the screen's corners on the near clip plane. The X and Y helpers pick a
 * coordinate from an alignment, an offset and an object's bounds. Up and Down place the object
 * beyond the top or bottom edge by its half-height, while Left and Right keep it inside the side
 * edges; Center ignores the bounds.
 */
using UnityEngine;


public class ScreenAlign
{
  public static Vector2 PositionWithAlignmentOffset(Camera camera, 
      HorizontalAlignment halign, VerticalAlignment valign, 
      Vector2 offset, Bounds bounds)
  {
    return new Vector2(
        XPositionWithAlignmentOffset(camera, halign, offset.x, bounds),
        YPositionWithAlignmentOffset(camera, valign, offset.y, bounds));
  }

  public static float YPositionWithAlignmentOffset(Camera camera, 
      VerticalAlignment alignment, float offset = 0, Bounds bounds = default(Bounds))
  {
    Vector2 bottomLeft = FrustumBottomLeft(camera);
    Vector2 topRight = FrustumTopRight(camera);
    switch (alignment) {
      case VerticalAlignment.Up:
        return topRight.y + offset + bounds.extents.y;
      case VerticalAlignment.Down:
        return bottomLeft.y - offset - bounds.extents.y;
      case VerticalAlignment.Center:
        return (topRight.y + bottomLeft.y) / 2 + offset;
      // Unlisted alignment values fall back to 0.
      default:
        return 0;
    }
  }

  public static float XPositionWithAlignmentOffset(Camera camera, 
      HorizontalAlignment alignment, float offset, Bounds bounds)
  {
    Vector2 bottomLeft = FrustumBottomLeft(camera);
    Vector2 topRight = FrustumTopRight(camera);
    switch (alignment) {
      case HorizontalAlignment.Left:
        return bottomLeft.x + offset + bounds.extents.x;
      case HorizontalAlignment.Right:
        return topRight.x - offset - bounds.extents.x;
      case HorizontalAlignment.Center:
        return (topRight.x + bottomLeft.x) / 2 + offset;
      // Unlisted alignment values fall back to 0.
      default:
        return 0;
    }
  }

  /// <summary>
  /// The visible area's width and height at the near plane: corners (-5,-3) and (5,3) give (10,6).
  /// </summary>
  public static Vector2 ScreenSizeInWorld(Camera camera)
  {
    return FrustumTopRight(camera) - FrustumBottomLeft(camera);
  }

  public static Vector2 FrustumBottomLeft(Camera camera)
  {
    return camera.ScreenToWorldPoint(
                new Vector3(0, 0, camera.nearClipPlane));       
  }

  public static Vector2 FrustumTopRight(Camera camera)
  {
    return camera.ScreenToWorldPoint(
                new Vector3(Screen.width, Screen.height, camera.nearClipPlane));
  }
}
