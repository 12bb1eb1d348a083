/*
 * Drives the title screen. Setup lays out the logo, buttons and background relative to the
 * camera's world-space screen size, shares one cloned material across the logo's children, and
 * starts with the lettered logo hidden. Show and Hide run coroutines that fade the star quad and
 * the logo material's alpha and scale the six letters in or out with staggered delays. Each of
 * them first stops every running coroutine, so their animations never overlap. Tick plays a random
 * eye clip every 3 seconds and calls Bounce every 5 seconds, which replays the letters' hop
 * without changing their scale.
 */
using System;
using System.Collections;
using UnityEngine;

public class StartScreen : MasterBehaviour
{
	public GameObject 			StarQuad;
	public GameObject 			Logo;
	public GameObject 			LogoTelvelix;
	public GameObject 			LogoTelvelix_B;
	public GameObject 			LogoTelvelix_L;
	public GameObject 			LogoTelvelix_O;
	public GameObject 			LogoTelvelix_C;
	public GameObject 			LogoTelvelix_K;
	public GameObject 			LogoTelvelix_S;
	public GameObject 			Background;
	public PlayButton 			PlayButton;
	public GameObject 			PhotoTutorialButton;
	public Camera 				_Camera;
	private Vector3 		 	TelvelixOrgScale;
	private int 				_Alpha;
	public AnimationCurve 		FadeInCurve;
	public AnimationCurve 		BounceCurve;
	private Material 			TelvelixMat;
	private Material 			StarQuadMat;
	private bool 				logoHidden = false;
	Vector3 					defaultPosB;
	Vector3 					defaultPosL;
	Vector3 					defaultPosO;
	Vector3 					defaultPosC;
	Vector3 					defaultPosK;
	Vector3 					defaultPosS;
	
	public Animation eyeAnimation;
	public string[] eyeAnimationNames;
	float eyeTimer;
	float bounceTimer;

	public override void Setup()
	{
		// Clones the first child's shared material so alpha changes leave the source asset alone;
		// the loop then assigns this one clone to every child.
		TelvelixMat = Instantiate(LogoTelvelix.transform.GetChild(0).transform.GetComponent<Renderer>().sharedMaterial);

		int i;
		for (i = 0; i < LogoTelvelix.transform.childCount; i++)
			LogoTelvelix.transform.GetChild(i).GetComponent<Renderer>().material = TelvelixMat;

		_Alpha = Shader.PropertyToID("_Alpha");
		TelvelixMat.SetFloat(_Alpha, 0);

		// Renderer.material gives this renderer its own material instance, which the star fades
		// then drive.
		StarQuadMat = StarQuad.transform.GetComponent<Renderer>().material;
		StarQuadMat.SetFloat(_Alpha, 0);

		Vector2 screenSize = ScreenAlign.ScreenSizeInWorld(_Camera);
		float screenHeight = screenSize[1];
		float screenWidth = screenSize[0];

		// Fits the logo to 107% of the visible width: a width of 10 and a TotalBounds width of 5
		// give a scale of 2.14.
		float scaleApplied = (screenWidth / RecursiveAdditions.TotalBounds(Logo,true).size.x) * 1.07f;

		Logo.transform.localScale = Vector3.one * scaleApplied;
		// Positions are fractions of screen height: a height of 6 puts the logo at 0.798 and both
		// buttons at -1.5.
		Logo.transform.localPosition = new Vector3(0.0f, screenHeight*0.133f, 0.0f);

		PlayButton.SetScale(Vector3.one*1.33f);
		PlayButton.transform.localPosition = new Vector3(0.0f, -(screenHeight * 0.25f), 0.0f);

		PhotoTutorialButton.transform.localScale = Vector3.one * 1.2f;
		PhotoTutorialButton.transform.localPosition = new Vector3(0.0f, -(screenHeight * 0.25f), 0.0f);

		Background.transform.localScale = Vector3.one * scaleApplied;
		Background.transform.localPosition = 
			new Vector3(0.0f, screenHeight*0.50f, Background.transform.localPosition.z);

		// Reference scale for the logo tweens, which run between this value and 95% of it.
		TelvelixOrgScale = LogoTelvelix.transform.localScale;

		// Rest positions that the bounce adds its vertical offset to.
		defaultPosB = LogoTelvelix_B.transform.localPosition;
		defaultPosL = LogoTelvelix_L.transform.localPosition;
		defaultPosO = LogoTelvelix_O.transform.localPosition;
		defaultPosC = LogoTelvelix_C.transform.localPosition;
		defaultPosK = LogoTelvelix_K.transform.localPosition;
		defaultPosS = LogoTelvelix_S.transform.localPosition;

		// Starts hidden so that the first Show passes its guard.
		logoHidden = true;
		LogoTelvelix_B.SetActive(false);

		LogoTelvelix_L.SetActive(false);
		LogoTelvelix_O.SetActive(false);
		LogoTelvelix_C.SetActive(false);
		LogoTelvelix_K.SetActive(false);
		LogoTelvelix_S.SetActive(false);
	}

