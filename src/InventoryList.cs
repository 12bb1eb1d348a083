/*
 * Shows a vertically scrolling column of inventory items under ListTransform, hides it while
 * inactive, and turns touch input into selecting, scrolling or dragging out an item.
 * PreInventorySetup must run first: it creates the item list, sizes the background, fixes the top
 * scroll limit and builds the touch receiver and pan/tap gesture that Tick reads every frame. Tick
 * selects a tapped item, hands a sideways-dragged item the current gesture and starts a fresh one,
 * or moves the list with a logarithmic overshoot past its limits and a damped spring back after
 * release. Adding or syncing items re-runs Layout, which stacks items downward and recomputes the
 * upper scroll limit.
 */
using UnityEngine;
using System.Collections.Generic;


public class InventoryList : MasterBehaviour
{
    public GameObject Background;
	public Transform ListTransform ;
	public InventoryItem ItemPrefab;
	
	/// <summary>
	/// Display order; the two AddInventoryItem overloads keep jelly items ahead of object items.
	/// </summary>
	private List<InventoryItem> inventoryItems ;
	
	public bool active ;
	public bool hidden;
	
	private TouchReceiver touchReceiver ;
	private PanTapGesture panTap ;
	
	/// <summary>
	/// Item under the finger when the current press began; it becomes the dragged-out item if the
	/// pan turns sideways.
	/// </summary>
	private InventoryItem scrollingItem ;
	private Vector3 scrollingItemOffset ;
	
	/// <summary>
	/// World-space offset from the list origin to the press point, so the list follows the finger
	/// without jumping.
	/// </summary>
	private Vector3 panOffset ;

	private Inventory inventory;
	/// <summary>
	/// minListY is the resting Y with the first item at the top of the screen; maxListY is the
	/// highest Y the list may scroll to, equal to minListY when everything fits.
	/// </summary>
	private float maxListY ;
	private float minListY ;
	private float lengthOfList ;
	private float itemHeight ;
	/// <summary>
	/// Y velocity per frame: while panning it tracks recent finger movement, after release it
	/// carries momentum and the spring back.
	/// </summary>
	private float scrollSpeed ;

	private static TouchGesture.PositionFunc ww;

	
	public Rect Bounds
	{
		get
		{
			// Only X and Y survive: the Rect takes the min corner and size of the combined bounds
			// and drops Z.
			Bounds b = RecursiveAdditions.TotalBounds(gameObject, true) ;
			Rect r = new Rect(b.min, b.size);
			return r ;
		}
	}
	
	private Inventory GetInventory()
	{
		return inventory ;
	}
	
	public bool HasContent()
	{
		return inventoryItems.Count > 0 ;
	}
	
