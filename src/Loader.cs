/*
 * A root behaviour that initializes its touch input and audio subcomponents in Init and exposes
 * the audio one statically through the singleton instance.
 */
using UnityEngine;

public class Loader : RootBehaviour<Loader> {

	// Components
	public TouchInputSystem       touchInputSystem;
	public SimplyAudio			  simplyAudio;

	// Properties
	public static SimplyAudio Audio { get { return RootBehaviour<Loader>.Instance.simplyAudio; } }
	
	public override void Init() {
		InitSubComponent(ref touchInputSystem);
		InitSubComponent(ref simplyAudio);	
	}
}
