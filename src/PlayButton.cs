/*
 * Drives a play button in world space: each frame it eases the button's scale and, when tapped,
 * starts play. Init finds the sphere collider, and Setup wraps it in a touch receiver and a button
 * gesture that Tick polls for press and release. The hidden flag switches Tick between input
 * handling and shrinking toward zero. The rest scale starts at zero, so SetScale must be called
 * before the button can grow to a visible size.
 */
using UnityEngine;

public class PlayButton : SingleMasterBehaviour<PlayButton>
{
    private SphereCollider colli;
    private TouchReceiver touchReceiver;
    private ButtonGesture button;

    private bool hidden;

    private Vector3 originalScale;
    private Renderer render;

    public override void Init()
    {
        InitComponent(ref colli);
    }

    public override void Setup()
    {
        touchReceiver = new TouchReceiver(TouchPriority.WORLD, touch => touch.HitTest(colli, null));
        button = new ButtonGesture(touchReceiver);
        render = this.GetComponentInChildren<Renderer>();
    }

    public override void Tick()
    {
        if (!hidden)
        {
            // While the parental lock is visible, the button only eases back to its rest scale and
            // the gesture is not polled, so taps have no effect.
            if (ParentalLock.visible)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, originalScale, 10*Time.deltaTime);
                return;
            }

            // While pressed, the button eases toward 1.2 times its rest scale; with a rest scale
            // of 1 the target becomes 1.2.
            transform.localScale = Vector3.Lerp(transform.localScale,
                button.PullIsPressed() ? 1.2f*originalScale : originalScale, 10*Time.deltaTime);

            if (button.PullReleased())
            {
                float soundLength = 0;
                var effectPlayed = WorldSelect.Audio.PlayEffect(JelliesAudioHubWorldSelect.Instance.PlayButton);
                if (effectPlayed != null)
                {
                    soundLength = effectPlayed.Source.clip.length;
                }

                // With no saved worlds, a new world is entered at once and is given the effect's
                // clip length, or 0 if no effect played; otherwise control moves to world
                // selection.
                if (DataManager.ListWorlds().Count == 0)
                    WorldSelect.EnterNewWorld(soundLength);
                else
                    WorldSelect.Instance.Controller.GotoWorldSelect();
            }
        }
        else
        {
            // A hidden button ignores input and shrinks toward zero at twice the normal easing
            // rate.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 20*Time.deltaTime);
        }

        // The threshold uses absolute x scale, so the renderer switches off once x drops to 0.6 or
        // below, for example partway through shrinking while hidden.
        render.enabled = transform.localScale.x > 0.6f;
    }

    public void SetScale(Vector3 _scale)
    {
        originalScale = _scale;
    }

    public void Hide()
    {
        if (hidden) return;
        hidden = true;
    }

    public void Show()
    {
        if (!hidden) return;
        hidden = false;
    }
}
