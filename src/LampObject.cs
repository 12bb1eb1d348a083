/*
 * Shows the bulb and glow field while the toggle is on and eases the field's scale toward 1 or 0,
 * jittering each axis by up to 0.04 every frame.
 */
using UnityEngine;

public class LampObject : JObjectView
{
    public Transform Bulb;
    public Transform Field;
    
    private float glowStrength = 0.0f;
    
	public override void Tick()
	{
		base.Tick();

        bool on = rootObject.State.ToggleOn;

        Bulb.gameObject.SetActive(on);
        Field.gameObject.SetActive(on);

        glowStrength = Mathf.Lerp(glowStrength, on ? 1.0f : 0.0f, Time.deltaTime * 10);

        Field.localScale = new Vector3(glowStrength + rand(), glowStrength + rand(), 1);
	}

    private float rand()
    {
        return Random.Range(-0.04f, 0.04f);
    }
}
