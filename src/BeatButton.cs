/*
 * Pulses this object's uniform scale with the music: OnBeat rewinds a timer on beats 1 and 5, and
 * Update samples beatScaleCurve plus one.
 */
using UnityEngine;

public class BeatButton : MonoBehaviour
{
  public MusicBeats musicBeats;

  public AnimationCurve beatScaleCurve;
  public float beatLength;

  private float timer;

  void Start()
  {
    musicBeats.OnBeat += OnBeat;
  }

  void OnBeat(int currentBeat) {
    if (currentBeat % 4 == 1)
      timer = 0;
  }

  void Update() {
    timer += Time.deltaTime;

    transform.localScale =
        Vector3.one * (beatScaleCurve.Evaluate(timer / beatLength) + 1f);
  }
}
