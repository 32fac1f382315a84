using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement;

namespace ELLEDEX
{
    /// <summary>
    /// Plays sounds, loop sounds, music and ambiance from their addresses, each on its own
    /// AudioSource, and keeps the music and sound volumes and mutes in PlayerPrefs.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// These keys name the saved PlayerPrefs entries, so renaming one drops the value players
        /// already saved.
        /// </summary>
        const string kMusicVolume = "sound_manager_music_volume";
        const string kSoundVolume = "sound_manager_sound_volume";
        const string kMusicMuted = "sound_manager_music_muted";
        const string kSoundMuted = "sound_manager_sound_muted";

        public static SoundManagerSettings Settings { get; private set; }

        private readonly List<SMSound> sounds = new List<SMSound>();
        private readonly List<SMSound> persistentSounds = new List<SMSound>();
        private readonly List<SMLoopSound> loopSounds = new List<SMLoopSound>();
        private AudioSource musicSource;
        private AudioSource ambianceSource;
        private string musicAddress;
        private string ambianceAddress;

        protected override void OnAwake()
        {
            // Settings is null when no SoundManagerSettings asset is in Resources. The volume
            // corrections used below are static fields and are not read from this asset.
            Settings = Resources.Load<SoundManagerSettings>("SoundManagerSettings");
            musicSource = NewSource("Music", true);
            ambianceSource = NewSource("Ambiance", true);
            // The music and ambiance sources must exist before this call, because it writes their
            // volume.
            ApplyMusicVolume();
        }

        private void Update()
        {
            // Iterating a copy lets entries be removed from the list inside the loop.
            foreach (SMSound sound in sounds.ToArray())
            {
                if (!sound.IsValid)
                {
                    sounds.Remove(sound);
                }
                else if (sound.Source.clip != null && !sound.Source.isPlaying)
                {
                    // A sound whose clip is still loading has no clip and is not playing, so the
                    // clip check keeps it from being destroyed before it starts. A sound destroyed
                    // here stays in persistentSounds until UnloadSoundsAndLoopSounds prunes that
                    // list.
                    Destroy(sound.Source.gameObject);
                    sound.Source = null;
                    sounds.Remove(sound);
                }
            }

            foreach (SMLoopSound loopSound in loopSounds.ToArray())
            {
                if (loopSound.IsValid)
                {
                    loopSound.UpdateLoopSoundClip();
                }
                else
                {
                    loopSounds.Remove(loopSound);
                }
            }
        }

        private AudioSource NewSource(string name, bool loop)
        {
            var go = new GameObject(name);
            // The source is parented to the manager without keeping its world position, so it is
            // destroyed along with the manager.
            go.transform.SetParent(transform, false);
            AudioSource source = go.AddComponent<AudioSource>();
            source.loop = loop;
            return source;
        }

        private void Load(string address, AudioSource source, bool persistent)
        {
            AddressablesManager.LoadAsset<AudioClip>(address, op =>
            {
                // The load finishes later, and by then the source may have been destroyed, which
                // Unity's == null reports.
                if (source == null)
                {
                    return;
                }
                if (op.Status == AsyncOperationStatus.Succeeded)
                {
                    source.clip = op.Result;
                    source.Play();
                }
                else if (!source.loop)
                {
                    // A one-shot source that failed to load is destroyed, because with no clip
                    // Update would never remove it. Looping sources are kept: music and ambiance
                    // reuse theirs, and a failed loop sound stays silent until stopped.
                    Destroy(source.gameObject);
                }
            }, persistent);
        }

        #region sounds
        public static SMSound PlaySound(string address, bool persistent = false)
        {
            if (Instance == null || string.IsNullOrEmpty(address))
            {
                return null;
            }

            var sound = new SMSound();
            // The source's GameObject is named after the address.
            sound.Source = Instance.NewSource(address, false);
            sound.SetVolume(1f).SetPitch(1f);
            // The sound joins the lists before its load starts, so UnloadSoundsAndLoopSounds also
            // stops a sound that is still loading.
            Instance.sounds.Add(sound);
            if (persistent)
            {
                Instance.persistentSounds.Add(sound);
            }
            Instance.Load(address, sound.Source, persistent);
            return sound;
        }

