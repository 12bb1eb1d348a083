using UnityEngine;

/// <summary>
/// A button of the character bar (GUIManager hands them to CharacterMode): while it is held, the
/// selected character performs the action its place offers (jump, swim, climb up, drop); when it
/// is let go, the character is told the action stopped.
/// </summary>
public class CharacterControl : MasterBehaviour
{
	Collider colli;
	TouchReceiver touchReceiver;
	ButtonGesture button;
	bool wasPressed;
	float pressTime;

	public override void Init()
	{
		InitComponent(ref colli);
	}

	public override void Setup()
	{
		// A hidden control takes no touches.
		touchReceiver = new TouchReceiver(TouchPriority.GUI, touch => gameObject.activeInHierarchy && touch.HitTest(colli, GUICamera.Instance.Camera));
		button = new ButtonGesture(touchReceiver);
	}

	/// <summary>
	/// Called by CharacterMode every frame with the selected character.
	/// </summary>
	public void Steer(JCharacterController character)
	{
		bool pressed = button.PullIsPressed();
		if (pressed && !wasPressed)
		{
			pressTime = Time.time;
		}
		if (pressed)
		{
			character.PerformAction(new CharacterAction(character.AvailableContextualActionType, pressTime));
		}
		else if (wasPressed)
		{
			character.OnContextActionStopped();
		}
		wasPressed = pressed;
	}
}
