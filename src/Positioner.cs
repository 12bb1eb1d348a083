/*
 * A master behaviour whose Init only initializes its GuiPositioner subcomponent.
 */
using UnityEngine;

public class Positioner : MasterBehaviour {

	public GuiPositioner positioner;
	
	public override void Init() {
        InitSubComponent(ref positioner);
	}
}
