/*
 * Holds a group name and pairs Spine animation names with sound addresses, which
 * SoundAnimationsDatabase reads from each skeleton.
 */
using UnityEngine;

public class SoundAnimationsSceneInfo : MonoBehaviour
{
  public string groupName;

  [System.Serializable]
  public class AnimationAndSound
  {
    public string animationName;
    public string soundAddress;
    
    public bool HasSound(string animationName)
    {
      return this.animationName==animationName;
    }
  }

  public AnimationAndSound[] animationSounds=new AnimationAndSound[0];
}
