/*
 * Turns an AudioSource's playback position into beat events. SetAudioSource splits the clip's
 * samples into loopsInSong loops of beatsInLoop beats. Update then compares the sample position
 * within the current loop with the next beat's start and calls OnBeat with a zero-based index.
 * Reset stops playback, waits, then restarts from the first beat.
 */
using System;
using System.Collections;
using UnityEngine;

public class MusicBeats : MonoBehaviour
{
  [SerializeField] private AudioSource audioSource;
  public int loopsInSong = 4;
  public int beatsInLoop = 8;

  private int beatLength;
  private int loopLength;

  protected int time { get; private set; }
  protected float doubleBeatLength { get; private set; }

  private int currentBeat = 0;

  public Action<int> OnBeat;

  public virtual void Start()
  {
    if (audioSource != null)
      SetAudioSource(audioSource);
  }

  public void SetAudioSource(AudioSource source) {
    audioSource = source;
    // Integer division: 1,000,000 samples with 4 loops and 8 beats gives loopLength 250,000 and
    // beatLength 31,250, and any remainder samples are dropped.
    loopLength = audioSource.clip.samples / loopsInSong;
    beatLength = loopLength / beatsInLoop;
    doubleBeatLength = beatLength * 2;
  }

  void Update()
  {
    if (audioSource == null)
      return;
    var lastTime = time;
    time = audioSource.timeSamples % loopLength;
    // Once currentBeat has reached beatsInLoop, the loop wrapping (time falling below lastTime)
    // also fires, and Beat folds the index back to 0.
    if (time >= (beatLength * currentBeat) || (lastTime > time && currentBeat == beatsInLoop))
      Beat();

    OnUpdate();
  }

  protected virtual void OnUpdate() { }

  void Beat()
  {
    currentBeat %= beatsInLoop;
    if (OnBeat != null)
      OnBeat(currentBeat);
    currentBeat += 1;
  }

  public void Reset(float delay)
  {
    StopAllCoroutines();
    StartCoroutine(_Reset(delay));
  }

  IEnumerator _Reset(float delay)
  {
    audioSource.Stop();
    yield return new WaitForSeconds(delay);
    currentBeat = 0;
    audioSource.time = 0;
    audioSource.Play();
  }

}
