/*
 * A debug panel that tries several ways of playing audio: SoundManager's random sound,
 * Addressables loads typed as AudioClip or as Object, a plain AudioClip on a new AudioSource, and
 * an assigned AudioSource. Each frame it rebuilds the status text from the template captured in
 * Start, replacing bracketed placeholders with SoundManagerSettings values. Results are logged to
 * the Sounds filter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;

public class SoundsDebugCanvas : MonoBehaviour
{
  public TextMeshProUGUI text, logsText;
  public Button playSoundButton;
  public string[] randomSounds;

  public Button playSoundOtherwise;
  public Button playSoundObject;

  public Button regularSoundBUtton;
  public Button sourceButton;

  public AudioClip clipRegular;

  public AudioSource audioSource;
  /// <summary>
  /// Update reads this for the [time] placeholder and shows *** while it is null.
  /// </summary>
  public static AudioSource sourceStatic;

  /// <summary>
  /// The text as first authored, placeholders included, so each frame fills them in afresh rather
  /// than working on text that was already filled.
  /// </summary>
  string startText;

  // Start is called before the first frame update
  void Start()
  {
    // With nothing assigned, the first TextMeshProUGUI among the children is used.
    if(text==null)
      text=GetComponentInChildren<TextMeshProUGUI>();
    
    startText=text.text;

    if(playSoundButton)
    {
      playSoundButton.onClick.AddListener(OnPlaySoundClicked);
    }

    if(playSoundOtherwise)
    {
      playSoundOtherwise.onClick.AddListener(OnPlaySoundOtherClicked);
    }

    if(playSoundObject)
    {
      playSoundObject.onClick.AddListener(OnPlayAsObjectClicked);
    }

    if(regularSoundBUtton)
    {
      regularSoundBUtton.onClick.AddListener(OnRegularSoundClicked);
    }

    if(sourceButton)
    {
      sourceButton.onClick.AddListener(OnSourceButtonClicked);
    }
  }

  // Update is called once per frame
  void Update()
  {
    // The text refreshes only once the SoundManager instance exists.
    if(ELLEDEX.SoundManager.Instance&&text)
    {
      string newText=startText;
      newText=newText.Replace("[_volumeMusic]",SoundManagerSettings.GetMusicVolume().ToString());
      newText=newText.Replace("[_mutedMusic]",SoundManagerSettings.GetMusicMuted().ToString());
      newText=newText.Replace("[_musicVolumeCorrection]",SoundManagerSettings._musicVolumeCorrection.ToString());
      
      newText=newText.Replace("[_mutedAmbiance]",SoundManagerSettings.GetAmbianceMuted().ToString());
      newText=newText.Replace("[_ambianceVolumeCorrection]",SoundManagerSettings._ambianceVolumeCorrection.ToString());

      newText=newText.Replace("[_mutedSound]",SoundManagerSettings.GetSoundMuted().ToString());
      newText=newText.Replace("[_volumeSound]",SoundManagerSettings.GetSoundVolume().ToString());
      newText=newText.Replace("[_soundVolumeCorrection]",SoundManagerSettings._soundVolumeCorrection.ToString());
      newText=newText.Replace("[time]",sourceStatic==null?"***":sourceStatic.time.ToString());
      text.text=newText;
    }
  }

  void OnSourceButtonClicked()
  {
    if(audioSource)
    {
      // The state is logged before Play, so isPlaying shows whether the source was already
      // playing.
      ConsoleProDebug.LogToFilter(string.Format("Values //  Playing: {0}, Volume: {1}, Clip Ready: {2}",
       audioSource.isPlaying.ToString(),audioSource.volume.ToString(),(audioSource.clip.loadState).ToString()),
        "Sounds");
      audioSource.Play();
    }
  }

  void OnPlaySoundClicked()
  {
    ELLEDEX.SoundManager.PlayRandomSound(randomSounds,true);
  }

  void OnPlaySoundOtherClicked()
  {
    // Loads the first randomSounds entry as an AudioClip, so randomSounds needs at least one
    // entry.
    ELLEDEX.AddressablesManager.LoadAsset<AudioClip>(randomSounds[0],OnSoundLoaded,false);
  }

  void OnPlayAsObjectClicked()
  {
    // Loads the second entry as a plain Object, so this button needs two entries;
    // OnSoundLoadedAsObject then casts the result.
    ELLEDEX.AddressablesManager.LoadAsset<UnityEngine.Object>(randomSounds[1],OnSoundLoadedAsObject,false);
  }

  void OnRegularSoundClicked()
  {
    // Each click creates a new GameObject with its own AudioSource at the main camera's position.
    AudioSource source=new GameObject().AddComponent<AudioSource>();
    source.clip=clipRegular;
    source.volume=1;
    source.transform.position=Camera.main.transform.position;
    source.Play();
    
    ConsoleProDebug.LogToFilter("Playing sound the traditional way "+source.clip.name,"Sounds");
  }

  void OnSoundLoaded(UnityEngine.ResourceManagement.IAsyncOperation<AudioClip> op)
  {
    if(op.Status==UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded)
    {
      ConsoleProDebug.LogToFilter("Operation sound succeeded!","Sounds");
      AudioSource source=new GameObject().AddComponent<AudioSource>();
      // Without a main camera, the source is placed at the world origin.
      if(Camera.main)
      {
        source.transform.position=Camera.main.transform.position;
      }
      else
      {
        source.transform.position=Vector3.zero;
      }
      source.clip=op.Result;
      ConsoleProDebug.LogToFilter("Playing sound "+op.Result.name,"Sounds");
      source.Play();
      // Logged right after Play to show whether the source started and what the clip's load state
      // is.
      ConsoleProDebug.LogToFilter(string.Format("Values //  Playing: {0}, Volume: {1}, Clip Ready: {2}",
       source.isPlaying.ToString(),source.volume.ToString(),(source.clip.loadState).ToString()),
        "Sounds");
    }
    else
    {
      ConsoleProDebug.LogToFilter("ERROR: Operation sound failed","Sounds");
    }
  }

  void OnSoundLoadedAsObject(UnityEngine.ResourceManagement.IAsyncOperation<UnityEngine.Object> op)
  {
    if(op.Status==UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded)
    {
      ConsoleProDebug.LogToFilter("Operation sound succeeded!","Sounds");
      AudioSource source=new GameObject().AddComponent<AudioSource>();
      
      if(Camera.main)
      {
        source.transform.position=Camera.main.transform.position;
      }
      else
      {
        source.transform.position=Vector3.zero;
      }
      // The as cast gives null when the loaded object is not an AudioClip, which leads to the
      // error branch below.
      source.clip=op.Result as AudioClip;
      if(source.clip)
      {
        ConsoleProDebug.LogToFilter("Playing sound "+op.Result.name,"Sounds");
        source.Play();
        ConsoleProDebug.LogToFilter(string.Format("Values //  Playing: {0}, Volume: {1}, Clip Ready: {2}",
         source.isPlaying.ToString(),source.volume.ToString(),(source.clip.loadState).ToString()),
          "Sounds");
      }
      else
      {
        ConsoleProDebug.LogToFilter("ERROR: sound coult not be retrieved from type object","Sounds");
      }
    }
    else
    {
      ConsoleProDebug.LogToFilter("ERROR: Operation sound failed","Sounds");
    }
  }  
}
