/*
 * Shakes a clock and sets its hands to the local time when it is tapped or hit by magic. A trigger
 * sets an end time one second ahead. Tick eases animationSpeed toward 1 while that time lies ahead
 * and toward 0 afterwards, and scales a random tilt and bob by it, so the shaking fades in and
 * out. Setup must run before Tick, because the resting position is captured there.
 */
using System;
using UnityEngine;

using Math = System.Math;


public class ClockObject : JObjectView
{
    public Transform Clock;
    public Transform HoursArm;
    public Transform MinutesArm;

    float animationEndTime;
    float animationSpeed;

    Vector3 ClockOriginalPosition;
    
    public override void Setup()
    {
        base.Setup();

        ClockOriginalPosition = Clock.transform.localPosition;
    }

    public override void OnTap()
    {
        base.OnTap();
        if (TriggerOnTap)
        {

            UpdateAngles();
            Anim();
        }

    }

    public override void MagicTrigger()
    {
        base.MagicTrigger();
        if (TriggerOnMagic)
        {

            UpdateAngles();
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
        // With a factor of deltaTime*10, at 60 fps the speed closes about a sixth of the gap each
        // frame.
        animationSpeed = Mathf.Lerp(animationSpeed, (isAnimating) ? 1.0f : 0.0f, Time.deltaTime * 10);

        Clock.transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-5f, 5f) * animationSpeed);
        float newY = UnityEngine.Random.Range(-.025f, .05f) * animationSpeed;
        // x and z are set to 0, and y is the resting height plus a random offset between -0.025
        // and 0.05.
        Clock.transform.localPosition = new Vector3(0, ClockOriginalPosition.y + newY, 0);
    }

    public void UpdateAngles()
    {
          DateTime CurTime;
          float TotalSeconds, Hours, Minutes;
          Vector3 hoursAngle, minutesAngle;
          CurTime = DateTime.Now;
          // Example: 14:30:00 gives 52200 seconds, so Hours is 14.5, becomes 2.5 and then 75
          // degrees, while Minutes is 870 % 60 = 30, then 180 degrees.
          TotalSeconds = (CurTime.Minute * 60) + (CurTime.Hour * 60 * 60) + CurTime.Second;
          Hours = TotalSeconds / 3600;
          Minutes = Mathf.Floor(TotalSeconds / 60) % 60;
          if (Hours > 12) {
            Hours -= 12;
          }
          Hours = ( Hours / 12 ) * 360;
          Minutes = (Minutes / 60) * 360;
          // Only z is replaced, and the arms keep their current x and y angles.
          hoursAngle = HoursArm.eulerAngles;
          minutesAngle = MinutesArm.eulerAngles;

          HoursArm.eulerAngles = new Vector3(hoursAngle.x, hoursAngle.y, Hours);
          MinutesArm.eulerAngles = new Vector3(minutesAngle.x, minutesAngle.y, Minutes);
    }
}
