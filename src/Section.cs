/*
 * Stores one fixed-size block of a realm: a JellyMatrix of packed cell data, the JObjects placed
 * in it, and a JellyMatrixMesh that draws the matrix. World positions are turned into a flat
 * row-major index relative to the section's Bounds, and each edit sets DiskDirty. Setting
 * ColumnRow derives FileName and Bounds and initializes the mesh from the current Matrix. For that
 * reason, PopulateWithDefaults fills the matrix and assigns Realm before it sets ColumnRow.
 * Rendering rebuilds the mesh from the matrix only while the matrix reports itself dirty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class Section : IReusable
{
    public static int MaxObjectsThreshold = 100;
	
	#region BASE_JELLYS
	/// <summary>
	/// Base cell type that PopulateWithDefaults uses for outdoor realms; the brick type below is
	/// used for all other realms.
	/// </summary>
	public static CompoundType OutdoorBaseJellyCompundType = new CompoundType(JellyType.Grass, JellyType.None, JellyType.None, JellyType.None);
	
	public static CompoundType InsideBaseJellyCompundType = new CompoundType(JellyType.Brick, JellyType.None, JellyType.None, JellyType.None);
	#endregion

	// jelly grid data
	public JellyMatrix Matrix;
	
	// masterobject data
	public List<JObject> Objects;
	
	// mesh
	public JellyMatrixMesh MatrixMesh;
	
	// parent realm
	public Realm Realm;
	private Section[] subSections;
	public string FileName;
	/// <summary>
	/// Set to true by every edit method here; nothing in this class resets it.
	/// </summary>
	public bool DiskDirty;
	
	/// <summary>
	/// Cached at construction; GridSize and SectionSize are read from it for every index and bounds
	/// calculation.
	/// </summary>
	private SettingsHub settings;
	
	public Section()
	{
		settings = Jellies.Settings;
		
		// initialize master object lists
		Matrix = new JellyMatrix();
		MatrixMesh = new JellyMatrixMesh();
		Objects = new List<JObject>();
	}
	
	private Vector2i columnRow;
	public Vector2i ColumnRow
	{
		get
		{
			return columnRow;
		}
		// RecalculateBounds must run before InitMatrix, because the mesh is initialized with the
		// new Bounds.
		set
		{
			columnRow = value;
			FileName = FileNameForColumnRow(value);
			RecalculateBounds(value);
			MatrixMesh.InitMatrix(Matrix, Bounds);
		}
	}
	
	/// <summary>
	/// Each object has its destroy preparation and collider removal run against the current Realm
	/// before the list is cleared. Matrix and Realm are left as they are; each of
	/// PopulateWithDefaults' three cases overwrites every cell and reassigns Realm.
	/// </summary>
	public void PrepareForReuse()
	{
		for (int i = 0; i < Objects.Count; i++)
		{
			Objects[i].PrepareDestory(Realm);
			Objects[i].RemoveCollider(Realm);
		}
		Objects.Clear();
		MatrixMesh.Reset();
	}
	
	private int PositionToJellyGridIndex(Vector2 position)
	{
		// The world cell is floored, as SectionManager.SectionAtPosition floors the section, so a
		// point a hair left of or below the section's edge falls in its last column or row.
		// Example: SectionSize.X 16, GridSize 1, ColumnRow (1,0), position (18.5, 3.2) gives x 2,
		// y 3, i 3*16+2 = 50.
		int x = Mathf.FloorToInt(position.x / settings.GridSize) - ColumnRow.X * settings.SectionSize.X;
		int y = Mathf.FloorToInt(position.y / settings.GridSize) - ColumnRow.Y * settings.SectionSize.Y;
		
		// Row-major: row times section width plus column. The position must lie inside Bounds,
		// because nothing here checks the index range.
		int i = ((int)y) * settings.SectionSize.X + (int)x;
		
		return i;
	}
	
	/// <summary>
	/// Inverts the index with column i mod width and row i div width; the division is integer
	/// division, so Floor changes nothing. The result is scaled by GridSize and offset by
	/// Bounds.position. Example: width 16, GridSize 1, Bounds at (16,0), i 50 gives (18,3), the
	/// cell's lower-left corner.
	/// </summary>
	private Vector2 JellyGridIndexToPosition(int i)
	{
		return Bounds.position + new Vector2((int)(i % settings.SectionSize.X), Mathf.Floor(i / settings.SectionSize.X)) * settings.GridSize;
	}
	
    public void SetJellyAtPosition(Jelly jelly, Vector2 position, JellyAnimationFlag animationFlag = JellyAnimationFlag.NONE, int existingConnections = 0)
	{
		int i = PositionToJellyGridIndex(position);
        // The previous cell is read before it is overwritten. If it was empty (null), realm
        // objects at the position are deleted.
        Jelly jel = Matrix.GetJelly(i);
        
        Matrix.SetJelly(i, jelly);
        if (animationFlag != JellyAnimationFlag.NONE) {
            // The animation position is section-local: the cell corner minus Bounds.position.
            MatrixMesh.SetAnimationFlag(JellyGridIndexToPosition(i) - Bounds.position, animationFlag, existingConnections);
        }
        
        if (jel == null) {
            Realm.DeleteObjectsAtPosition(position, true, true, true);
        }
        
        DiskDirty = true;
	}
	
	public Jelly JellyAtPosition(Vector2 position)
	{
		int i = PositionToJellyGridIndex(position);
		Jelly j = Matrix.GetJelly(i);
		return j;
	}
	
	/// <summary>
	/// Returns the raw packed value; 0 means an empty cell, as JellyControllerAtPosition relies on.
	/// </summary>
	public long JellyDataAtPosition(Vector2 position)
	{
		int i = PositionToJellyGridIndex(position);
		long data = Matrix[i];
		return data;
	}
	
	/// <summary>
	/// Returns null for an empty cell. Otherwise it acquires a controller from the object pool on
	/// each call, built from the raw data and the grid-snapped position.
	/// </summary>
	public JellyController JellyControllerAtPosition(Vector2 position)
	{
		long data = JellyDataAtPosition(position);
		
		if (data == 0)
		{
			return null;
		} else
		{
			return Jellies.ObjectPool.AcquireJellyController(data, GridUtils.PositionToGridPosition(position));
		}
	}
	
	/// <summary>
	/// Clears the cell by writing raw 0 and always sets the mesh animation flag, even NONE, with
	/// zero existing connections. Unlike SetJellyAtPosition, it leaves realm objects alone.
	/// </summary>
	public void RemoveJellyAtPosition(Vector2 position, JellyAnimationFlag animationFlag = JellyAnimationFlag.NONE)
	{
        int i = PositionToJellyGridIndex(position);
        Matrix.SetData(i, 0);
        
        MatrixMesh.SetAnimationFlag(JellyGridIndexToPosition(i) - Bounds.position, animationFlag, 0);
        
        DiskDirty = true;
	}
	
	#region BASE_JELLY_GENERODICITY
	/// <summary>
	/// Starts from all connections and strips those pointing outward on the ring one cell outside
	/// the room. Inside the room, or farther out, nothing is removed. The horizontal branch wins
	/// whenever X is in range. Example: roomSize (4,3); (2,-1) drops Up, UpLeft and UpRight;
	/// (-1,-1) drops only UpLeft; (1,1) keeps everything.
	/// </summary>
	private int RoomConnectionsForRoomPosition(int roomPositionX, int roomPositionY, Vector2i roomSize)
	{
        JellyConnection connections = JellyConnection.AllConnections;

        // horizontal, not at corners yet
        if (roomPositionX >= 0 && roomPositionX < roomSize.X)
	    {
            if (roomPositionY == -1)
            {
                // center, top
                // remove NORTH, NORTHWEST, and NORTHEAST
                connections &= ~JellyConnection.Up;
                connections &= ~JellyConnection.UpLeft;
                connections &= ~JellyConnection.UpRight;
            }
            else if (roomPositionY == roomSize.Y)
            {
                // center, bottom
                // remove SOUTH, SOUTHEAST, and SOUTHWEST
                connections &= ~JellyConnection.Down;
                connections &= ~JellyConnection.DownRight;
                connections &= ~JellyConnection.DownLeft;
            }
		}

        // vertical, not at corners yet
        else if (roomPositionY >= 0 && roomPositionY < roomSize.Y)
        {
            if (roomPositionX == -1)
            {
                // middle, left
                // remove WEST, NORTHWEST, SOUTHWEST
                connections &= ~JellyConnection.Left;
                connections &= ~JellyConnection.UpLeft;
                connections &= ~JellyConnection.DownLeft;
            }
            else if (roomPositionX == roomSize.X)
            {
                // middle, right
                connections &= ~JellyConnection.Right;
                connections &= ~JellyConnection.UpRight;
                connections &= ~JellyConnection.DownRight;
            }
		}
        // corners and edge cases
        else if (roomPositionX == -1 && roomPositionY == -1)
        {
            connections &= ~JellyConnection.UpLeft;
        }
        else if (roomPositionX == -1 && roomPositionY == roomSize.Y)
        {
            connections &= ~JellyConnection.DownLeft;
        }
        else if (roomPositionX == roomSize.X && roomPositionY == -1)
        {
            connections &= ~JellyConnection.UpRight;
        }
        else if (roomPositionX == roomSize.X && roomPositionY == roomSize.Y)
        {
            connections &= ~JellyConnection.DownRight;
        }
		
		return (int)connections;
	}

	/// <summary>
	/// Only the top row loses its upward connections, and x is ignored. Example: section height 16;
	/// y 15 drops Up, UpLeft and UpRight, while y 14 keeps all.
	/// </summary>
	private int GroundConnectionsForIndex(int x, int y)
	{    
        Vector2i sectionSize = settings.SectionSize;
        if (y == sectionSize.Y - 1)
        {
            return (int)(JellyConnection.AllConnections & ~JellyConnection.Up & ~JellyConnection.UpLeft & ~JellyConnection.UpRight);
        }
        
        return (int)JellyConnection.AllConnections;
	}
	#endregion
	
	public void PopulateWithDefaults(Realm realm, Vector2i columnRow, SectionDefault defaults)
	{
        Vector2i sectionSize = settings.SectionSize;
		
		Jelly baseJelly = null;
        
        if (realm.outdoors)
        {
            baseJelly = new Jelly(Section.OutdoorBaseJellyCompundType, 255);
        } else
        {
            baseJelly = new Jelly(Section.InsideBaseJellyCompundType, 255);
        }

	    switch (defaults)
		{
            case SectionDefault.Ground:

                for (int i = 0; i < sectionSize.Y; i++)
                {
                    for (int j = 0; j < sectionSize.X; j++)
                    {
                        // One Jelly instance is reused, with its Connections changed per cell
                        // before each batch write.
                        baseJelly.Connections = GroundConnectionsForIndex(j, i);
                        
                        Matrix.BatchSetJelly(j, i, baseJelly);
                    }
                }
                
                // Batch writes do not flag the matrix, so it is marked dirty once after the loops.
                Matrix.MarkDirty();
                
			    break;
                    
            case SectionDefault.Full:
                // Full writes the base jelly's packed data to every cell, and Empty writes 0,
                // leaving Connections at their default.
                Matrix.FillWithData(baseJelly.DataAsInt64());
                break;
			
            case SectionDefault.Empty:
                Matrix.FillWithData(0);
			    break;
		}
		
		Realm = realm;
		
		// Assigned last, so the setter's mesh initialization sees the filled matrix.
		ColumnRow = columnRow;
	}
	
	/// <summary>
	/// Bounds are in section-cell units: origin columnRow times SectionSize, size SectionSize, with
	/// no GridSize applied. Example: SectionSize (16,16), ColumnRow (2,1) gives a 16x16 rect at
	/// (32,16).
	/// </summary>
	public void RecalculateBounds(Vector2i columnRow)
	{
		Bounds = new Rect(new Vector2(columnRow.X * settings.SectionSize.X, columnRow.Y * settings.SectionSize.Y), new Vector2(settings.SectionSize.X, settings.SectionSize.Y));
	}
	
	/// <summary>
	/// Example: ColumnRow (3,-2) gives "s_3_-2".
	/// </summary>
	public static string FileNameForColumnRow(Vector2i columnRow)
	{
		StringBuilder sb = new StringBuilder("s_");
		sb.Append(columnRow.X);
		sb.Append("_");
		sb.Append(columnRow.Y);

		return sb.ToString();
	}
    
	#region RENDER
	public void OnStartRender()
	{
        // jelly
        if (Matrix.IsDirty())
        {
            // UpdateMesh receives UnmarkDirty's result, so the flag is cleared in the same step as
            // the rebuild.
            MatrixMesh.UpdateMesh(Matrix.UnmarkDirty());
        }
        
        // master objects
        foreach (JObject jo in Objects)
        {
			jo.LoadView();
        }
	}
	
	/// <summary>
	/// Unloads only object views; the mesh and matrix are kept.
	/// </summary>
	public void OnStopRender()
	{
		foreach (JObject jo in Objects)
		{
			jo.UnloadView();
		}
	}
	
	/// <summary>
	/// Checks the dirty flag each frame, so edits made since the last frame appear before the mesh
	/// renders within the frustum.
	/// </summary>
	public void OnRender(Rect frustum)
	{
        // jelly
        if (Matrix.IsDirty())
        {
            MatrixMesh.UpdateMesh(Matrix.UnmarkDirty());
        }
        
        // render
        MatrixMesh.Render(frustum);
	}
	#endregion
	
	#region LOGIC
	public void OnStartLogic()
	{
		// NOOP
	}
	
	public void OnStopLogic()
	{
		// NOOP
	}
	
	public void OnLogicUpdate()
	{
		// NOOP
	}
	#endregion
	
	private Vector2 WorldToLocalPoint(Vector2 point)
	{
		return point - Bounds.position;
	}
	
    /// <summary>
    /// The collider is removed first and added back only after the footprint cells are cleared and
    /// the view is loaded. The footprint spans Blueprint.Size cells from GridPosition.
    /// </summary>
    public void AddObject(JObject jObject, bool removeJellies, bool asNew, bool asTapCreated, bool playJellyRemoveSound, bool userCreated)
	{
		Objects.Add(jObject);
        
        if (asNew)
        {
            jObject.pendingCreateEffect = true;
        }
        
        if (asTapCreated)
        {
            jObject.pendingTapCreateAnimation = true;
        }
        	
        jObject.RemoveCollider(Realm);

        if (removeJellies)
        {
            Vector2 spriteSize = jObject.Blueprint.Size;
            
            for (int y = 0; y < spriteSize.y; y++)
            {
                for (int x = 0; x < spriteSize.x; x++)
                {
                    Vector2 gridPosition = new Vector2(jObject.GridPosition.X + x, jObject.GridPosition.Y + y);
                    if (removeJellies)
                    {
                        // In the current realm, the sound choice is honoured with no animation. In
                        // any other realm, cells go with REMOVE_AS_PICKED_UP and silently. Both
                        // routes go through the realm's JellyManager rather than this matrix.
                        if (Realm == Jellies.CurrentWorld.CurrentRealm)
                        {
                            Realm.JellyManager.RemoveJellyAtPosition(gridPosition, JellyAnimationFlag.NONE, playJellyRemoveSound);
                        }
                        else
                        {
                            Realm.JellyManager.RemoveJellyAtPosition(gridPosition, JellyAnimationFlag.REMOVE_AS_PICKED_UP, false);
                        }
                    }
                }
            }
		}
		
        if (Visible)
        {
            jObject.LoadView();

            // The bool cast checks that the view exists before calling it.
            if (userCreated && (bool)jObject.CurrentView)
            {
                jObject.CurrentView.OnUserCreated();
            }
        }
		
		jObject.AddCollider(Realm);
		
		DiskDirty = true;
	}
	
	/// <summary>
	/// Null is logged and ignored. With hideView false, the object is only taken off the list and
	/// its collider removed; its view and destroy preparation are left untouched.
	/// </summary>
	public void RemoveObject(JObject jObject, bool hideView = true)
	{
        if (jObject == null)
        {
            Debug.LogWarning("Failed to delete null object from section " + FileName + " realm " + Realm.Id);
            return;
        }

        Objects.Remove(jObject);
		if (hideView && Visible)
		{
			jObject.UnloadView();
		}
		if (hideView)
		{
			jObject.PrepareDestory(Realm);
		}
		jObject.RemoveCollider(Realm);
		DiskDirty = true;
	}
    
    public bool LogicCullingFlag;
    public bool RenderCullingFlag;
    
    /// <summary>
    /// Read by AddObject and RemoveObject to decide whether views are loaded or unloaded.
    /// </summary>
    public bool Visible;
    public bool Active;
    
    /// <summary>
    /// Set by RecalculateBounds. It is the origin for index-to-position and section-local
    /// conversions.
    /// </summary>
    public Rect Bounds;

}
