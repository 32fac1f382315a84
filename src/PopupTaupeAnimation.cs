/*
 * Animates a mole-like popup character with DOTween. Play builds a sequence: the hands scale in,
 * the body rises from a hidden spot 60 units below its rest position, and a hand holding a message
 * appears and then sways without end. Update blinks the eyes at random intervals. Clicking the
 * idle character hides the hands, hops it up, drops it out of view and calls Play again.
 * ResetAnimation restores the hidden pose on Start, on disable and before every Play after the
 * first.
 */
using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

public class PopupTaupeAnimation : PopupBaseAnimation
{
    /// <summary>
    /// Inspector toggle: setting it true plays once on the next frame and clears itself.
    /// </summary>
    public bool playTest = false;

    public RectTransform taupe;
    public Button taupeButton;
    public Image leftGoingUpHand;
    public Image rightGoingUpHand;
    public Image leftHandHoldingMessage;
    public RectTransform leftEye;
    public RectTransform rightEye;

    private Vector3 m_startAnchoredPos;
    private Vector3 m_outsidePos;

    private Sequence m_sequence;
    private bool m_playingAnim;
    private float m_timer;
    private float m_timeToWait = 1.5f;
    private bool m_isFirstAnimation = true;

    void Start()
    {
        // Rest and hidden positions are captured only while m_startAnchoredPos is still zero.
        if (m_startAnchoredPos == Constants.Vectors.Zero)
        {
            m_startAnchoredPos = taupe.anchoredPosition;
            m_outsidePos = m_startAnchoredPos;
            m_outsidePos.y -= 60;
        }

        taupeButton.onClick.AddListener(OnTaupeClicked);
        ResetAnimation();
    }

    private void Update()
    {
        if (playTest)
        {
            Play();
            playTest = false;
        }

        m_timer += Time.deltaTime;

        if (m_timer >= m_timeToWait)
        {
            // A blink squashes each eye to a tenth of its height and back, 0.1 s each way; the
            // next wait is then drawn between 0.5 and 2 s.
            rightEye.DOScale(new Vector3(1f, .1f), 0.1f).SetEase(Ease.Linear).SetLoops(2,LoopType.Yoyo);
            leftEye.DOScale(new Vector3(1f, .1f), 0.1f).SetEase(Ease.Linear).SetLoops(2,LoopType.Yoyo);
            m_timeToWait = Random.Range(0.5f, 2f);
            m_timer = 0;
        }
    }

    private void OnDisable()
    {
        ResetAnimation();
    }

    public override void ResetAnimation()
    {
        m_playingAnim = false;
        // Only tweens on the message hand and eyes are killed; positions, scales and the -6 degree
        // angle are then set directly.
        leftHandHoldingMessage.transform.DOKill();
        rightEye.DOKill();
        leftEye.DOKill();
        taupe.anchoredPosition = m_outsidePos;
        leftGoingUpHand.transform.localScale = Constants.Vectors.Zero;
        leftHandHoldingMessage.transform.localScale = Constants.Vectors.Zero;
        rightGoingUpHand.transform.localScale = Constants.Vectors.Zero;
        rightEye.transform.localScale = Constants.Vectors.One;
        leftEye.transform.localScale = Constants.Vectors.One;
        leftHandHoldingMessage.transform.eulerAngles = new Vector3(0, 0, -6);
    }

    public override void Play()
    {
        if (m_sequence != null && m_sequence.IsPlaying())
        {
            return;
        }

        // Start already reset the pose, so the first Play skips the reset.
        if (!m_isFirstAnimation)
            ResetAnimation();

        m_isFirstAnimation = false;
        
        m_playingAnim = true;
        m_sequence = DOTween.Sequence();
        // Timeline: the right hand grows over 0.33 s, the left joins at 0.25 s, there is a 0.15 s
        // pause, the body rises over 0.5 s, then the left hand shrinks and the message hand grows.
        m_sequence.Append(
                rightGoingUpHand.transform.DOScale(1, 0.33f).SetEase(Ease.OutBack))
            .Insert(0.25f, leftGoingUpHand.transform.DOScale(1, 0.33f).SetEase(Ease.OutBack))
            .AppendInterval(0.15f)
            .Append(
                taupe.DOAnchorPos(m_startAnchoredPos, 0.5f).SetEase(Ease.OutBack))
            .Append(
                leftGoingUpHand.transform.DOScale(0, 0.15f).SetEase(Ease.InOutSine))
            .Append(
                leftHandHoldingMessage.transform.DOScale(1, 0.25f).SetEase(Ease.InOutSine))
            .AppendCallback(OnTweenFinished);
    }

    void OnTweenFinished()
    {
        // Sways the message hand from its reset angle of -6 toward 18 degrees over two seconds
        // each way, until ResetAnimation kills it.
        leftHandHoldingMessage.transform.DORotate(new Vector3(0, 0, 18), 2).SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo);
        // Clearing the sequence and flag lets Play and clicks start again.
        m_sequence = null;
        m_playingAnim = false;
    }

    void OnTaupeClicked()
    {
        if (!m_playingAnim)
        {
            leftHandHoldingMessage.transform.DOScale(0, 0.33f);
            rightGoingUpHand.transform.DOScale(0, 0.33f).SetDelay(0.25f);
            Vector3 offsetPos = m_startAnchoredPos;
            offsetPos.y += 12f;
            // The hop lifts the body 12 units after a 0.4 s delay; GoDownTween then sinks it to
            // the hidden spot and restarts Play, whose reset stops the sway.
            taupe.DOAnchorPos(offsetPos, 0.25f).SetEase(Ease.InSine).SetDelay(0.4f).OnComplete(GoDownTween);
            m_playingAnim = true;
        }
    }

    void GoDownTween()
    {
        taupe.DOAnchorPos(m_outsidePos, 0.25f).OnComplete(Play);
    }
}
