using UnityEngine;

public class WorldPageButton : BaseButton
{
	public override void PerformAction()
	{
		if (!this.active)
		{
			return;
		}
		// A Direction of 1 pages forward; any other value pages back.
		if (this.Direction == 1)
		{
			WorldSelect.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubWorldSelect>.Instance.NextPage, 1f, -1f);
			this.WorldGrid.IncrementPage();
		}
		else
		{
			WorldSelect.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubWorldSelect>.Instance.NextPage, 1f, -1f);
			this.WorldGrid.DecrementPage();
		}
	}

	public override void Tick()
	{
		if (this.active)
		{
			base.Tick();
		}
		else if (base.transform.localScale.x > 0.3f)
		{
			// While inactive, the scale eases toward zero each frame; once x is 0.3 or less, the
			// object is disabled below.
			base.transform.localScale = Vector3.Lerp(base.transform.localScale, Vector3.zero, 15f * Time.deltaTime);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public void SetActive(bool active, bool animated)
	{
		this.active = active;
		// An animated hide leaves the object enabled so Tick can shrink it before disabling it.
		if (animated && !active)
		{
			return;
		}
		base.gameObject.SetActive(active);
		if (animated || active)
		{
			return;
		}
		// Reached only for an instant hide, which sets the scale straight to 0.3.
		base.transform.localScale = Vector3.one * 0.3f;
	}

	public WorldGrid WorldGrid;

	public int Direction;

	private bool active = true;

	private const float MIN_SCALE = 0.3f;
}
