/*
 * Rattles a coffee pot's lid for a second after a tap or magic trigger. This uses the same eased
 * animationSpeed as the clock, scaling a random lid tilt and bob. The lid's resting height is
 * captured in Setup.
 */
using System;
using UnityEngine;

using Math = System.Math;


public class CoffeePotObject : JObjectView
{
    public Transform Lid;
    private Vector3 LidOriginalPosition;

    float animationEndTime;
    float animationSpeed;

    
    public override void Setup()
    {
        base.Setup();

        LidOriginalPosition = Lid.transform.localPosition;
    }

    public override void OnTap()
    {
        base.OnTap();
        if (TriggerOnTap)
        {
            Anim();
        }

    }

    public override void MagicTrigger()
    {
        base.MagicTrigger();
        if (TriggerOnMagic)
        {
            Anim();
        }
    }

    void Anim()
    {
        animationEndTime = Time.time + 1;
    }

    public override void Tick()
    {
        base.Tick();

        bool isAnimating = Time.time < animationEndTime;
        animationSpeed = Mathf.Lerp(animationSpeed, (isAnimating) ? 1.0f : 0.0f, Time.deltaTime * 10);

        Lid.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f) * animationSpeed);
        float newY = UnityEngine.Random.Range(-.025f, .05f) * animationSpeed;
        // The lid's x and z are set to 0, not to their original values.
        Lid.transform.localPosition = new Vector3(0, LidOriginalPosition.y + newY, 0);
    }

}
