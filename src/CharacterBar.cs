using UnityEngine;

/// <summary>
/// The bar that holds the character controls in the game GUI (GUIManager.CharacterBar): it is
/// switched on in character control, moved to the other side of the screen while the inventory
/// is open, and slid below the screen when hidden.
/// </summary>
public class CharacterBar : MasterBehaviour
{
	HideLerp hideLerp;
	Vector3 originalLocalPosition;
	bool shifted;
	bool hidden;

	public override void Init()
	{
		InitSubComponent(ref hideLerp);
	}

	public override void Setup()
	{
		originalLocalPosition = transform.localPosition;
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
		hideLerp.OriginalLocalPosition = shifted ? new Vector3(-originalLocalPosition.x, originalLocalPosition.y, originalLocalPosition.z) : originalLocalPosition;
		hideLerp.HiddenLocalPosition = hideLerp.OriginalLocalPosition + Vector3.down * GUICamera.Instance.GetFrustum().height;
		hideLerp.SetHidden(hidden, animated);
	}
}
