/*
 * Loop sound that eases its volume and pitch toward targets with Mathf.SmoothDamp each time
 * UpdateLoopSoundClip runs, and pauses or resumes its source when IsPlaying changes. Setters
 * return the object so calls can be chained.
 */
using UnityEngine;


[System.Serializable]

public class SMLoopSound: SMSound
{
	#region configuration
	public bool IsPersistent;
	public bool IsPlaying = true;

	private float targetVolume = 1;
	private float targetPitch  = 1;
	/// <summary>
	/// speed is the SmoothDamp smoothing time, roughly how long reaching a target takes.
	/// </summary>
	private float speed        = 0.5f;

	private float volumeSpeedReference;
	private float pitchSpeedReference;

	private bool lastUpdateIsPlaying = true;
	#endregion

	#region gets and sets
	public float GetTargetVolume()
	{
		return targetVolume;
	}

	public SMLoopSound SetTargetVolume(float volume)
	{
		// Unlike the other setters, the volume target changes only when IsValid is true.
		if(IsValid)
		{
			targetVolume  = volume;
		}

		return this;
	}

	public float GetTargetPitch()
	{
		return targetPitch;
	}

	public SMLoopSound SetTargetPitch(float pitch)
	{
		targetPitch = pitch;
		return this;
	}

	public float GetSpeed()
	{
		return speed;
	}

	public SMLoopSound SetSpeed(float speed)
	{
		this.speed = speed;
		return this;
	}

	public SMLoopSound SetTargetValues(float volume , float pitch , float speed)
	{
		targetPitch  = pitch;
		targetVolume = volume;

		this.speed = speed;

		return this;
	}
	#endregion 

	#region functions
	public SMLoopSound UpdateLoopSoundClip()
	{
		// Pause and UnPause run only on the call where IsPlaying differs from lastUpdateIsPlaying.
		if(!IsPlaying)
		{
			if(lastUpdateIsPlaying)
			{
				Source.Pause();
			}

			lastUpdateIsPlaying = IsPlaying;

			return this;
		}
		else if(!lastUpdateIsPlaying)
		{
			Source.UnPause();
			lastUpdateIsPlaying = IsPlaying;
		}

		// Stops easing once close: volume 0.998 against a target of 1 differs by 0.002, under
		// 0.005, so with pitch also within 0.05 nothing changes.
		if(Mathf.Abs(GetVolume() - targetVolume) < .005f && Mathf.Abs(GetPitch() - targetPitch) < .05f )
		{
			return this;
		}

		SetPitch(Mathf.SmoothDamp(GetPitch() , targetPitch , ref volumeSpeedReference , speed));
		SetVolume(Mathf.SmoothDamp(GetVolume() , targetVolume , ref pitchSpeedReference , speed));

		lastUpdateIsPlaying = IsPlaying;

		return this;
	} 
	#endregion
}
