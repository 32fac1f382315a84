/*
 * Sets the scene's music and ambiance at Start, waiting one second once if the sound manager
 * singleton does not yet exist.
 */
using UnityEngine;

public class SetMusicAndAmbianceSounds : MonoBehaviour
{
    public bool stopLastMusics = false;
    public string musicClipName = string.Empty;
    public string ambianceClipName = string.Empty;
    // Start is called before the first frame update
    void Start()
    { 
        if (Singleton<ELLEDEX.SoundManager>.Instance != null)
        {
            SetAndPlay();
        }
        else
        {
            // Invoke finds the method by name, so renaming SetAndPlay breaks this retry.
            Invoke("SetAndPlay", 1.0f);
        }
    }

    private void SetAndPlay()
    {
        // Music and ambiance are handled independently: an empty name plays nothing and, with
        // stopLastMusics, stops that channel.
        if (musicClipName != string.Empty)
        {
            ELLEDEX.SoundManager.PlayMusic(musicClipName);
        }
        else if (stopLastMusics == true)
        {
            ELLEDEX.SoundManager.StopMusic();
        }

        if (ambianceClipName != string.Empty)
        {
            ELLEDEX.SoundManager.PlayAmbiance(ambianceClipName);
        }
        else if (stopLastMusics == true)
        {
            ELLEDEX.SoundManager.StopAmbiance();
        }
    }

}
