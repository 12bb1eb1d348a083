/*
 * Depth constants for layering, plus per-frame numbering of callers that turns each call's
 * position into a z offset scaled by the previous frame's call count.
 */
using UnityEngine;

public class RenderLayer
{
	public const float BackgroundObject= 2.0f;
	public const float CharacterStart= 0.4f;
	public const float JellyStart= 0.0f;
	public const float TopgrowthOffset = -0.05f;
	public const float ForgroundObject= -0.4f;
	public const float MovingJellyStart= -0.8f;
	public const float JellyEyeStart= -0.3f;
	public const float GuiJellyStart= 0.3f;
	int lastFrame=0;
	int nextNumbersThisFrame=0;
	public int Counter=0;

    

	/// <summary>
	/// The first call in a new frame stores the previous frame's count in Counter and restarts
	/// numbering at zero.
	/// </summary>
	int GetNumberInQueue(){
		if (lastFrame != Time.frameCount) {
			Counter = nextNumbersThisFrame;
			nextNumbersThisFrame = 0;
			lastFrame = Time.frameCount;
		}

		return nextNumbersThisFrame++;
	}

	public float GetZOffset(){
		
		int numberInQueue = GetNumberInQueue();
		// Example: four calls last frame, so the third call now gets 2/4 = 0.5. The offset is 0 if
		// the previous frame had no calls.
		float slab =  Counter>0? (float)numberInQueue / Counter: 0;
		return slab;
	}


	
}
