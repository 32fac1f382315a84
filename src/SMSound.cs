using UnityEngine;

/// <summary>
/// One sound playing on its own AudioSource. Volume and pitch are the values last set; the source
/// plays them scaled by the sound channel. Source becomes null once the sound has finished.
/// </summary>
[System.Serializable]
public class SMSound
{
    public AudioSource Source;

    private float volume = 1f;
    private float pitch = 1f;

    public bool IsValid
    {
        get { return Source != null; }
    }

    public float GetVolume()
    {
        return volume;
    }

    public float GetPitch()
    {
        return pitch;
    }

    public SMSound SetVolume(float volume)
    {
        this.volume = volume;
        if (IsValid)
        {
            Source.volume = volume * ELLEDEX.SoundManager.GetSoundChannelVolume();
        }
        return this;
    }

    public SMSound SetPitch(float pitch)
    {
        this.pitch = pitch;
        if (IsValid)
        {
            Source.pitch = pitch;
        }
        return this;
    }
}
