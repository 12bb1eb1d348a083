/*
 * Animates a four-sided frame in and out by scale and tints all its sides together. LateSetup
 * clones the top side's material and assigns that one clone to every side, so SetFrameColor
 * recolours them at once. Tick eases the scale each frame toward the original scale or a 20%
 * larger hidden scale, chosen by Show and Hide.
 */
using UnityEngine;

public class PhotoFrameController : MasterBehaviour
{
  public Transform TopFrame;
  public Transform BottomFrame;
  public Transform LeftFrame;
  public Transform RightFrame;

  private Material frameMaterial;
  private int _Color;

  private Vector3 orgScale;
  private Vector3 hideScale;
  private bool hidden = true;

  public override void LateSetup()
  {
    frameMaterial = new Material(TopFrame.GetComponent<Renderer>().material);
    _Color = Shader.PropertyToID("_Color");

    orgScale = transform.localScale;
    hideScale = orgScale * 1.2f;
    if (hidden)
      transform.localScale = hideScale;

    TopFrame.GetComponent<Renderer>().material = frameMaterial;
    BottomFrame.GetComponent<Renderer>().material = frameMaterial;
    LeftFrame.GetComponent<Renderer>().material = frameMaterial;
    RightFrame.GetComponent<Renderer>().material = frameMaterial;
  }

  public override void Tick()
  {
    Vector3 scale = transform.localScale;
    // The rate is 20 per second times deltaTime, so at 60 fps each frame closes about a third of
    // the remaining gap.
    scale = Vector3.Lerp(scale, hidden ? hideScale : orgScale, 20f * Time.deltaTime);
    transform.localScale = scale;
  }

  public void SetFrameColor(Color frameColor)
  {
    frameMaterial.SetColor(_Color, frameColor);
  }


  public void Show()
  {
    hidden = false;
  }

  public void Hide()
  {
    hidden = true;
  }
}
