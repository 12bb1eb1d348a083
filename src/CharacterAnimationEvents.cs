/*
 * Relays animation events to the character controller, so sounds and the skip-walk landed state
 * follow the animation's timing. Most handlers play one sound, the skip-walk pair toggles a landed
 * flag, and two handlers do nothing.
 */
using UnityEngine;

public class CharacterAnimationEvents : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before any event fires, because every non-empty handler calls into it.
    /// </summary>
    public JCharacterController characterController;

    public void OnLeftFootStep()
    {
        characterController.PlayFootstepSound();
    }

    public void OnRightFootStep()
    {
        characterController.PlayFootstepSound();
    }

    public void OnJump()
    {

    }

    public void OnStickySplash()
    {
        characterController.PlayStickySplash();
    }

    public void OnSkipWalkJump()
    {
        // The skip-walk jump clears the landed flag, and OnSkipWalkLand sets it again.
        characterController.SetSkipWalkLanded(false);
    }

    public void OnSkipWalkLand()
    {
        characterController.SetSkipWalkLanded(true);
    }

    public void OnClimbingHandGrab()
    {
        characterController.PlayClimbingHandGrabSound();
    }

    public void OnClimbObjectFoot()
    {
        characterController.PlayClimbObjectFootSound();
    }

    public void OnClimbObjectHand()
    {
        characterController.PlayClimbObjectHandSound();
    }

    public void OnArmFlapping()
    {
        characterController.PlayArmFlapSound();
    }

    public void OnStartGreeting()
    {
        characterController.PlayGreetingSound();
    }

    public void OnOpenMouth()
    {
        characterController.PlayOpenMouthSound();
    }

    public void OnSwimStrokeBubbles()
    {
    }
}
