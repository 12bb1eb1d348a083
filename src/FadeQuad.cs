using UnityEngine;

/// <summary>
/// A quad over the whole screen that fades the scene in from, or out to, white or the loading
/// screen's colour. The fades that are waited for give their length. A fade in is animated when
/// asked, a fade out unless asked to be immediate.
/// </summary>
public class FadeQuad : SingleMasterBehaviour<FadeQuad>
{
	public float FadeInDuration = 0.5f;
	public float FadeOutDuration = 0.5f;
	public Color LoadingColor = Color.black;

	Renderer quad;
	Color color;
	float fromAlpha;
	float toAlpha;
	float startTime;
	float duration;

	public override void Init()
	{
		InitComponent(ref quad);
	}

	public float FadeInWhite(bool animated)
	{
		return Fade(Color.white, 1f, 0f, animated ? FadeInDuration : 0f);
	}

	public float FadeOutWhite(bool immediate)
	{
		return Fade(Color.white, 0f, 1f, immediate ? 0f : FadeOutDuration);
	}

	public void FadeInLoading(bool animated)
	{
		Fade(LoadingColor, 1f, 0f, animated ? FadeInDuration : 0f);
	}

	public void FadeOutLoading(bool immediate)
	{
		Fade(LoadingColor, 0f, 1f, immediate ? 0f : FadeOutDuration);
	}

	float Fade(Color color, float from, float to, float duration)
	{
		this.color = color;
		fromAlpha = from;
		toAlpha = to;
		startTime = Time.time;
		this.duration = duration;
		Tick();
		return duration;
	}

	public override void Tick()
	{
		float progress = duration > 0f ? (Time.time - startTime) / duration : 1f;
		color.a = Mathf.Lerp(fromAlpha, toAlpha, progress);
		quad.material.color = color;
		quad.enabled = color.a > 0f;
	}
}
