/*
 * Serves as a door that moves the player between the current realm and the other one. Tapping or
 * the popup button switches realms unless the door is off camera or moving. When leaving the
 * outdoor realm, it first clears base jellies around the door in the other realm. Tick shows a
 * pooled popup once a character has overlapped the door for over 0.12 s, and hides it otherwise.
 * Tick also swings the door open once a switch has started.
 */
using UnityEngine;

public class DoorObject : JObjectView
{    

    public int RoomSize = 2;

    public Transform Door;

    DoorPopup popup;
    Vector3 doorOrgRot;

    bool openingDoor;
    float popupTimer;
    bool isDeleted;

    CharacterRealmTeleporter characterRealmTeleporter = new CharacterRealmTeleporter();
    
    public override void Setup()
    {
        base.Setup();
        doorOrgRot = Door.eulerAngles;
        openingDoor = false;
    }

    public override void OnTap()
    {

        SwitchRealm();
    }

    private void SwitchRealm()
    {
        if(!rootObject.InGameCamera || IsMoving())
        {
            return;
        }

        var otherRealm = Jellies.CurrentWorld.GetNotCurrentRealm();

        if(Jellies.CurrentWorld.CurrentRealm == Jellies.CurrentWorld.OutdoorRealm)
        {
            // clear area around door
            for(int y = 0;y<RoomSize + 2;++y)
            {
                // Rows run from the door's Y to RoomSize+1 above it, and columns from X-RoomSize
                // to X+RoomSize. With RoomSize 2 this covers 4 rows of 5 cells.
                int jy = rootObject.GridPosition.Y + y;
                
                for(int xi = 0;xi <= RoomSize*2; ++xi)
                {
                    int jx = rootObject.GridPosition.X + (xi - RoomSize);
                    var p = new Vector2(jx, jy);
                    Jelly jelly = otherRealm.JellyManager.JellyAtPosition(p);
                    // Only jellies of the inside-base compound type are removed, and other jellies
                    // in the area stay.
                    if(jelly != null && jelly.CompoundType == Section.InsideBaseJellyCompundType)
                    {
                        otherRealm.JellyManager.RemoveJellyAtPosition(p, JellyAnimationFlag.REMOVE_AS_PICKED_UP, false);
                    }
                }
            }
            
        }


        // Nothing shown here sets openingDoor back to false except Setup.
        openingDoor = true;
        Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.DoorOpens, 1, -1);
        // The delegate resets the reused teleporter with the target realm and position. It then
        // hands every character collider overlapping the door's bounds to it.
        RootBehaviour<Jellies>.Instance.SwitchRealm(this, rootObject.Collider.Position + Vector2.up - Vector2.left *rootObject.Collider.LocalBounds.width/2, delegate
              {
                  characterRealmTeleporter.Reset(otherRealm.Id, rootObject.Collider.Position + Vec2.New(offset));
                  Jellies.CollisionSystem.VisitCollidersWithinRect(rootObject.Collider.Bounds, CollisionLayer.Characters, characterRealmTeleporter);
              },
              null);
    }

    public void OnButtonPressed()
    {
        if(!rootObject.InGameCamera)
        {
            return;
        }

        SwitchRealm();
    }

    /// <summary>
    /// Marks the door deleted so Tick does nothing more, and returns any popup to the pool.
    /// </summary>
    public override void OnDeleteObject()
    {
        isDeleted = true;
        HidePopup();
    }

    public override void Tick()
    {
        base.Tick();

        if(isDeleted)
            return;

        // Off camera the timer restarts, and this early return skips the hide branch below.
        if(!rootObject.InGameCamera )
        {
            //reset timer
            popupTimer = 0;
            return;
        }
        
        
        // The timer only grows while the door is idle and a character overlaps it. The popup null
        // check keeps a second popup from being acquired.
        if (!(IsMoving() || openingDoor)
            && Jellies.CollisionSystem.HitTest(rootObject.Collider.Bounds, CollisionLayer.Characters))
        {
            popupTimer += Time.deltaTime;
            
            
            if (popup == null && popupTimer > .12f)
            {

                popup = Jellies.ObjectPool.doorPopupPool.AcquireReusable() as DoorPopup;
                popup.Show(this, transform.position + new Vector3 (0 , 2 , 0));

            }
        }
        else
        {
            // hide popup
            HidePopup();

            //reset timer
            popupTimer = 0;
        }

        if (openingDoor)
        {
            var rot = Door.eulerAngles;
            // The door eases the short way round toward 90 degrees below its starting yaw, closing a
            // share of the remaining gap each frame.
            rot.y = Mathf.LerpAngle(rot.y, doorOrgRot.y - 90, 4 * Time.deltaTime);
            Door.eulerAngles = rot;

             
        }
    }


    void HidePopup()
    {
        // Does nothing when no popup is shown.
        if (popup == null) return;

        popup.Hide();

        Jellies.ObjectPool.doorPopupPool.ReleaseReusable(popup);

        // Cleared so Tick can acquire a new popup the next time a character lingers.
        popup = null;
    }
    
       
    /// <summary>
    /// Collision visitor that moves each visited character into the stored realm and places it at
    /// the stored position.
    /// </summary>
    class CharacterRealmTeleporter : CollisionSystem.IColliderVisitor
    {
        Vector2 teleportPosition;
        int otherRealmId;
        
        public void Reset(int otherRealmId, Vector2 teleportPosition)
        {
            this.otherRealmId = otherRealmId;
            this.teleportPosition = teleportPosition;
        }
        
        public void Visit(ICollider collider)
        {
            // Colliders whose owner is not a JCharacterController are skipped.
            var character = collider.Owner as JCharacterController;
            if (character != null)
            {
                character.MoveToRealm(otherRealmId);
                character.Collider.Position = teleportPosition;
            }
        }
    }
}