        public static SMSound PlayRandomSound(string[] addresses, bool persistent = false)
        {
            if (addresses == null || addresses.Length == 0)
            {
                return null;
            }
            // Random.Range with ints excludes the maximum, so the index runs from 0 to Length - 1.
            // A null or empty element plays nothing.
            return PlaySound(addresses[Random.Range(0, addresses.Length)], persistent);
        }

        public static void PlaySoundWithDelay(string address, float delay, bool persistent = false, bool unused = false)
        {
            if (Instance != null)
            {
                // The address is played after the delay. WaitForSeconds follows Time.timeScale,
                // and the coroutine ends if the manager's GameObject is disabled or destroyed.
                Instance.StartCoroutine(Instance.PlayAfter(delay, () => PlaySound(address, persistent)));
            }
        }

        public static void PlayRandomSoundWithDelay(string[] addresses, float delay)
        {
            if (Instance != null)
            {
                // Sounds delayed this way are never persistent.
                Instance.StartCoroutine(Instance.PlayAfter(delay, () => PlayRandomSound(addresses)));
            }
        }

        private IEnumerator PlayAfter(float delay, System.Action play)
        {
            yield return new WaitForSeconds(delay);
            play();
        }

        /// <summary>
        /// Starts a loop at the given volume and pitch, which are also its targets until the caller
        /// sets others; it glides toward its targets every frame.
        /// </summary>
        public static SMLoopSound PlayLoopSound(string address, float volume, float pitch, float speed = 0.5f, bool persistent = false)
        {
            if (Instance == null || string.IsNullOrEmpty(address))
            {
                return null;
            }

            var loopSound = new SMLoopSound();
            loopSound.Source = Instance.NewSource(address, true);
            loopSound.IsPersistent = persistent;
            // Volume and pitch are set before the targets, so the loop starts at them instead of
            // gliding in.
            loopSound.SetVolume(volume);
            loopSound.SetPitch(pitch);
            loopSound.SetTargetValues(volume, pitch, speed);
            Instance.loopSounds.Add(loopSound);
            Instance.Load(address, loopSound.Source, persistent);
            return loopSound;
        }

        /// <summary>
        /// Fades the loop out over time, then stops it and destroys its source.
        /// </summary>
        public static void StopLoopSound(SMLoopSound loopSound, bool unused = false, float time = 0.5f)
        {
            if (loopSound == null || Instance == null)
            {
                return;
            }
            // The loop leaves the list first, so Update and ApplySoundVolume no longer touch it
            // while it fades. From here the fade owns it, and UnloadSoundsAndLoopSounds will not
            // reach it.
            Instance.loopSounds.Remove(loopSound);
            if (loopSound.IsValid)
            {
                Instance.StartCoroutine(Instance.FadeOutAndDestroy(loopSound, time));
            }
        }

        private IEnumerator FadeOutAndDestroy(SMLoopSound loopSound, float time)
        {
            float startVolume = loopSound.GetVolume();
            // With a time of 0 or less the body never runs and the loop stops at once.
            // Time.deltaTime follows Time.timeScale. The fade ends early if the loop becomes
            // invalid.
            for (float t = 0f; t < time && loopSound.IsValid; t += Time.deltaTime)
            {
                // For example, a time of 0.5, a start volume of 0.8 and t at 0.25 give 0.4.
                loopSound.SetVolume(Mathf.Lerp(startVolume, 0f, t / time));
                yield return null;
            }
            if (loopSound.IsValid)
            {
                loopSound.Source.Stop();
                Destroy(loopSound.Source.gameObject);
                loopSound.Source = null;
            }
        }

        /// <summary>
        /// Stops and removes every sound and loop sound that was not asked to persist.
        /// </summary>
        public void UnloadSoundsAndLoopSounds()
        {
            // Sources are destroyed here but the entries stay; Update later drops the invalid ones
            // from sounds.
            foreach (SMSound sound in sounds.ToArray())
            {
                if (!persistentSounds.Contains(sound) && sound.IsValid)
                {
                    Destroy(sound.Source.gameObject);
                    sound.Source = null;
                }
            }
            foreach (SMLoopSound loopSound in loopSounds.ToArray())
            {
                if (!loopSound.IsPersistent && loopSound.IsValid)
                {
                    Destroy(loopSound.Source.gameObject);
                    loopSound.Source = null;
                }
            }
            // Update never prunes persistentSounds, so its invalid entries are removed here.
            persistentSounds.RemoveAll(sound => !sound.IsValid);
        }
        #endregion

