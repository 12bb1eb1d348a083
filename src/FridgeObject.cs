/*
 * Swings the fridge door open and lights the interior while the toggle is on, easing doorPos
 * toward 1 or 0 and flickering the light every frame.
 */
using UnityEngine;

public class FridgeObject : JObjectView
{
    public Transform Door;
    public Transform FridgeLight;
    public AnimationCurve DoorOpenCurve;
    
    private float doorPos = 0;
    private Material flMaterial;
    
    public override void Setup()
    {
        base.Setup();
        flMaterial = FridgeLight.GetComponent<Renderer>().material;
    }

    public override void Tick() {
        base.Tick();
        bool on = rootObject.State.ToggleOn;

        FridgeLight.gameObject.SetActive(on);
        float r = Random.Range(0f, 1f);
        // About a quarter of frames pick alpha r*2, between 0 and 0.5; the rest use 0.66.
        flMaterial.SetFloat("_Alpha", r < 0.25 ? (r * 2) : 0.66f);

        doorPos = Mathf.Lerp(doorPos, on ? 1.0f : 0.0f, Time.deltaTime * 10);
        Door.transform.eulerAngles = new Vector3(0, -180 + DoorOpenCurve.Evaluate(doorPos) * 90, 0);
        Door.transform.localScale = new Vector3(1.0f - doorPos * 0.8f, 1.0f, 1.0f);
    }
}