	// Sets the inventory list as active, which means it is expanded, 
	// and reacts to user input
	public void SetActive( bool active, bool immediate=false )
	{
		// Showing happens here at once; hiding is deferred to the next Tick, which hides the list
		// when it is inactive and still visible.
		this.active = active ;
		SetHidden(false) ;
	}
	
	
	/*
	 * 
	 * Inventory List Setup
	 * 
	 */
	public void PreInventorySetup( Inventory inventory )
	{
		this.inventory = inventory ;
		
		inventoryItems = new List<InventoryItem>() ;
		
		SetActive(false, true) ;
		
		SetupBackground();
		
		// Every row is given the prefab's height, so Layout spaces items evenly regardless of
		// their content.
		itemHeight	= ItemPrefab.Bounds.size.y ;

		var bottomScreenPosition	= ScreenAlign.YPositionWithAlignmentOffset( Jellies.GuiManager.Camera, VerticalAlignment.Down, -Jellies.GuiManager.Toolbar.RightBounds.size.y ) ;
		var topScreenPosition		= ScreenAlign.YPositionWithAlignmentOffset( Jellies.GuiManager.Camera, VerticalAlignment.Up) ;

		// Visible span between the top of the screen and the top of the toolbar, used by Layout to
		// decide how far the list can scroll.
		lengthOfList				= topScreenPosition-bottomScreenPosition ;

		var startpos	= ListTransform.position ;
		// Because Layout centres the first item at itemHeight/2 local Y, this puts its top edge at
		// the top of the screen.
		startpos.y		= topScreenPosition-itemHeight ;
		ListTransform.position = startpos ;
		minListY		= ListTransform.position.y ;

		Layout();

		
		touchReceiver = new TouchReceiver( TouchPriority.INVENTORY,
										   delegate(TiTouch touch)
										   {
												// The receiver claims only touches inside the
												// background, and only while the list is active.
												return touch.HitTest(RecursiveAdditions.TotalBounds(Background.gameObject, true), Jellies.GuiManager.Camera) && active ;
										   },
										   true ) ;
		
		
		CreatePanTap();
		
	}

	
	/*
	 * 
	 * Tick
	 * 
	 */
	public override void Tick()
	{
		if ( !active && !hidden ) {
			SetHidden(true) ;
		}
		
		if ( hidden ) {
			return ;
		}
		
		
		// A completed tap selects the item under the release point, if any.
		if ( panTap.PullTapReleased() )
		{
			var item = InventoryItemAtPosition(Jellies.GuiManager.Camera.ScreenToWorldPoint(panTap.PullRawPanPositions())) ;
			if ( item != null )
			{
				GetInventory().SetSelectedInventoryItem(item) ;
			}
		}
		
		// A new press stops any momentum and records where on the list and on which item the
		// finger landed.
		if ( panTap.PullPressed() )
		{
			scrollSpeed = 0 ;
			panOffset = Jellies.GuiManager.Camera.ScreenToWorldPoint( panTap.PullRawPanStartPositions()) - ListTransform.position ;
			scrollingItem = InventoryItemAtPosition( Jellies.GuiManager.Camera.ScreenToWorldPoint( panTap.PullRawPanStartPositions())) ;
			if ( scrollingItem != null )
			{
				scrollingItemOffset = scrollingItem.PanOffsetFromPan(panTap) ;
			}
			
		}

		if ( panTap.PullIsPanning() )
		{
			var panMove	= Jellies.GuiManager.Camera.ScreenToWorldPoint( panTap.PullRawPanPositions()) - Jellies.GuiManager.Camera.ScreenToWorldPoint( panTap.PullRawPanStartPositions()) ;
			// Drag-out test; && binds tighter than ||. panMove (-0.6, 0) passes on x alone; (0.4,
			// 0.2) passes since 0.56 > 0.2 and 0.2 > 0.1; (0.3, 0.1) fails because its squared
			// length is exactly 0.1.
			if ( scrollingItem != null && (panMove.x < -.5f || 1.4f*Mathf.Abs(panMove.x) > Mathf.Abs(panMove.y) && panMove.sqrMagnitude > .1f) )
			{
				GetInventory().SetSelectedInventoryItem(scrollingItem, true) ;
				scrollingItem.Pan = panTap ;
				scrollingItem.SetPanOffset(scrollingItemOffset);
				// The item keeps the old gesture and its touch stream; the list gets a new gesture
				// and stops scrolling until the next press.
				CreatePanTap();
			}
			else {

				
				// The position is calculated with an overshoot
				float yPosition		= Overshoot(Jellies.GuiManager.Camera.ScreenToWorldPoint(panTap.PullRawPanPositions()).y-panOffset.y) ;

				// Blending halfway toward this frame's movement leaves a smoothed velocity that
				// becomes momentum on release.
				scrollSpeed			= Mathf.Lerp(scrollSpeed, yPosition-ListTransform.position.y, 0.5f);
					
				
				Vector3 pos			= NewListPositionWithYPosition(yPosition) ;			
				ListTransform.position = pos ;
			}
			
		} else {
			
			//Do a spring back there is a current overshoot
			var yPosition			= ListTransform.position.y + scrollSpeed;
			var	pos					= NewListPositionWithYPosition(yPosition) ;
			ListTransform.position	= pos ;

			// Outside the limits the force pulls back toward the range and damping rises from 5 to
			// 12; with dt 0.02 and speed 1 in range, speed falls to 1 - 1*5*0.02 = 0.9.
			var overshootForce		= OvershootForce(yPosition) ;
			var dampener			= ((overshootForce == 0)?5:12);
			scrollSpeed				= scrollSpeed - scrollSpeed*dampener*Time.deltaTime - overshootForce*Time.deltaTime ;

		}		
	}

