/*
 * Sets the frame pacing, registers Android toggle settings, picks an intro video sized to the
 * screen and plays it, then loads the WorldSelect scene. The scene load runs either at the end of
 * the PlayMovie coroutine or when the app resumes from a pause while waitingForVideo is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
    #region Private Variables

    private bool waitingForVideo;
    private string nextScene = "WorldSelect";

    #endregion
    #region Monobehaviors
    private void Awake()
    {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
    }
    
    private void Start()
    {
        MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting("save_to_photo", true));
        MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting("music_enabled", true));
        MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting(MelreDor.Parents.ParentsPrefsKey, true));
        MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting(MelreDor.Promo.PromoPrefsKey, true));

        // The myblocks_enabled toggle is registered only when MyBlocksButton.ShouldExist() returns
        // true; the other four toggles are always registered, each defaulting to on.
        if (MyBlocksButton.ShouldExist())
        {
            MelreDor.AndroidSettings.RegisterSetting(new MelreDor.AndroidSettings.ToggleSetting("myblocks_enabled", true));
        }

        string movieClipName = "TelvelixBlocks_Low.mp4";
        // Both dimensions must meet a tier's minimum. A 1280x800 screen fails the High height
        // check and gets Medium, while a 900x1600 screen fails Medium's width check and gets Low.
        if (Screen.width >= 1280 && Screen.height >= 845)
        {
            movieClipName = "TelvelixBlocks_High.mp4";
        }
        else if (Screen.width >= 960 && Screen.height >= 590)
        {
            movieClipName = "TelvelixBlocks_Medium.mp4";
        }
        
        waitingForVideo = false;
        StartCoroutine(PlayMovie(movieClipName));
    }
    #endregion

    private IEnumerator PlayMovie(string clipName)
    {
        // Make sure other scene is unloaded.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    
        // Set just before playback, so that from here on, resuming from a pause also loads the
        // next scene.
        waitingForVideo = true;
        MelreDor.Facade.PlayIntroMovie(clipName);
        
        yield return new WaitForEndOfFrame();

        System.GC.Collect();
        SceneManager.LoadScene(nextScene);
    }

    private void OnApplicationPause(bool pause)
    {
        if (waitingForVideo && !pause)
        {
            System.GC.Collect();
            SceneManager.LoadScene(nextScene);
        }
    }
}
