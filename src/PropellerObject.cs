/*
 * Spins a blade transform at up to three turns per second while the toggle is on, and runs the
 * blow particles only while it is on.
 */
using UnityEngine;

public class PropellerObject : JObjectView
{
    private const float REVOLUTIONS_PER_SECOND = 3f;
    public Transform Spinner;
    public Vector3 SpinDirection;
    public ParticleSystem BlowEffect;

    private float spinSpeed = 0.0f;
    private float angle = 0;

    public override void Tick()
    {
        base.Tick();

        bool on = rootObject.State.ToggleOn;

        // The lerp factor is just deltaTime, so the spin ramps up and coasts down gradually; at 60
        // fps each frame closes about 1/60 of the gap to 1080 degrees per second.
        spinSpeed = Mathf.Lerp(spinSpeed, on ? 360 * REVOLUTIONS_PER_SECOND : 0.0f, Time.deltaTime);
        angle += (spinSpeed * Time.deltaTime);
        if (angle > 360)
        {
            // Whole turns are removed, so 725 becomes 5.
            angle -= (int)(angle / 360f) * 360;
        }

        Spinner.transform.localRotation = Quaternion.AngleAxis(angle, SpinDirection);
        
        if (BlowEffect != null)
        {
            if (BlowEffect.isPlaying && !on)
            {
                BlowEffect.Stop();
            }
            
            if (!BlowEffect.isPlaying)
            {
                if (on) BlowEffect.Play();
            }
        }
    }

}
