/*
 * Subclasses override reset and play; PlayAfterTime calls Play by its string name after a delay.
 */
using UnityEngine;

public class PopupBaseAnimation : MonoBehaviour
{
	public virtual void ResetAnimation()
	{

	}

	public virtual void Play()
	{

	}

	public void PlayAfterTime(float time)
	{
		Invoke("Play", time);
	}
}
