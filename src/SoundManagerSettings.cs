/*
 * Pairs a serialized set of interface sound addresses with play methods, each passing one address
 * to ELLEDEX.SoundManager, so menus, popups and the parent calculator play their sounds through
 * this asset without holding the addresses themselves. The static getters are thin forwards to
 * SoundManager and keep no state here.
 */
using UnityEngine;

/// <summary>
/// Sound settings asset: each channel's volume correction and the addresses of the interface
/// sounds. The volumes and mutes it reports are SoundManager's.
/// </summary>
public class SoundManagerSettings : ScriptableObject
{
    /// <summary>
    /// Unity does not serialize static fields, so these corrections are not saved with the asset;
    /// each starts at 1 for the run and is shared by every instance.
    /// </summary>
    public static float _musicVolumeCorrection = 1f;
    public static float _ambianceVolumeCorrection = 1f;
    public static float _soundVolumeCorrection = 1f;

    /// <summary>
    /// Set in the Inspector; the Play methods below pass them to SoundManager unchanged.
    /// </summary>
    [SerializeField] string openMenuButtonSound = string.Empty;
    [SerializeField] string closeMenuButtonSound = string.Empty;
    [SerializeField] string goBackButtonSound = string.Empty;
    [SerializeField] string openPositivePopupSound = string.Empty;
    [SerializeField] string openNegativePopupSound = string.Empty;
    [SerializeField] string calculatorGoodAnswerSound = string.Empty;
    [SerializeField] string calculatorErrorSound = string.Empty;
    [SerializeField] string calculatorUndoSound = string.Empty;
    [SerializeField] string calculatorNumberClickedSound = string.Empty;

    public static float GetMusicVolume() { return ELLEDEX.SoundManager.GetMusicVolume(); }
    public static float GetSoundVolume() { return ELLEDEX.SoundManager.GetSoundVolume(); }
    public static bool GetMusicMuted() { return ELLEDEX.SoundManager.GetMusicMuted(); }
    public static bool GetSoundMuted() { return ELLEDEX.SoundManager.GetSoundMuted(); }
    // Ambiance plays on the music channel.
    public static bool GetAmbianceMuted() { return ELLEDEX.SoundManager.GetMusicMuted(); }

    public void PlayOpenMenuButtonSound() { ELLEDEX.SoundManager.PlaySound(openMenuButtonSound); }
    public void PlayCloseMenuButtonSound() { ELLEDEX.SoundManager.PlaySound(closeMenuButtonSound); }
    public void PlayGoBackButtonSound() { ELLEDEX.SoundManager.PlaySound(goBackButtonSound); }
    public void PlayOpenPositivePopupSound() { ELLEDEX.SoundManager.PlaySound(openPositivePopupSound); }
    public void PlayOpenNegativePopupSound() { ELLEDEX.SoundManager.PlaySound(openNegativePopupSound); }
    /// <summary>
    /// Plays the same address as the positive popup sound, only started after delay.
    /// </summary>
    public void PlayOpenPositivePopupSoundWithDelay(float delay) { ELLEDEX.SoundManager.PlaySoundWithDelay(openPositivePopupSound, delay); }
    public void PlayCalculatorOnGoodAnswerSound() { ELLEDEX.SoundManager.PlaySound(calculatorGoodAnswerSound); }
    public void PlayCalculatorErrorSound() { ELLEDEX.SoundManager.PlaySound(calculatorErrorSound); }
    public void PlayCalculatorUndoSound() { ELLEDEX.SoundManager.PlaySound(calculatorUndoSound); }
    /// <summary>
    /// Only the number-click sound hands back its SMSound, so a caller can change that playing
    /// sound's volume or pitch; the other methods drop it.
    /// </summary>
    public SMSound PlayCalculatorNumberClickedSound() { return ELLEDEX.SoundManager.PlaySound(calculatorNumberClickedSound); }
}
