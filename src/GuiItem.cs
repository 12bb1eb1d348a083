/*
 * Base for toolbar items that take GUI-priority touches: Setup builds a touch receiver that
 * hit-tests a bounding sphere around the object, and Active turns it on or off. Selection and
 * closing are virtual so subclasses can change them.
 */
using System;
using UnityEngine;

public class GuiItem : MasterBehaviour {
	public Mesh ActiveMarkerMesh;

	protected Sphere sphere;
	protected TouchReceiver touchReceiver;

	[HideInInspector]
	public HideLerp HideLerp;

	[HideInInspector]
	public GuiToolbar Toolbar;

	public bool WantsToBeDefualt = false;

	protected bool selected;

	/// <summary>
	/// Setting Active before Setup has run would hit a null touchReceiver, because the receiver is
	/// only created there.
	/// </summary>
	public bool Active {
		set {
			if (value) {
				touchReceiver.Enable();
			} else {
				touchReceiver.Disable();
			}
		}
	}

	public virtual bool Selected {
		get {
			return selected;
		}
		set {
			selected = value;
		}
	}

	public virtual void CloseWithCompletion(Action completion) {
		Selected = false;

		if (completion != null) {
			completion();
		}
	}

	public virtual Bounds Bounds {
		get { return gameObject.TotalBounds(); }
	}

	public virtual Vector3 LocalPosition {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public override void Init()
	{
		InitSubComponent(ref HideLerp);
	}

	public override void Setup()
	{
		sphere = Sphere.BoundingSphereForGameObject(gameObject);

		// The sphere is measured once in Setup, so each hit test moves it to the current position,
		// and touches are ignored while the object is inactive in the hierarchy.
		touchReceiver = new TouchReceiver(
			TouchPriority.GUI,
			touch => gameObject.activeInHierarchy && touch.HitTest(sphere.Translate(transform.position), Jellies.GuiManager.Camera)
		);
	}

	public virtual CompoundType GetCompoundType() { return CompoundType.None; }
	public virtual JObjectType GetObjectType() { return JObjectType.None; }
}
