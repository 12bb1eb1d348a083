/*
 * Raises or lowers a flag to follow the object's toggle, easing flagPos toward 1 when on and 0
 * when off and turning it into a height drop through FlagAnimCurve.
 */
using UnityEngine;

public class FlagObject : JObjectView
{
    public Transform Flag;
    public AnimationCurve FlagAnimCurve;
    
    private float flagPos;
    private float flagOffset;
    
    public override void Setup()
    {
        base.Setup();
        // Starting at 1 means a flag that begins off is seen lowering from the on height.
        flagPos = 1.0f;
        flagOffset = Flag.transform.localPosition.y;
    }
    
    public override void Tick()
    {
        base.Tick();
        
        bool on = rootObject.State.ToggleOn;

        flagPos = Mathf.Lerp(flagPos, on ? 1.0f : 0.0f, Time.deltaTime * 10);

        Flag.transform.localPosition = new Vector3(
          Flag.transform.localPosition.x,
          flagOffset - FlagAnimCurve.Evaluate(flagPos),
          Flag.transform.localPosition.z);
    }
}
