/*
 * Binds a slider to either the music volume or the sound volume of ELLEDEX.SoundManager. OnEnable
 * loads the stored volume into the slider, and each change writes the new value back and updates
 * mutedImage.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SoundUISlider : MonoBehaviour
{
  public enum SoundButtonType{music,sound}
  public SoundButtonType soundType;
  public Image mutedImage;

  Slider m_slider;
  // Start is called before the first frame update
  void Start()
  {
    m_slider=GetComponent<Slider>();
    if(m_slider)
      m_slider.onValueChanged.AddListener(OnValueChanged);
  }

  void OnEnable()
  {
    if(m_slider==null)
    {
      m_slider=GetComponent<Slider>();
    }

    // Once Start has registered the listener, setting a different value here also fires
    // OnValueChanged, which writes the same volume back.
    if(m_slider)
      m_slider.value=soundType==SoundButtonType.music?ELLEDEX.SoundManager.GetMusicVolume():ELLEDEX.SoundManager.GetSoundVolume();
  }

  void OnValueChanged(float value)
  {
    ConsoleProDebug.Watch("New volume value", value.ToString());
    if(mutedImage)
    {
      // At zero the muted image shows; above zero it hides only if that channel is not muted in
      // the manager, and otherwise stays as it is.
      if(value<=0)
      {
        mutedImage.gameObject.SetActive(true);
      }
      else if((soundType==SoundButtonType.music&&!ELLEDEX.SoundManager.GetMusicMuted())||(soundType==SoundButtonType.sound&&!ELLEDEX.SoundManager.GetSoundMuted()))
      {
        mutedImage.gameObject.SetActive(false);
      }
    }
    
    if(soundType==SoundButtonType.music)
    {
      ELLEDEX.SoundManager.SetMusicVolume(value);
    }
    else
    {
      ELLEDEX.SoundManager.SetSoundVolume(value);
    }
  }
}