	public override void Tick()
	{
		eyeTimer += Time.deltaTime;

		// Resetting to zero drops any overshoot past 3 seconds; eyeAnimationNames needs at least
		// one entry, since Range with ints excludes the upper bound.
		if (eyeTimer >= 3f) {
			eyeTimer = 0f;
			eyeAnimation.Play (eyeAnimationNames[UnityEngine.Random.Range(0, eyeAnimationNames.Length)]);
		}

		bounceTimer += Time.deltaTime;

		// Bounce does nothing while the logo is hidden, but the timer still restarts.
		if (bounceTimer >= 5f) {
			Bounce ();
			bounceTimer = 0f;
		}
	}

	/// <summary>
	/// Holds alpha at 0 for delay seconds, then follows the curve for time seconds, taking one step
	/// per frame until the timer passes time + delay.
	/// </summary>
	IEnumerator FadeInStarQuad(AnimationCurve ac, float time, float delay)
	{
		float timer = 0;

		while (timer <= time+delay)
		{
			timer += Time.deltaTime;

			// With time 0.5 and delay 0.3, a timer of 0.55 samples the curve at 0.5.
			float progress = (timer < delay) ? 0 : ac.Evaluate((timer-delay) / time);

			StarQuadMat.SetFloat(_Alpha, progress);
			yield return null;
		}
	}

	IEnumerator FadeOutStarQuad(AnimationCurve ac, float time, float delay)
	{
		float timer = 0;

		while (timer <= time+delay)
		{
			timer += Time.deltaTime;

			float progress = (timer < delay) ? 0 : ac.Evaluate((timer-delay) / time);

			// Uses the same timing as the fade-in but inverted, so alpha stays at 1 through the
			// delay and then falls as the curve rises.
			StarQuadMat.SetFloat(_Alpha, 1-progress);
			yield return null;
		}
	}

	/// <summary>
	/// Tweens the whole logo between s1 and s2 while each child grows from 75% toward full size.
	/// </summary>
	IEnumerator FadeInTelvelix(Vector3 s1, Vector3 s2, AnimationCurve ac, float time, float delay)
	{
		float timer = 0;
		while (timer <= time+delay)
		{
			timer += Time.deltaTime;
			float progress = (timer < delay) ? 0 : ac.Evaluate((timer-delay) / time);

			LogoTelvelix.transform.localScale = Vector3.Lerp(s1, s2, progress);

			for (int i = 0; i < LogoTelvelix.transform.childCount; i++) {
				// Adding i/10 staggers the children: child 3 runs 0.3 ahead, and because Lerp
				// clamps, later children reach full size sooner.
				LogoTelvelix.transform.GetChild(i).transform.localScale = 
					Vector3.Lerp(Vector3.one*0.75f, Vector3.one, progress + i/10f);
			}

			// Doubling makes alpha reach 1 at progress 0.5; for example, progress 0.3 gives 0.6.
			TelvelixMat.SetFloat(_Alpha, progress * 2);
			yield return null;
		}
	}

	IEnumerator FadeOutTelvelix(Vector3 s1, Vector3 s2, AnimationCurve ac, float time, float delay)
	{
		float timer = 0;
		while (timer <= time+delay)
		{
			timer += Time.deltaTime;
			float progress = (timer < delay) ? 0 : ac.Evaluate((timer-delay) / time);
			LogoTelvelix.transform.localScale = Vector3.Lerp(s1, s2, progress);

			for (int i = 0; i < LogoTelvelix.transform.childCount; i++) {
				// Children shrink toward 25%, again with each later child ahead by i/10.
				LogoTelvelix.transform.GetChild(i).transform.localScale = 
					Vector3.Lerp(Vector3.one, Vector3.one*0.25f, progress + i/10f);
			}

			TelvelixMat.SetFloat(_Alpha, 1-progress);
			yield return null;
		}
	}

