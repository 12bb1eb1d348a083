using UnityEngine;

/// <summary>
/// A button on the object's collider, seen through the main camera: it grows while pressed and
/// performs its action when released on it.
/// </summary>
public class BaseButton : MasterBehaviour
{
	Collider colli;
	TouchReceiver touchReceiver;
	ButtonGesture button;
	Vector3 originalScale;

	public override void Init()
	{
		InitComponent(ref colli);
	}

	public override void Setup()
	{
		originalScale = transform.localScale;
		touchReceiver = new TouchReceiver(TouchPriority.GUI, touch => touch.HitTest(colli, null));
		button = new ButtonGesture(touchReceiver);
	}

	public override void Tick()
	{
		transform.localScale = Vector3.Lerp(transform.localScale, button.PullIsPressed() ? 1.2f * originalScale : originalScale, 10 * Time.deltaTime);
		if (button.PullReleased())
		{
			PerformAction();
		}
	}

	public virtual void PerformAction()
	{
	}
}
