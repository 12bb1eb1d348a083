/*
 * Polls Escape and Menu key releases in Tick and raises them as Back and Options events to
 * subscribers; the other overridden and display methods do nothing.
 */
using UnityEngine;

public class HardwareButtons : SingleMasterBehaviour<HardwareButtons> {

	public enum HardwareButton { Back, Options };

	public delegate void HardwareButtonCallback(HardwareButton buttonType);
	public event HardwareButtonCallback OnHardwareButtonClick;

	public override void Init() {
	}

	public override void Setup() {
	}

	public void SetScale(Vector3 _scale) {
	}

	public void Hide() {
	}

	public void Show() {
	}

	public override void Tick() {
		// GetKeyUp is true only on the release frame, so each press raises one event; the null
		// check skips raising when no handler is attached.
		if (Input.GetKeyUp(KeyCode.Escape) && OnHardwareButtonClick != null) {
			OnHardwareButtonClick(HardwareButton.Back);
		}

		if (Input.GetKeyUp(KeyCode.Menu) && OnHardwareButtonClick != null) {
			OnHardwareButtonClick(HardwareButton.Options);
		}
	}
}
