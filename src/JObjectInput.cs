/*
 * Handles touch input for one object view: hit tests, taking and releasing a pan gesture, and tap
 * and delete requests, all forwarded to the JObjectView it belongs to. Setup must run before the
 * other methods, since it stores that view.
 */
using UnityEngine;
using System;

public class JObjectInput : SubComponent {

	private JObjectView objView;
	public PanGesture Pan;
	public Vector2 PanOffset;
	
	public override void Setup() {
		objView = master as JObjectView;
	}
	
	public bool CanAcceptPanAt(Vector2 panPosition) {
		// A pan is accepted only when the view is unlocked, no pan is held and the point falls
		// inside the object's grid bounds.
		return !objView.Locked && Pan == null && GridHitTest(panPosition);
	}
	
	public bool HitTest(Vector2 position) {
		return objView.rootObject.Collider.Bounds.Contains(position);
	}

	public bool GridHitTest(Vector2 position) {

		if(objView.rootObject == null) {
			Debug.LogWarning("No root object when hittesting object");
			return false;
		}

		// An object that is off the game camera never hits.
		if(!objView.InGameCamera) {
			return false;
		}

		return objView.rootObject.GridHitTest(position);
	}
	
	public void TakePan(PanGesture pan) {
		this.Pan = pan;
		objView.StartMoveing();
		// PanOffset is the pan start position in GUI-camera world space minus the view's position.
		this.PanOffset = (Vector2)(Jellies.GuiManager.Camera.ScreenToWorldPoint(Pan.PullRawPanStartPositions())
		 									- objView.transform.position);
	}
	
	public void ReleasePan() {
		this.Pan = null;
	}
	
	public void DeleteObject() {
		// Delete requests are ignored while the object is off the game camera or being moved;
		// OnPrepareDelete applies the same guard before its tap.
		if (!objView.rootObject.InGameCamera || objView.IsMoving()) {
			return;
		}
		objView.DeleteObject();
	}

	public void OnPrepareDelete() {
		if (!objView.rootObject.InGameCamera || objView.IsMoving()) {
			return;
		}
		objView.OnTap();
	}
	
	public override string ToString() {
		return "Input for " + objView.rootObject.Blueprint.Type.ToString();
	}
}
