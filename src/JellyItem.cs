/*
 * Toolbar item that hands out a draggable jelly. A press selects it and sets the draw type. A pan
 * past a small threshold gives the gesture to a lazily built jelly group. A release inside the
 * game camera drops that group onto the grid.
 */
using System;
using UnityEngine;

public class JellyItem : GuiItem {
	public JellyType Type;

	JellyGroupController jellyGroupController;
	PanGesture pan;
	GameCamera gameCamera;
	bool startedPanning = false;

	public JellyGroupController JellyGroupController {
		get {
			if (jellyGroupController == null) {

				// Built on first access and rebuilt after a drop clears the field, placed 0.4
				// further along z than the item.
				var jellyController = Jellies.ObjectPool.AcquireJellyController(
					Jelly.DataFromConnectionAndType(JellyConnection.Unconnected, new CompoundType(Type)), Vector2.zero
				);

				float z = transform.position.z + 0.4f;
				jellyGroupController = new JellyGroupController(jellyController, OnJellyGroupRelease, true, z);

				jellyGroupController.View.RenderTopgrowth = false;
				jellyGroupController.AddSingleEye();

				Jellies.JellyGroupManager.AddJellyGroup(jellyGroupController);
			}
			return jellyGroupController;
		}
	}

	public override bool Selected {
		set {
			this.selected = value;
		}
	}

	public override Vector3 LocalPosition {
		set {
			base.LocalPosition = value;
			if (pan == null || (!pan.PullIsPanning() && !pan.PullReleased())) {
				JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
			}
		}
	}

	public override void Setup() {
		base.Setup();

		gameCamera = GameCamera.Instance;
		pan = new PanGesture(
			touchReceiver,
			touch => gameCamera.ScreenToWorld(touch.Position)
		);
	}

	public override void Tick() {
		base.Tick();

		if (pan.PullPressed()) {
			Jellies.Audio.PlayEffect(JelliesAudioHubGame.Instance.JellyWakeUp, 1f, -1f);
			Jellies.GuiManager.DrawItem.DrawCompoundType = new CompoundType(Type);
			Toolbar.DeselectItem();
			Toolbar.SelectItem(this);
			startedPanning = false;
		}

		if (pan.PullIsPanning() && !startedPanning) {
			// The jelly only takes the pan once the pointer moves more than 0.05 from its start,
			// so a tap just selects the item.
			if ((pan.PullPanStartPositions() - pan.PullPanPositions()).magnitude > 0.05f) {
				startedPanning = true;
				JellyGroupController.Pan = pan;
			}
		}

		if (!pan.PullReleased() && !pan.PullCancel()) {
			UpdatePosition();
		}
	}

	void OnJellyGroupRelease(JellyGroupController jellyGroupController, Vector3 gamePosition) {
		if (JellyGroupController.InGameCamera) {
			var gridPosition = GridUtils.PositionToGridPosition(gamePosition);
			Jellies.JellyGroupManager.RemoveJellyGroup(jellyGroupController);
			Jellies.JellyManager.DropJellyGroupControllerAtPosition(
				jellyGroupController, gridPosition, JellyAnimationFlag.APPEAR_AS_NEW, true, true
			);
			// The next access builds a fresh jelly 2 units below its rest spot, and TargetPosition
			// then moves it back up.
			this.jellyGroupController = null;
			JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject() - new Vector2(0, 2));
		} else {
			JellyGroupController.Pan = null;
		}
		startedPanning = false;
		JellyGroupController.TargetPosition = JellyPositionRelativeToObject();
	}

	public void UpdatePosition() {
		if (!JellyGroupController.IsMoving()) {
			JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
		}
	}

	Vector2 JellyPositionRelativeToObject() {
		// For example, an item at (3,5) with collider size (1,1) gives (2.5,4.5).
		return transform.position.New() - JellyGroupController.Collider.LocalBounds.size / 2;
	}

	public override CompoundType GetCompoundType() {
		return new CompoundType(Type);
	}
}
