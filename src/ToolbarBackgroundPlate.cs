/*
 * Passes its HideLerp field to InitSubComponent during Init and adds nothing else.
 */
using UnityEngine;

public class ToolbarBackgroundPlate : MasterBehaviour
{
  [HideInInspector]
  public HideLerp HideLerp;

  public override void Init()
  {
    InitSubComponent<HideLerp>(ref HideLerp);
  }
}
