/*
 * Demo behaviour that turns its mesh blue while a tap is pulled and gray otherwise, and follows a
 * pan gesture. Init fetches components; Setup builds one world-priority touch receiver, hit-tested
 * against box1, that both gestures share.
 */
using UnityEngine;

class TestObject : MasterBehaviour {

	public BoxCollider box1;
	MeshRenderer render;

	TouchReceiver touchReceiver;
	TapGesture tap;
	PanGesture pan;

	public override void Init() {
		InitComponent(ref box1);
		InitComponent(ref render);
	}

	public override void Setup() {
		touchReceiver = new TouchReceiver(
			TouchPriority.WORLD,
			t => t.HitTest(box1),
			true
		);
		tap = new TapGesture(touchReceiver);
		pan = new PanGesture(touchReceiver,
			t => t.PositionsAtDepth(),
			() => transform.position
		);
	}

	public override void Tick() {
		if (tap.PullTap()) {
			render.material.color = Color.blue;
		} else {
			render.material.color = Color.gray;
		}

		if (pan.PullIsPanning()) {
			transform.position = pan.PullPanPositions();
		}
		
	}
}
