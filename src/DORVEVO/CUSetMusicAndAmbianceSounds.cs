/*
 * On Start, switches the music and ambiance to the named clips. When a name is empty and
 * stopLastMusics is set, it stops that track instead. If the SoundManager instance does not exist
 * yet, the switch is attempted once more one second later, without checking again.
 */
using UnityEngine;

namespace DORVEVO {
    public class CUSetMusicAndAmbianceSounds : MonoBehaviour {
        public bool stopLastMusics;
        public string musicClipName = string.Empty;
        public string ambianceClipName = string.Empty;

        private void Start()
        {
            if(ELLEDEX.SoundManager.Instance != null)
            {
                SetAndPlay();
            }
            else
            {
                // Invoke finds the method by its name string, so renaming SetAndPlay breaks this
                // delayed call.
                Invoke("SetAndPlay", 1f);
            }
        }

        void SetAndPlay()
        {
            // An empty name leaves the current track playing unless stopLastMusics asks for it to
            // be stopped.
            if (musicClipName != string.Empty)
                ELLEDEX.SoundManager.PlayMusic(musicClipName);
            else if (stopLastMusics)
                ELLEDEX.SoundManager.StopMusic();

            if (ambianceClipName != string.Empty)
                ELLEDEX.SoundManager.PlayAmbiance(ambianceClipName);
            else if (stopLastMusics)
                ELLEDEX.SoundManager.StopAmbiance();

        }

    }
}