        #region music and ambiance
        public static void PlayMusic(string address)
        {
            // Asking for the music already set does nothing, so it does not restart. StopMusic
            // clears the address so the same music can play again.
            if (Instance != null && address != Instance.musicAddress)
            {
                Instance.musicAddress = address;
                Instance.Load(address, Instance.musicSource, true);
            }
        }

        public static void StopMusic()
        {
            if (Instance != null)
            {
                Instance.musicAddress = null;
                // Stop keeps the clip on the source.
                Instance.musicSource.Stop();
            }
        }

        public static void PlayAmbiance(string address)
        {
            // The same rule as PlayMusic applies: the current ambiance is not restarted.
            if (Instance != null && address != Instance.ambianceAddress)
            {
                Instance.ambianceAddress = address;
                Instance.Load(address, Instance.ambianceSource, true);
            }
        }

        public static void StopAmbiance()
        {
            if (Instance != null)
            {
                Instance.ambianceAddress = null;
                Instance.ambianceSource.Stop();
            }
        }
        #endregion

        #region volumes
        public static float GetMusicVolume() { return PlayerPrefs.GetFloat(kMusicVolume, 1f); }
        public static float GetSoundVolume() { return PlayerPrefs.GetFloat(kSoundVolume, 1f); }
        /// <summary>
        /// Mutes are stored as 0 or 1, and no entry means not muted. Volumes default to 1.
        /// </summary>
        public static bool GetMusicMuted() { return PlayerPrefs.GetInt(kMusicMuted, 0) == 1; }
        public static bool GetSoundMuted() { return PlayerPrefs.GetInt(kSoundMuted, 0) == 1; }

        /// <summary>
        /// What a sound's volume is multiplied by: the sound volume and its correction, 0 when muted.
        /// </summary>
        public static float GetSoundChannelVolume()
        {
            // For example, a sound volume of 0.8 with a correction of 0.5 gives 0.4.
            return GetSoundMuted() ? 0f : GetSoundVolume() * SoundManagerSettings._soundVolumeCorrection;
        }

        public static void SetMusicVolume(float volume)
        {
            // The value is stored clamped to 0..1, so 1.5 is saved as 1.
            PlayerPrefs.SetFloat(kMusicVolume, Mathf.Clamp01(volume));
            ApplyMusicVolume();
        }

        public static void SetSoundVolume(float volume)
        {
            PlayerPrefs.SetFloat(kSoundVolume, Mathf.Clamp01(volume));
            ApplySoundVolume();
        }

        public static void SetMusicMuted(bool muted)
        {
            PlayerPrefs.SetInt(kMusicMuted, muted ? 1 : 0);
            ApplyMusicVolume();
        }

        public static void SetSoundMuted(bool muted)
        {
            PlayerPrefs.SetInt(kSoundMuted, muted ? 1 : 0);
            ApplySoundVolume();
        }

        private static void ApplyMusicVolume()
        {
            if (Instance == null)
            {
                return;
            }
            // Ambiance follows the music volume and mute, each source with its own correction. A
            // volume of 0.5 with a music correction of 0.8 gives 0.4.
            float volume = GetMusicMuted() ? 0f : GetMusicVolume();
            Instance.musicSource.volume = volume * SoundManagerSettings._musicVolumeCorrection;
            Instance.ambianceSource.volume = volume * SoundManagerSettings._ambianceVolumeCorrection;
        }

        private static void ApplySoundVolume()
        {
            if (Instance == null)
            {
                return;
            }
            foreach (SMSound sound in Instance.sounds)
            {
                // Each volume is set back to its own value so that SetVolume runs again under the
                // new setting.
                sound.SetVolume(sound.GetVolume());
            }
            foreach (SMLoopSound loopSound in Instance.loopSounds)
            {
                loopSound.SetVolume(loopSound.GetVolume());
            }
        }
        #endregion
    }
}
