using UnityEngine;

/// <summary>
/// A saved world in the world grid: it shows the world's screenshot and opens the world, or in
/// delete mode shows its delete control and deletes the world.
/// </summary>
public class WorldGridCell : GridCell, IReusable
{
	public Renderer ScreenshotRenderer;
	public GameObject DeleteControl;

	[HideInInspector]
	public WorldGrid WorldGrid;

	WorldMetadata data;
	bool screenshotShown;
	bool deleteMode;

	public WorldMetadata Data
	{
		get { return data; }
		set
		{
			data = value;
			screenshotShown = false;
		}
	}

	public void LoadScreenshot()
	{
		if (!screenshotShown && data.Screenshot != null)
		{
			ScreenshotRenderer.material.mainTexture = data.Screenshot;
			screenshotShown = true;
		}
	}

	public override void SetDeleteMode(bool deleteMode)
	{
		this.deleteMode = deleteMode;
		DeleteControl.SetActive(deleteMode);
	}

	public override void PerformAction()
	{
		if (deleteMode)
		{
			WorldGrid.DeleteCell(this);
			return;
		}
		float soundDuration = 0;
		SASource source = WorldSelect.Audio.PlayEffect(JelliesAudioHubWorldSelect.Instance.SelectWorld, 1, -1);
		if (source != null)
		{
			soundDuration = source.Source.clip.length;
		}
		GameState.PrepareLoadWorld(data.Id);
		WorldSelect.Instance.Controller.GotoGame(soundDuration);
	}

	public void PrepareForReuse()
	{
		Data = null;
		Selected = false;
		newlyLoaded = true;
	}
}
