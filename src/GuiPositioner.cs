/*
 * Sets only the Y of the transform to a screen-aligned height. It uses the assigned camera, or
 * else the GUI manager's camera, and does nothing when neither exists.
 */
using UnityEngine;

[System.Serializable]
public class GuiPositioner : SubComponent {
	public VerticalAlignment VerticalAlignment;
	public float offset;

	public Camera Camera;

	public bool UseBounds = true;

	public override void Setup()
	{
		var cam = Camera;
		if (cam == null) {
			if (RootBehaviour<Jellies>.Instance != null && Jellies.GuiManager != null) {
				cam = Jellies.GuiManager.Camera;
			} else {
				return;
			}
		}
		var pos = transform.position;
		pos.y = ScreenAlign.YPositionWithAlignmentOffset(
			cam,
			VerticalAlignment,
			offset,
			UseBounds ? master.gameObject.TotalBounds() : new Bounds()
		);
		transform.position = pos;
	}
}
