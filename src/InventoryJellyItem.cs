/*
 * Shows the item's jelly as a live jelly group that follows the item and can be dragged out into
 * the game. The group is built lazily by the JellyGroupController property. Changing the type,
 * dropping the group in the game camera or destroying the item takes it out of the group manager,
 * and the next property access builds a fresh one. Deinit only flags destruction, which Tick
 * carries out once no pan is held.
 */
using UnityEngine;

public class InventoryJellyItem : InventoryItem
{
    private CompoundType type;
    private bool prepareDestroy = false;
    private JellyGroupController jellyGroupController;

    private JellyGroupController JellyGroupController 
    {
        get
        {
            // Builds the group from a pooled controller for connection 0 and the current type,
            // with OnJellyGroupRelease as its release callback, and registers it with the group
            // manager so every later access shares this one group.
            if(jellyGroupController == null)
            {
                JellyController controller = Jellies.ObjectPool.AcquireJellyController(Jelly.DataFromConnectionAndType(0, type), Vector2.zero);
                jellyGroupController = new JellyGroupController(controller, OnJellyGroupRelease, true, GetJellyGuiZ());
                jellyGroupController.View.RenderTopgrowth = false;
                jellyGroupController.AddSingleEye();
                Jellies.JellyGroupManager.AddJellyGroup(jellyGroupController);
            }
            return jellyGroupController;
        }
        set
        {
            // The replaced group is deinitialised before the field is overwritten, so it is not
            // left running.
            if(jellyGroupController != null)
                jellyGroupController.Deinit();
            jellyGroupController = value;
        }
    }

    protected override void DidUpdatePostion()
    {
        JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
    }

    public override void SetTargetScale(float scale)
    {
        base.SetTargetScale(scale);
        JellyGroupController.Scale = scale;
    }

    public override void SetHidden(bool hidden)
    {
        base.SetHidden(hidden);
        // While the group is being dragged, hiding the item must not hide the dragged jelly.
        if (Pan != null && hidden)
            return;
        JellyGroupController.SetActive(!hidden);
    }

    public void SetType(CompoundType type)
    {
        if(type != this.type) 
        {
            this.type = type;
            JellyGroupController.Deinit();
            Jellies.JellyGroupManager.RemoveJellyGroup(JellyGroupController);
            jellyGroupController = null;
        }
        JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
    }

    public CompoundType GetCompoundType()
    {
        return type;
    }

    public override PanTapGesture Pan
    {
        set
        {
            base.Pan = value;
            JellyGroupController.Pan = value;
            if(Pan != null)
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PickUpJellyFromInventory, 1, -1f);
        }
    }

    public override Vector3 PanOffsetFromPan(PanGesture pan)
    {
        GameCamera gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
        return (gameCamera.PositionFromGuiCamera(JellyGroupController.Position) - pan.PullPanStartPositions()) / gameCamera.ZoomLevel;
    }

    public override void SetPanOffset(Vector3 panOffset)
    {
        JellyGroupController.SetPanOffset(panOffset);
    }

    public override void Tick()
    {
        // Destruction waits for any drag to end, so a group still held by a pan is not torn down.
        if(prepareDestroy && pan == null)
        {
            DestroyJellyGroupController();
            GameObject.Destroy(gameObject);
            return;
        }
    
        if(!gameObject.activeInHierarchy)
            return;

        base.Tick();

        // A group that is moving is left alone, so the item does not snap it back to the slot
        // while it moves.
        if(!JellyGroupController.IsMoving())
        {
            JellyGroupController.SetGuiZ(GetJellyGuiZ());
            JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
        }
    }

    /**************/
    /* CALLBACKS  */
    /**************/

    public void OnJellyGroupRelease(JellyGroupController jellyGroupController, Vector3 gamePosition)
    {
        pan = null;
        if(JellyGroupController.InGameCamera)
        {
            Vector2 finalPosition = GridUtils.PositionToGridPosition(gamePosition);
            Jellies.JellyManager.DropJellyGroupControllerAtPosition(JellyGroupController, finalPosition, JellyAnimationFlag.APPEAR_AS_NEW, true, true);
            // After the drop the group belongs to the game, so the field is cleared and the next
            // getter access builds a replacement for the slot.
            this.jellyGroupController = null;
            // So that the next time we pick up a group the animation looks nice and we can't cheat by spamming the button
            JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject() - new Vector2(0, 2));
            // This is the callback parameter, which shadows the field. It is the released group,
            // not the replacement just built.
            Jellies.JellyGroupManager.RemoveJellyGroup(jellyGroupController);
        }
        else
            JellyGroupController.Pan = null;
        JellyGroupController.SetPositionImmediate(JellyPositionRelativeToObject());
        SetHidden(IsHidden());
    }

    /**************/
    /* MISC       */
    /**************/

    public void Deinit()
    {
        prepareDestroy = true;
        SetHidden(true);
    }

    /**************/
    /* HELPERS    */
    /**************/

    private Vector2 JellyPositionRelativeToObject()
    {
        // Offsets the position by half the collider's local size, e.g. an item at (5, 3) with size
        // (2, 1) gives (4, 2.5).
        return Vec2.New(transform.position) - (JellyGroupController.Collider.LocalBounds.size) / 2f;
    }

    private void DestroyJellyGroupController()
    {
        JellyGroupController.Deinit();
        Jellies.JellyGroupManager.RemoveJellyGroup(JellyGroupController);        
    }

    private float GetJellyGuiZ()
    {
        return transform.position.z + 0.25f;
    }
}
