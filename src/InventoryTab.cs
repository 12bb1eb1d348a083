/*
 * A tab that owns an InventoryList and forwards setup to it. It shows selection by activating the
 * list, hiding a shadow and changing the icon's alpha, and each frame eases sideways toward a
 * resting X that depends on selection. PreInventorySetup must run before SetSelected or SetHeight,
 * since it caches the heights and icon material they read.
 */
using UnityEngine;

public class InventoryTab : MasterBehaviour
{
    public InventoryList List;
    public InventoryCategory InventoryCategory;
    public GameObject Shadow ;
    public GameObject StretchingBackground ;
    public GameObject Bottom;
	public GameObject Icon ;
    
    private const float UNSELECTED_ALPHA = 0.2f ;
	
	private Material iconMaterial ;
	
	private float bottomHeight ;
	private float originalBackgroundHeight ;
	
	private bool selected ;
	

	public Rect GetBounds()
	{
		Bounds b = RecursiveAdditions.TotalBounds(gameObject, true) ;
		Rect r = new Rect(b.min, b.size);
		return r ;
	}
	
	public void PreInventorySetup( Inventory inventory )
	{
        if (List != null)
        {
            List.PreInventorySetup(inventory);
        }
        
		
		bottomHeight = RecursiveAdditions.TotalBounds(Bottom, true).size.y ;
		originalBackgroundHeight = RecursiveAdditions.TotalBounds(StretchingBackground, true).size.y ;
		iconMaterial = Icon.GetComponent<Renderer>().material ;
		
		SetSelected(false) ;
	}
	
	public void SetSelected( bool selected )
	{
		List.SetActive(selected, true) ;
        Shadow.SetActive(!selected);
		this.selected = selected ;
		
		// Unselected tabs draw the icon at 20% alpha through the material's _Alpha property.
		float alpha = selected?1:UNSELECTED_ALPHA ;
		iconMaterial.SetFloat("_Alpha", alpha) ;
	}
	
	public void SetHeight( float height )
    {
		// Height left for the stretching part after the fixed bottom piece; with height 5, bottom
		// 1 and original background 2, scale is 2, Bottom sits at -4 and Icon at -2.5.
		float fixedHeight = height - bottomHeight ;
		float fixedScale = fixedHeight / originalBackgroundHeight ;
		StretchingBackground.transform.localScale = new Vector3(1, fixedScale, 1) ;
		
		StretchingBackground.transform.localPosition = Vec3.NewSetY(StretchingBackground.transform.localPosition, 0.0f) ;
		Shadow.transform.localPosition = Vec3.NewSetY(Shadow.transform.localPosition, 0.0f) ;
		Icon.transform.localPosition = Vec3.NewSetY(Icon.transform.localPosition, -height/2.0f) ;
		Bottom.transform.localPosition = Vec3.NewSetY(Bottom.transform.localPosition, -fixedHeight) ;
	}
	
	// Animates showing the selected tab start position
	public override void Tick()
	{
		Vector3 pos = transform.localPosition ;
		
		float desiredX = selected?0.0f:-0.15f ;
		
		if ( !Mathf.Approximately(desiredX, pos.x) )
		{
			// Moves a fraction deltaTime*7 of the remaining distance each frame, so the slide
			// slows as it nears desiredX.
			pos.x = Mathf.Lerp(pos.x, desiredX, Time.deltaTime*7) ;
			transform.localPosition = pos ;
		}
		
	}
}
