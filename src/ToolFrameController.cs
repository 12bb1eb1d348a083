/*
 * Animates a tool frame in and out by scale and swaps its inner material between paint and delete
 * looks. Setup clones the outer frame's material and the two supplied materials, assigns them, and
 * starts at a 5% larger hidden scale. Tick eases the scale toward the visible or hidden size and,
 * while shown, scrolls the inner frame's texture offset. The two Set methods swap the inner
 * material and tint the outer frame.
 */
using UnityEngine;

public class ToolFrameController : MasterBehaviour
{
  public Transform InnerFrame;
  public Transform OuterFrame;
  public GuiPositioner Positioner;

  public Material PaintMaterial;
  public Material DeleteMaterial;

  private Material paintMaterial;
  private Material deleteMaterial;
  private Material outerFrameMaterial;
  private int _TilingAndOffset;
    private int _Color;

  private Vector3 orgScale;
  private Vector3 hideScale;
  private bool hidden = true;

  public override void Init()
  {
    InitSubComponent<GuiPositioner>(ref Positioner);
  }

  public override void Setup()
  {
    // The clones let tinting and offsets change without touching the source materials.
    outerFrameMaterial = new Material(OuterFrame.GetComponent<Renderer>().material);
    paintMaterial = new Material(PaintMaterial);
    deleteMaterial = new Material(DeleteMaterial);
    _TilingAndOffset = Shader.PropertyToID("_TilingAndOffset");
    _Color = Shader.PropertyToID("_Color");

    orgScale = transform.localScale;
    hideScale = orgScale * 1.05f;
    transform.localScale = hideScale;

    OuterFrame.GetComponent<Renderer>().material = outerFrameMaterial;
    InnerFrame.GetComponent<Renderer>().material = paintMaterial;
  }

  public override void Tick()
  {
    Vector3 scale = transform.localScale;
    scale = Vector3.Lerp(scale, hidden ? hideScale : orgScale, 20f * Time.deltaTime);
    transform.localScale = scale;

    if (!hidden) {
      // The offset cycles from 1 down to 0 every 1.25 s: at Time.time 1, Repeat(-0.8, 1) gives
      // 0.2.
      float offsetX = Mathf.Repeat(Time.time * -0.8f, 1.0f);
      InnerFrame.GetComponent<Renderer>().material.SetVector(_TilingAndOffset,
          new Vector4(1.0f, 1.0f, offsetX, offsetX));
    }
  }

  /// <summary>
  /// Needs Setup to have run first, since the clones and property ids are created there.
  /// </summary>
  public void SetPaintMaterial(Color frameColor)
  {
    InnerFrame.GetComponent<Renderer>().material = paintMaterial;
    outerFrameMaterial.SetColor(_Color, frameColor);
  }

  public void SetDeleteMaterial(Color frameColor)
  {
    InnerFrame.GetComponent<Renderer>().material = deleteMaterial;
    outerFrameMaterial.SetColor(_Color, frameColor);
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
