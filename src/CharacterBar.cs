using UnityEngine;

/// <summary>
/// The bar that holds the character controls in the game GUI (GUIManager.CharacterBar): it sits in
/// the bottom right corner of the GUI, is switched on in character control, moves to the mirrored
/// place on the left while the inventory is open (as the zoom button does), and slides below the
/// screen when hidden.
/// </summary>
public class CharacterBar : MasterBehaviour
{
	HideLerp hideLerp;
	Vector3 originalLocalPosition;
	Vector3 hiddenOffset;
	bool shifted;
	bool hidden;

	public override void Init()
	{
		InitSubComponent(ref hideLerp);
	}

	public override void Setup()
	{
		Camera camera = Jellies.GuiManager.Camera;
		Bounds bounds = gameObject.TotalBounds(true);
		Vector3 corner = new Vector3(ScreenAlign.FrustumTopRight(camera).x - bounds.extents.x, ScreenAlign.FrustumBottomLeft(camera).y + bounds.extents.y, bounds.center.z);
		transform.position += corner - bounds.center;
		originalLocalPosition = transform.localPosition;
		hiddenOffset = Vector3.down * bounds.size.y;
		Place(false);
	}

	/// <summary>
	/// Moves the bar to the mirrored place on the left (left), or back.
	/// </summary>
	public void Shift(bool left)
	{
		shifted = left;
		Place(true);
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		hidden = hide;
		Place(animated);
	}

	void Place(bool animated)
	{
		Vector3 place = originalLocalPosition;
		if (shifted)
		{
			place.x = -place.x;
		}
		hideLerp.OriginalLocalPosition = place;
		hideLerp.HiddenLocalPosition = hideLerp.OriginalLocalPosition + hiddenOffset;
		hideLerp.SetHidden(hidden, animated);
	}
}
