/*
 * Toolbar button that opens and closes the inventory panel. It animates a flip button and a plus
 * icon in two timed phases, then shows the currently chosen jelly or object icon. Tick polls the
 * button and drives the animation from selectionChangedTime. SetInventoryOpen records the start
 * and target poses for each change. FinishAnimation runs any completion passed to
 * CloseWithCompletion once the animation time has passed.
 */
using UnityEngine;

public class InventoryToggleItem : GuiItem
{
    protected PanGesture button;
	private const float FLIP_DURATION = 0.22f;
    private const float SCALE_DURATION = 0.11f;
	
	/// <summary>
	/// Equals FLIP_DURATION plus SCALE_DURATION, so completion waits for both phases.
	/// </summary>
	private const float INVENTORY_ANIMATION_DURATION = 0.32999998f;

	public Transform PlusTransform;
	public Transform FlipButtonTransform;
	
	public GameObject SelectionMissingIcon;

    public GameObject BackgroundPlate_Object;
    public GameObject BackgroundPlate_Block;

	public InventoryJellyItem JellyItem;
	public InventoryObjectItem ObjectItem;

	InventoryItem SelectedIcon;

	float selectionChangedTime;

	Quaternion targetRotation;
	Quaternion startRotation;

    System.Action deselectCompletion;
    bool animatingInventory;

    float targetScale = 1f;
    float startScale;

    bool inventoryOpen;

    public Inventory GetInventory()
    {
        return Toolbar.Inventory;
    }

	public override void Tick()
	{
		base.Tick();
		
		if (button.PullPressed())
		{
			if (inventoryOpen)
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.CloseInventory, 1f);
			else 
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.OpenInventory, 1f);
			bool newState = !inventoryOpen;
			SetInventoryOpen(newState);
			Toolbar.SelectItem(this);
		}

		// Opening shrinks the plus icon over 0.11 s, then flips the button over 0.22 s. Closing
		// flips first, then grows the icon. Lerp clamps its factor, so a negative phase time holds
		// the start pose.
		float flipTime = Time.time - selectionChangedTime - (inventoryOpen ? SCALE_DURATION : 0);
		float scaleTime = Time.time - selectionChangedTime - (inventoryOpen ? 0 : FLIP_DURATION);

        FlipButtonTransform.rotation = Quaternion.Lerp(startRotation, targetRotation, flipTime / FLIP_DURATION);
		float targetScale = Mathf.Lerp(startScale, this.targetScale, scaleTime / SCALE_DURATION);
		PlusTransform.localScale = Vector3.one * targetScale;
		SelectionMissingIcon.transform.localScale = Vector3.one * targetScale;

		if (SelectedIcon != null)
		{
			// While open, the selected icon shows only during the shrink phase. While closed, it
			// stays hidden until the flip finishes, then scales up with the plus icon.
			SelectedIcon.SetHidden((inventoryOpen && (scaleTime < 0 || scaleTime > SCALE_DURATION)) || (!inventoryOpen && flipTime <= FLIP_DURATION));
			if (!SelectedIcon.IsHidden())
				SelectedIcon.SetTargetScale(targetScale);
		}

		if (animatingInventory && Time.time - selectionChangedTime > INVENTORY_ANIMATION_DURATION)
		{
			FinishAnimation();
		}
	}

    void FinishAnimation()
    {
        animatingInventory = false;
        if (deselectCompletion != null)
        {
            deselectCompletion();
            deselectCompletion = null;
        }
    }

	private void SetSelectedIcon(InventoryItem icon)
	{
		SelectionMissingIcon.SetActive(icon == null);
		if (SelectedIcon != null)
		    SelectedIcon.SetHidden(true);
		SelectedIcon = icon;
	}

	private void UpdateSelectedIcon()
	{
		InventoryItem icon = null;

		CompoundType compoundType = GetInventory().GetCompoundType();
		if (compoundType != CompoundType.None)
		{
			JellyItem.SetType(compoundType);
			icon = JellyItem;
		}

		JObjectType objectType = GetInventory().GetObjectType();
		// If both a compound type and an object type are set, the object icon replaces the jelly
		// icon.
		if (objectType != JObjectType.None)
		{
			ObjectItem.SetType(objectType);
			icon = ObjectItem;
		}

		SetSelectedIcon(icon);
		if (icon != null)
		{
			Vector3 selPos = this.transform.position;
			icon.transform.position = selPos;
		}

        // Exactly one background plate is shown: the object plate when an object type is set,
        // otherwise the block plate.
        BackgroundPlate_Object.SetActive(objectType != JObjectType.None);
        BackgroundPlate_Block.SetActive(objectType == JObjectType.None);
	}

	public void SetInventoryOpen(bool open)
    {
        // Repeating the current state returns early, so the animation and the character-bar shift
        // do not restart.
        if (open == inventoryOpen)
            return;
        
        inventoryOpen = open;
        GetInventory().SetActive(open, false);
        Jellies.GuiManager.ShiftCharacterBar(open);

		selectionChangedTime = Time.time;
		startRotation = FlipButtonTransform.rotation;
		// Identity means open and 180° about y means closed; Setup starts the button in the closed
		// pose.
		targetRotation = open ? Quaternion.identity : Quaternion.Euler(0.0f, 180f, 0);
		startScale = PlusTransform.localScale.x;
		targetScale = open ? 0f : 1f;

		animatingInventory = true;
		
        // The selected icon is refreshed only on close, which is when it becomes visible.
        if (!open)
			UpdateSelectedIcon();
    }

    public override bool Selected
    {
        set
        {
            base.Selected = value;
            if (!value)
                SetInventoryOpen(false);
        }
    }

	public override void CloseWithCompletion(System.Action completion)
	{
		SetInventoryOpen(false);
        deselectCompletion = completion;
        // If the inventory was already closed and no animation is running, the completion runs at
        // once; otherwise Tick runs it after the animation time.
        if (!animatingInventory)
            FinishAnimation();
	}

    public override void Setup()
	{
		base.Setup();
		button = new PanGesture(touchReceiver, touch => touch.Position);
	    startRotation = targetRotation = Quaternion.Euler(0.0f, 180f, 0);
	    startScale = targetScale = 1f;
		
		JellyItem.SetHidden(true);
		ObjectItem.SetHidden(true);
	}

	public override CompoundType GetCompoundType()
	{
		return GetInventory().GetCompoundType();
	}

	public override JObjectType GetObjectType()
	{
		return GetInventory().GetObjectType();
	}

	public void PlayNewItemEffect()
	{
		Jellies.Particles.FireEffect(ref Jellies.Particles.NewInventoryItem, transform.position);
	}
}
