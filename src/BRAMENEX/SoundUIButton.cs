/*
 * Toggles mute for either music or sound effects through ELLEDEX.SoundManager and shows an overlay
 * image while muted. OnEnable reads the current muted state, and each click flips it, updates the
 * overlay and writes it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BRAMENEX
{
[RequireComponent(typeof(Button))]
public class SoundUIButton : MonoBehaviour
{
    public enum SoundButtonType { music, sound };
    public SoundButtonType soundType;
    public Image desactivatedImage;

    private bool isMuted;

    void Start()
    {
        Button button = GetComponent<Button>();
        if (desactivatedImage == null)
        {
            // Falls back to the first Image on this object or its children, which may be the
            // button's own graphic.
            desactivatedImage = GetComponentInChildren<Image>();
        }
        button.onClick.AddListener(OnSoundButtonClicked);
    }

    private void OnEnable()
    {
        isMuted = soundType.Equals(SoundButtonType.music) ? ELLEDEX.SoundManager.GetMusicMuted() : ELLEDEX.SoundManager.GetSoundMuted();

		if(desactivatedImage == null)
		{
			desactivatedImage = GetComponentInChildren<Image>();
		}

		if(desactivatedImage)
		{
			desactivatedImage.gameObject.SetActive(isMuted);
		}
    }
    private void OnSoundButtonClicked()
    {
        isMuted = !isMuted;

        if (isMuted)
        {
            desactivatedImage.gameObject.SetActive(true);
        }
        else
        {
            // Unmuting hides the overlay only when that channel's volume is above zero, so a
            // zero-volume channel still looks switched off.
            if ((soundType == SoundButtonType.music && ELLEDEX.SoundManager.GetMusicVolume() > 0.0f) ||
                (soundType == SoundButtonType.sound && ELLEDEX.SoundManager.GetSoundVolume() > 0.0f))
            {
                desactivatedImage.gameObject.SetActive(false);
            }
        }

        ConsoleProDebug.LogToFilter("Setting audio muted: " + isMuted.ToString(), "Sounds");
        if (soundType.Equals(SoundButtonType.music))
        {
            ELLEDEX.SoundManager.SetMusicMuted(isMuted);
        }
        else
        {
            ELLEDEX.SoundManager.SetSoundMuted(isMuted);
        }
    }
}
}