	/// <summary>
	/// Scales one letter between s1 and s2 after its delay and keeps it inactive while its x scale
	/// is at most 0.3. With bounce set, it places the letter at defaultPos raised by BounceCurve.
	/// </summary>
	IEnumerator ScaleLogoCharacter(
		GameObject obj, Vector3 s1, Vector3 s2, AnimationCurve ac, float time, float delay, Vector3 defaultPos,
		bool bounce = false)
	{
		float timer = 0;
		while (timer <= time+delay)
		{
			timer += Time.deltaTime;
			float progress = (timer < delay) ? 0 : ac.Evaluate((timer-delay) / time);

			obj.transform.localScale = Vector3.Lerp(s1, s2, progress);
			// Show starts letters at exactly 0.3, so they stay inactive through their delay, and
			// Hide aims at 0.1, below this cutoff.
			obj.SetActive(obj.transform.localScale.x > 0.3f);
			
			if (bounce) {
				// The curve uses the same normalised time as the scale, which is negative during
				// the delay, and its value is the upward offset from the rest position.
				obj.transform.localPosition = defaultPos+(Vector3.up*BounceCurve.Evaluate((timer-delay) / time));
			}

			yield return null;
		}
	}

	public void Hide()
	{
		if (logoHidden) return;

		// Stops any Show or Bounce still running, so no two coroutines write the same letter or
		// material.
		StopAllCoroutines();
		StartCoroutine(FadeOutStarQuad(FadeInCurve, 0.5f, 0));
			
		StartCoroutine(FadeOutTelvelix(TelvelixOrgScale, TelvelixOrgScale*0.95f ,FadeInCurve, 0.2f, 0));

		Vector3 offset = Vector3.one * 0.1f;
		// Letters shrink from full size to 10% in 0.175 s, with delays of up to 0.2 s.
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_B, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0, defaultPosB, false));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_L, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0.10f, defaultPosL, false));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_O, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0, defaultPosO, false));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_C, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0.1f, defaultPosC, false));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_K, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0.2f, defaultPosK, false));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_S, Vector3.one*1.0f, offset ,FadeInCurve, 0.175f, 0.1f, defaultPosS, false));

		logoHidden = true;
	}

	public void Show()
	{
		if (!logoHidden) return;
		StopAllCoroutines();
		
		// The star quad fades in after 0.3 s and the logo after 0.66 s, while the letters pop in
		// with a bounce between 0.2 and 0.65 s.
		StartCoroutine(FadeInStarQuad(FadeInCurve, 0.5f, 0.30f));
		StartCoroutine(FadeInTelvelix(
			TelvelixOrgScale*0.95f, 
			TelvelixOrgScale,
			FadeInCurve, 
			0.9f,
			0.66f));

		Vector3 offset = Vector3.one*0.3f;
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_B, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.2f, defaultPosB, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_L, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.4f, defaultPosL, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_O, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.25f, defaultPosO, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_C, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.35f, defaultPosC, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_K, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.65f, defaultPosK, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_S, offset, Vector3.one*1.0f, FadeInCurve, 0.75f, 0.55f, defaultPosS, true));
		

		logoHidden = false;

		// Restarting both timers pushes the first Bounce, which stops all coroutines, to 5 s after
		// Show, past its longest tween of 1.56 s.
		bounceTimer = 0f;
		eyeTimer = 0f;
	}
	
	/// <summary>
	/// Replays the letters' hop at unchanged scale, using Show's delays; it does nothing while the
	/// logo is hidden.
	/// </summary>
	public void Bounce()
	{
		if (logoHidden) return;
		
		// Also cuts short any Show or Hide that is still running.
		StopAllCoroutines();
		
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_B, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.2f, defaultPosB, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_L, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.4f, defaultPosL, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_O, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.25f, defaultPosO, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_C, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.35f, defaultPosC, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_K, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.65f, defaultPosK, true));
		StartCoroutine(ScaleLogoCharacter(LogoTelvelix_S, Vector3.one, Vector3.one, FadeInCurve, 0.75f, 0.55f, defaultPosS, true));
	}
}
