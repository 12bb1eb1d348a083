/*
 * Shows the item's object as a JObject whose view can be dragged from the GUI into the game. The
 * object is created lazily, and it is recreated when the type changes or when a dragged one is
 * released in the game camera. Tick and the release callback keep its collider aligned to the
 * item's transform whenever the view is not moving.
 */
using UnityEngine;
using System;

public class InventoryObjectItem : InventoryItem
{
    public JObjectType Type;
    private JObject jObject;

    public JObject JObject
    {
        get
        {
            if(jObject == null)
                CreateNewObject();
            return jObject;
        }
    }
    
    public void SetType(JObjectType type)
    {
        // The same type returns early, keeping the current object and its view.
        if(type == Type)
            return;

        Type = type;
    
        // Unload the current object
        if(jObject != null)
            jObject.UnloadView();

        CreateNewObject();
    }

    private void CreateNewObject()
    {
        jObject = null;
        jObject = new JObject(Jellies.JObjects.BlueprintForType(Type), true);
        jObject.LoadView();
        jObject.CurrentView.OnRelease = OnObjectRelease;
        jObject.GuiZPos = transform.position.z;
        // Shifts left by half the blueprint width and down by the collider's local center y, e.g.
        // width 2 and center y 0.5 at (3, 4) gives (2, 3.5).
        Vector3 offset = new Vector3(JObject.Blueprint.Size.x / 2f, JObject.Collider.LocalBounds.center.y, 0f);
        jObject.Collider.Position = (Vector2)(transform.position - offset);
        // Starts at a tiny scale; Tick applies targetScale once the view is not moving.
        jObject.CurrentView.SetScale(0.01f);
    }

    public override void SetHidden(bool hidden)
    {
        base.SetHidden(hidden);
        if (Pan != null && hidden)
            return;
        if (jObject != null && jObject.CurrentView != null)
            jObject.CurrentView.gameObject.SetActive(!hidden);
    }

    public override PanTapGesture Pan
    {
        set
        {
            base.Pan = value;
            if(value != null)
            {
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PickUpItemFromInventory, 1, -1f);
                // The pan is handed to the view's input so the view follows the drag, and a null
                // pan releases it.
                jObject.CurrentView.Input.TakePan(pan);
            } else {
                jObject.CurrentView.Input.ReleasePan();
            }
        }
    }

    public override Vector3 PanOffsetFromPan(PanGesture pan)
    {
        GameCamera gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
        return (gameCamera.PositionFromGuiCamera(JObject.Collider.Bounds.center) - pan.PullPanStartPositions()) / gameCamera.ZoomLevel;
    }

    public override void SetPanOffset(Vector3 panOffset)
    {
        // The offset is negated before it reaches the view's input.
        jObject.CurrentView.Input.PanOffset = -panOffset;
    }

    public override void Tick()
    {
        if(!gameObject.activeInHierarchy)
            return;

        base.Tick();

        if(JObject.CurrentView == null || !JObject.CurrentView.IsMoving())
        {
            if(JObject.CurrentView != null)
                JObject.CurrentView.SetScale(targetScale);
            Vector3 offset = new Vector3(JObject.Blueprint.Size.x / 2f, JObject.Collider.LocalBounds.center.y, 0f);
            JObject.Collider.Position = (Vector2)(transform.position - offset);
        }
    }

    public void OnObjectRelease(JObjectView objectView)
    {
        Pan = null;
        if(objectView.InGameCamera)
        {
            // Reset so we get a new object
            CreateNewObject();
        }
        // Realigns the collider to the item and reapplies the hidden state, whether or not a new
        // object was made.
        Vector3 offset = new Vector3(JObject.Blueprint.Size.x / 2f, JObject.Collider.LocalBounds.center.y, 0f);
        JObject.Collider.Position = (Vector2)(transform.position - offset);
        SetHidden(IsHidden());
    }
}
