/*
 * Plays a one-shot splash animation: the group starts invisible at a fifth of its size, fades in,
 * springs to full size and fades out. It then fires the static finish callback once and destroys
 * its own object. Start triggers it, and m_playing stops later calls from starting a second
 * sequence.
 */
using UnityEngine;
using DG.Tweening;
using ELLEDEX;

public class SplashscreenAnim : MonoBehaviour
{
    public CanvasGroup splashscreenGroup;
    AudioSource m_audioSource;
    bool m_playing;

    public static System.Action OnSplashScreenFinished;

    void Start()
    {
        splashscreenGroup.alpha = 0f;
        splashscreenGroup.GetComponent<RectTransform>().localScale = ELLEDEX.Constants.Vectors.One * 0.2f;

        PlaySplashScreen();
    }

    public void PlaySplashScreen()
    {
        if(m_playing)
        {
            return;
        }

        m_playing = true;

        m_audioSource = GetComponent<AudioSource>();

        if(m_audioSource)
        {
            m_audioSource.Play();
        }

        Sequence sequence = DOTween.Sequence();
        // The timeline runs fade-in from 0.5 to 0.6 s, scale from 0.6 to 1.8 s, and the inserted
        // fade-out from 1.8 to 2.2 s, so OnComplete fires at about 2.2 s.
        sequence
        .Append(splashscreenGroup.DOFade(1f, 0.1f).SetDelay(0.5f).SetEase(Ease.InSine))
        .Append(splashscreenGroup.transform.DOScale(Constants.Vectors.One, 1.2f).SetEase(Ease.OutElastic, 1f))
        .Insert(1.8f,
                splashscreenGroup.DOFade(0f, 0.4f).SetEase(Ease.InSine)
               )
        .OnComplete(OnSplashScreenAnimationFinished);
    }

    public void OnSplashScreenAnimationFinished()
    {
        if(OnSplashScreenFinished != null)
        {
            OnSplashScreenFinished();
            OnSplashScreenFinished = null;
        }

        Destroy(this.gameObject, 0.1f);
    }
}