	/*
	 * 
	 * To be called when the user creates a new compound, by stiching, and finishing a chemical reaction
	 * 
	 */
	public void AddInventoryItem( CompoundType type, bool relayout=true )
	{
		// Insert the new item right after the existing jelly items.
		int index ;
		// Finds the first non-jelly item; if every item is a jelly item, index ends at Count and
		// the new item is appended.
		for ( index=0; index<inventoryItems.Count; index++ ) {
			if ( inventoryItems[index] as InventoryJellyItem == null ) break ;
		}
		
		InventoryJellyItem inventoryItem = InstantiateJellyItemWithType(type) ;
		inventoryItems.Insert(index, inventoryItem) ;
		
		if ( relayout )
		{
			Layout() ;
		}

		// New items take on the list's current visibility.
		inventoryItem.SetHidden(hidden) ;
	}

	public void AddInventoryItem( JObjectType type, bool relayout=true )
	{
		InventoryObjectItem inventoryItem = InstantiateObjectItemWithType(type) ;
		// Object items always go to the end, after all jelly items.
		inventoryItems.Add(inventoryItem) ;
		
		if ( relayout )
		{
			Layout() ;
		}
		
		inventoryItem.SetHidden(hidden) ;
	}

	/*
	 * 
	 * Update Patterned items will remove unnecessary patterned items, and add necessary patterned ones.
	 * 
	 * This doesnt remove any unpatterned items
	 * 
	 */
	public void UpdatePatternedItems( List<CompoundType> newPatternedItems )
	{
		//Remove previous items that are patterned, but no longer needed
		for ( var i=0; i<inventoryItems.Count; i++ )
		{
			var item = inventoryItems[i] as InventoryJellyItem ;
			bool newPatternedItemExists = false ;
			for ( int j=0; j<newPatternedItems.Count; j++ )
			{
				if ( item.GetCompoundType() == newPatternedItems[j] )
				{
					// Each match is removed from the caller's list, so what remains afterwards is
					// exactly what still has to be added, and a duplicate in the argument matches
					// only one existing item.
					newPatternedItems.RemoveAt(j) ;
					newPatternedItemExists = true ;
					break;
				}
			}
			
			if ( !newPatternedItemExists )
			{
				// Removing the selected compound also clears the selection.
				if ( GetInventory().GetCompoundType() == item.GetCompoundType() )
				{
					GetInventory().SetSelectedInventoryItem(null) ;
				}
				// The i-- keeps the loop on the element that shifts into this slot.
				inventoryItems.RemoveAt(i--) ;
				item.Deinit() ;
			}
		}
		
		//Insert new patterned items if we dont have these items (and these items are not already equipped)
		for ( int i=0; i<newPatternedItems.Count; i++ )
		{
			// relayout is false here so Layout runs once after all additions.
			AddInventoryItem(newPatternedItems[i], false) ;
		}
		
		Layout() ;
	}

	/*
	 * 
	 * Positions all inventory items based on their size
	 * 
	 */
	public void Layout()
	{
		float spacing = 0 ;
		float height = 0 ;
		foreach ( InventoryItem g in inventoryItems )
		{
			// Centres go itemHeight/2, -itemHeight/2, -3*itemHeight/2 and so on in local Y,
			// stacking items downward at local Z -2.
			g.SetLocalPosition( new Vector3(0, height+itemHeight/2, -2) );
			height -= itemHeight+spacing ; 
		}
		
		// Recalculate max
		maxListY			= Mathf.Max(minListY-height-lengthOfList, minListY); 
	}
	
	
	/*
	 * 
	 * Hide/Show the items of the list
	 * 
	 */
	private void SetHidden( bool hidden )
	{
		this.hidden = hidden ;
		Background.SetActive(!hidden) ;
		foreach ( InventoryItem inventoryItem in inventoryItems )
		{
			inventoryItem.SetHidden(hidden) ;
		}
	}
	
