/*
 * Plays a short squash when the bed is bounced: BounceTrigger records the start time, then for
 * BOUNCE_DURATION seconds each Tick lowers BounceObject by the curve value and flattens this
 * object's height by 75% of that value, until IsStillBouncing returns false.
 */
using UnityEngine;

public class BedObject : JObjectView {

	const float BOUNCE_DURATION = 0.1f;

	public Transform BounceObject;
	public AnimationCurve BounceAnimCurve;

	private float bounceTime = 0f;
	private bool isBouncing;
	private Vector3 bounceObjectOrgPos;

	public override void Setup () {
		base.Setup ();
		
		// Setup must run before any bounce, because Tick offsets BounceObject from this stored
		// local position.
		bounceObjectOrgPos = BounceObject.transform.localPosition;
	}

	public override void BounceTrigger () {
		base.BounceTrigger ();
		Anim ();
	}
	private void Anim() {
		bounceTime = Time.time;
		isBouncing = true;
	}

	private bool IsStillBouncing() {
		return isBouncing && Time.time - bounceTime < BOUNCE_DURATION;
	}

	public override void Tick () {
		base.Tick ();

		if(isBouncing) {
			float p = Mathf.Clamp01 ( (Time.time - bounceTime) / BOUNCE_DURATION);
			BounceObject.transform.localPosition = new Vector3 (bounceObjectOrgPos.x
			                                                 , bounceObjectOrgPos.y - BounceAnimCurve.Evaluate (p)
			                                                 , bounceObjectOrgPos.z);
			transform.localScale = new Vector3 (1f, 1f - BounceAnimCurve.Evaluate (p) * 0.75f, 1f);
		}
		isBouncing = IsStillBouncing ();
	}
}
