/*
 * Holds one saved game world: its two realms, managers, camera position and bounds. CreateWorld
 * builds a fresh world and saves it, while WorldIO.Read fills the same fields from a stream;
 * either path must create the realms before Setup runs. Setup computes the bounds and the
 * collider, attaches the scene camera and sets up both realms. Update and LateUpdate then run only
 * the current realm. SaveData writes dirty sections and the world through DataManager.
 */
using UnityEngine;

public class World : IColliderOwner
{
    public const int OutdoorRealmId = 1;
    public const int InsideRealmId = 2;

    public long CreatedTimestamp;
    public FrameCached<float> PlayTime;

    public Realm CurrentRealm;
    public int CurrentRealmId;
    public Realm InsideRealm;
    public Realm OutdoorRealm;
    public Vector3 SavedPosition;
    public ZoomLevelType SavedZoomLevelType;
    public JCharacterManager CharacterManager;
    public OrderManager OrderManager;

    public JellyGroupManager JellyGroupManager;

    [HideInInspector] public Rect Bounds;

    private InvertedPrimitiveCollider collider;

    public GameCamera gameCamera;

    public float LastScreenshotTime;

    public World()
    {
        CharacterManager = new JCharacterManager();
        OrderManager = new OrderManager();
        JellyGroupManager = new JellyGroupManager();
        // The recompute function adds Time.deltaTime to the current Value, so each recomputation
        // extends the play time; WorldIO.Read sets the starting value.
        PlayTime = new FrameCached<float>(() => PlayTime.Value + Time.deltaTime);
    }

    public Vector2 CameraPosition
    {
        // Before Setup assigns the camera, this returns SavedPosition; the camera's z is dropped
        // by the conversion to Vector2.
        get { return gameCamera != null ? gameCamera.transform.position : SavedPosition; }

        // Requires gameCamera to be set, and keeps the camera's existing z.
        set { gameCamera.transform.position = new Vector3(value.x, value.y, gameCamera.transform.position.z); }
    }

    public ZoomLevelType GetCurrentZoomLevelType()
    {
        return gameCamera != null ? gameCamera.GetCurrentZoomLevelType() : SavedZoomLevelType;
    }

    #region IColliderOwner Impl

    public long Id
    {
        // The creation timestamp also serves as the collider owner id.
        get { return CreatedTimestamp; }
    }

    #endregion

    public void Setup()
    {
        var sizeInPixels = Jellies.Settings.WorldSizeAsMultipleOfSectionSize();
        // The bounds are centred on the origin: a size of (1000, 800) gives a rect from (-500,
        // -400) to (500, 400).
        Bounds = new Rect(-sizeInPixels/2, sizeInPixels);
        collider = new InvertedPrimitiveCollider(this, Vector2.zero, Bounds, CollisionLayer.World);

        // The camera must be assigned before the CameraPosition setter below, which dereferences
        // it.
        gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
        CameraPosition = SavedPosition;

        // Both realms must already exist, created by CreateWorld or WorldIO.Read.
        OutdoorRealm.RealmSetup(this);
        InsideRealm.RealmSetup(this);

        CharacterManager.Setup();
    }

    public static World CreateWorld(long? id = null)
    {
        var world = new World();
        // With no id given, the current timestamp becomes the id.
        world.CreatedTimestamp = id ?? NewId();

        world.OutdoorRealm = new Realm(world, OutdoorRealmId, true);
        world.InsideRealm = new Realm(world, InsideRealmId);
        world.CurrentRealm = world.OutdoorRealm;
        world.CurrentRealmId = world.CurrentRealm.Id;

        // A new world is persisted immediately, before any Setup call.
        DataManager.SaveWorld(world);

        return world;
    }

    public void SaveData()
    {
        // When saving is blocked, nothing is written and SavedPosition is left unchanged.
        if (Jellies.Instance.IsSaveBlocked) return;

        InsideRealm.SectionManager.SaveDirtySections();
        OutdoorRealm.SectionManager.SaveDirtySections();
        DataManager.SaveWorld(this);

        SavedPosition = CameraPosition;
    }

    public void SaveScreenshot()
    {
        DataManager.SaveWorldScreenshot(this);

        LastScreenshotTime = Time.realtimeSinceStartup;
    }

    public void SwitchRealm()
    {
        CurrentRealm.OnLeaveRealm();
        // Any id other than InsideRealmId switches to inside; inside switches to outdoor.
        CurrentRealmId = CurrentRealmId != InsideRealmId ? InsideRealmId : OutdoorRealmId;
        CurrentRealm = GetOtherRealm(CurrentRealm);
    }

    #region Updates

    public void Update()
    {
        CurrentRealm.Update();
        OrderManager.Process();
    }

    public void LateUpdate()
    {
        CurrentRealm.LateUpdate();
    }

    #endregion

    public static long NewId()
    {
        return Timestamp.Now();
    }

    #region IColliderOwner implementation

    public ICollider Collider
    {
        get { return collider; }
    }

    public void ColliderMovedToPosition(Vector2 position)
    {
    }

    public void OnCollide(IColliderOwner owner, Vector2 direction)
    {
    }

    #endregion

    public Realm GetNotCurrentRealm()
    {
        return CurrentRealm != InsideRealm ? InsideRealm : OutdoorRealm;
    }

    /// <summary>
    /// Any realm that is not InsideRealm, including null, maps to InsideRealm.
    /// </summary>
    public Realm GetOtherRealm(Realm realm)
    {
        return realm != InsideRealm ? InsideRealm : OutdoorRealm;
    }
}
