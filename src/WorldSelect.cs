/*
 * Runs the world-selection scene. Init wires sub-components and adds hardware button handling;
 * Setup sets frame pacing, forces a garbage collection and attaches a looping music source to the
 * camera; Tick drives a timed music fade-out. Static helpers create a world from a premade
 * template and hand it to the controller to enter the game. Resuming from pause syncs music with
 * the stored preference.
 */
using UnityEngine;

public class WorldSelect : RootBehaviour<WorldSelect>
{

    public float musicVolume = 0.3f;

    public static bool FromWorld = false;
	
	public TouchInputSystem touchInputSystem;
	public WorldSelectController Controller;
	public MyBlocksButton MyBlocksButton;
	RepeatTimeMotor repeatTimeMotor;
	public AudioClip music;
	public Camera camera;
	private AudioSource musicSource;
	
	public static PremadeWorldsPattern PremadeWorldsPattern
	{
		get
		{
			return RootBehaviour<WorldSelect>.Instance.premadeWorldsPattern;
		}
	}
	
	
	public static SimplyAudio Audio
	{
		get
		{
			return RootBehaviour<WorldSelect>.Instance.simplyAudio;
		}
	}
	
	public override void Init ()
	{		
		InitSubComponent<TouchInputSystem> (ref touchInputSystem);
		InitSubComponent<SimplyAudio> (ref simplyAudio);
		InitSubComponent<WorldSelectController> (ref Controller);
		InitSubComponent<RepeatTimeMotor> (ref repeatTimeMotor);	
		InstantiateHardwareButtons();		
	}
	
	public static void EnterNewWorld(float fadeTime)
	{
		// The world is created and registered with GameState before the controller starts the
		// transition.
		GameState.PrepareNewWorld(WorldSelect.CreateNewWorld ());
		RootBehaviour<WorldSelect>.Instance.Controller.GotoGame(fadeTime);
	}
	
	public static long CreateNewWorld()
	{
		Analytics.SendCreatedWorldEvent();
		ApplicationData appData = GameState.GetApplicationData ();

		string worldName = GetNextPremadeWorldName();
		long savedWorldId = 0;
		// A null or empty name leaves the id at 0, but the created-world count is still
		// incremented and saved.
		if ((null != worldName) && (worldName.Length > 0))
		{
			savedWorldId = DataManager.NewWorldFromPremade(worldName);
		}
		
		appData.CreatedWorldsCount++;
		DataManager.SaveApplicationData(appData);
		return savedWorldId;
	}
	
	public static string GetNextPremadeWorldName()
	{
		ApplicationData appData = GameState.GetApplicationData();
		string worldName = null;
		// Until GameState reports the tutorial shown, the tutorial world is chosen every time.
		if (!GameState.HasShownTutorial()) 
		{
			worldName = PremadeWorldsPattern.TutorialWorldName;
		}
		else 
		{
			string[] names = PremadeWorldsPattern.Names;
			// Adding names.Length keeps the index non-negative when the count is 0: with 3 names,
			// count 0 gives (−1+3)%3 = 2, count 1 gives 0, count 4 gives 0.
			int nextWorldIdx = ((appData.CreatedWorldsCount - 1) + names.Length) % (names.Length);

			worldName = names[nextWorldIdx];
		}
		return worldName;
	}
	
	public void StartMusicFadeOut(float fadeTime)
	{
		musicFadeTime = fadeTime;
		musicFadeTimestamp = Time.time;
	}
	
	float musicFadeTimestamp = 0.0f;
	/// <summary>
	/// A negative value means no fade is pending.
	/// </summary>
	float musicFadeTime = -1.0f;
	
	void FadeOutMusic()
	{
		if ((musicFadeTime < 0.0f) && musicSource.isPlaying)
			return; 
		// With fadeTime 2 and 1 s elapsed, progress is 0.5 and volume drops from 0.3 to 0.15.
		float progress = (Time.time - musicFadeTimestamp) / musicFadeTime;
		if (progress > 0.99f)
		{
			musicSource.Stop();
			musicFadeTime = -1.0f;
			return;
		}
	
		float volume = Mathf.Lerp(musicVolume, 0.0f, progress);
		musicSource.volume = volume;
	}
	
	public override void Tick()
	{		
		FadeOutMusic();
	}

	public override void Setup ()
	{		
		// performance improvemnt
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 60;
		
		// garbage collect for memory efficiency
		System.GC.Collect();
		
		musicSource = camera.gameObject.AddComponent<AudioSource>();
		musicSource.clip = music;
		musicSource.loop = true;
		musicSource.volume = musicVolume;
		
		
		if (CheckMusicEnabled())
		{
			musicSource.Play();
		}
		GetComponent<MusicBeats>().SetAudioSource(musicSource);
		
	}
	
	// Hardware buttons handled through this behaviour
	void InstantiateHardwareButtons()
	{
		// The prefab is loaded only if this object lacks HardwareButtons, and it is instantiated
		// as a separate object.
		if (null == this.gameObject.GetComponent<HardwareButtons>())
		{
			GameObject prefab = Resources.Load("Utils/HardwareButtons") as GameObject;		
			GameObject g = GameObject.Instantiate(prefab) as GameObject;
		}
	}
	
	
	public PremadeWorldsPattern premadeWorldsPattern;
	public SimplyAudio simplyAudio;
	
	private bool CheckMusicEnabled()
	{
		// A missing preference counts as enabled.
		return PlayerPrefs.GetInt("music_enabled", 1) != 0;
	}
	
	private void OnApplicationPause (bool pauseStatus)
	{		
		if (null != touchInputSystem) touchInputSystem.OnApplicationPause(pauseStatus);
		
		// Only on resume: musicSource stays null until Setup runs, hence the check below.
		if (!pauseStatus)
		{
			Controller.OnResume();
			
			if (null != musicSource)
			{			
				bool playMusic = CheckMusicEnabled();
				if (!playMusic)
				{
					musicSource.Stop();
				}
				else
				{
					if (!musicSource.isPlaying)
					{
						musicSource.Play();
					}					
				}
			}
		}
		
	}
}