	private void CreatePanTap()
	{
		panTap = new PanTapGesture(touchReceiver,
		                           1.0f,
		                           delegate(TiTouch touch) { return (Vector2)UnityEngine.Camera.main.ScreenToWorldPoint(touch.Position) ; } ) ;
	}
	
	private InventoryJellyItem InstantiateJellyItemWithType(CompoundType type)
	{
		var itemGO						= Object.Instantiate(ItemPrefab) as InventoryJellyItem ;
		itemGO.Setup() ;
		itemGO.transform.rotation		= Quaternion.Euler(0, 180, 0) ;
		// Parenting to ListTransform makes items move with the list as it scrolls.
		itemGO.transform.parent			= ListTransform ;
		itemGO.transform.localPosition	= new Vector3(0.0f, 0.0f, -2.0f) ;
		
		itemGO.SetType(type) ;
		
		return itemGO ;
	}

	private InventoryObjectItem InstantiateObjectItemWithType(JObjectType type)
	{
		var itemGO						= Object.Instantiate(ItemPrefab) as InventoryObjectItem ;
		itemGO.Setup() ;
		itemGO.transform.rotation		= Quaternion.Euler(0, 180, 0) ;
		itemGO.transform.parent			= ListTransform ;
		itemGO.transform.localPosition	= new Vector3(0.0f, 0.0f, -2.0f) ;
		
		itemGO.SetType(type) ;
		
		return itemGO ;
	}
	
	private void SetupBackground()
	{
		
		var cameraHeight	= Jellies.GuiManager.GuiCamera.GetFrustum().height ;
		
		var originalSize	= RecursiveAdditions.TotalBounds(Background, true).size.y ;
		
		var origialScale		= Background.transform.localScale ;
		// Stretches the background vertically to the camera's frustum height and tiles the texture
		// by the same factor; a 2-unit background under a 10-unit camera gets Y scale 5 and five
		// vertical repeats.
		origialScale.y			= cameraHeight/originalSize ;
		Background.transform.localScale = origialScale ;

		var newPosition	= Background.transform.position ;
		newPosition.y	= 0 ;
		newPosition.z	= 4;
		Background.transform.position = newPosition ;

		Background.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(1, origialScale.y)) ;
	}

	private InventoryItem InventoryItemAtPosition( Vector2 position )
	{
		foreach ( InventoryItem inventoryItem in inventoryItems )
		{
			Bounds wb = inventoryItem.Bounds ;
			// The point is placed at the bounds' min Z so the 3D containment test depends on X and
			// Y only; the first matching item wins.
			var bworld	= Vec3.New(position,wb.min.z) ;
			if ( wb.Contains(bworld) ) {
				return inventoryItem ;
			}
		}
		
		return null ;
	}
	
	Vector3 NewListPositionWithYPosition( float yPosition )
	{
		Vector3 position = ListTransform.position ;
		position.y = yPosition ;
		return position ;
	}
	
	float Overshoot( float yPosition )
	{
		if ( yPosition > maxListY )
		{
			// Past a limit, movement is compressed logarithmically: with maxListY 10, a raw 19
			// gives 10 + 2*log10(10) = 12. The lower branch mirrors this below minListY.
			return maxListY+2*Mathf.Log10(1+(yPosition-maxListY)) ;
		} else if ( yPosition < minListY )
		{
			return minListY-2*Mathf.Log10(1-(yPosition-minListY)) ;
		}
		
		return yPosition  ;
	}
	
	float OvershootForce( float yPosition )
	{
		if ( yPosition > maxListY )
		{
			return yPosition-maxListY ;
		} else if ( yPosition < minListY )
		{
			// Negative below the range, so subtracting it in Tick pushes the speed upward, back
			// toward minListY.
			return yPosition-minListY ;
		}
		
		return 0 ;
	}
}
