using UnityEngine;

/// <summary>
/// The home button of the game GUI (GUIManager.HomeButton), in the top left corner of the GUI
/// camera's view: a tap on it leaves the game for the world select; its look follows the realm,
/// and it can be hidden above the view.
/// </summary>
public class GameHomeButton : MasterBehaviour
{
	public Renderer Icon;
	public Material OutdoorMaterial;
	public Material InsideMaterial;

	[HideInInspector]
	public HideLerp HideLerp;

	Sphere sphere;
	ButtonGesture button;

	public override void Init()
	{
		InitSubComponent(ref HideLerp);
	}

	public override void Setup()
	{
		Camera camera = Jellies.GuiManager.Camera;
		Bounds bounds = gameObject.TotalBounds();
		Vector3 corner = new Vector3(ScreenAlign.FrustumBottomLeft(camera).x + bounds.extents.x, ScreenAlign.FrustumTopRight(camera).y - bounds.extents.y, bounds.center.z);
		transform.position += corner - bounds.center;
		HideLerp.OriginalLocalPosition = transform.localPosition;
		HideLerp.HiddenLocalPosition = transform.localPosition + Vector3.up * bounds.size.y;

		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => touch.HitTest(sphere.Translate(transform.position), Jellies.GuiManager.Camera)));
		ChangeHomeButtonForRealm(Jellies.CurrentWorld.CurrentRealm);
	}

	public override void Tick()
	{
		if (button.PullReleased())
		{
			Jellies.Instance.LeaveGame();
		}
	}

	public void ChangeHomeButtonForRealm(Realm realm)
	{
		Icon.sharedMaterial = realm.outdoors ? OutdoorMaterial : InsideMaterial;
	}

	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		HideLerp.SetHidden(hide, animated);
	}
}
