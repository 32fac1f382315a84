/*
 * Sways the rabbit's head and hand in endless loops, and a click wobbles the whole rabbit through
 * a three-step rotation sequence. m_rabbitTouched blocks new clicks until the sequence's final
 * callback clears it.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class PopupRabbitAnimation : PopupBaseAnimation
{
	public RectTransform rabbitParent;
	public RectTransform head;
	public RectTransform hand;
	public Button button;

	public float headTargetRotation = 10.0f;
	public float handTargetRotation = -25.0f;

	public float animationTime = 1.0f;
	public float shakeStrength = 6.0f;

	public bool testPlay;

	private bool m_rabbitTouched;

	private float m_handStartRotation;

	private Sequence m_rabbitTouchSequence;

	private void Start()
	{
		button.onClick.AddListener(OnRabbitClicked);
		// The hand's z angle is cached here so that each reset returns the hand to its starting
		// pose rather than to a fixed angle.
		m_handStartRotation = hand.eulerAngles.z;
	}

	private void Update()
	{
		if (testPlay)
		{
			Play();
			testPlay = false;
		}
	}

	private void OnDisable()
	{
		ResetAnimation();
	}

	public override void Play()
	{
		ResetAnimation();

		head.DORotate(new Vector3(0, 0, headTargetRotation), animationTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		// The hand cycle is 0.66 of the head cycle (0.66 s against 1 s by default), so the two
		// motions drift out of phase.
		hand.DORotate(new Vector3(0.0f, 0.0f, handTargetRotation), animationTime * 0.66f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	public override void ResetAnimation()
	{
		head.DOKill();
		hand.DOKill();
		// The head starts at the negative angle so the yoyo swings it evenly across
		// ±headTargetRotation.
		head.eulerAngles = new Vector3(0.0f, 0.0f, -headTargetRotation);
		hand.eulerAngles = new Vector3(0.0f, 0.0f, m_handStartRotation);
	}

	private void OnRabbitClicked()
	{
		if (!m_rabbitTouched)
		{
			m_rabbitTouched = true;
			m_rabbitTouchSequence = DOTween.Sequence();
			// The rotation goes 30, then -30, then 0 over 0.33 + 0.66 + 0.33 s; the middle step
			// covers twice the arc in twice the time, about 90 degrees per second throughout.
			m_rabbitTouchSequence.Append(rabbitParent.DORotate(new Vector3(0.0f, 0.0f, 30.0f), 0.33f).SetEase(Ease.InOutSine))
				.Append(rabbitParent.DORotate(new Vector3(0.0f, 0.0f, -30.0f), 0.66f).SetEase(Ease.InOutSine))
				.Append(rabbitParent.DORotate(Vectors.Zero, 0.33f).SetEase(Ease.InOutSine))
				.AppendCallback(OnRabbitAnimFinished);
		}
	}

	private void OnRabbitAnimFinished()
	{
		// The flag is cleared only when the sequence ends, so clicks during the wobble are
		// ignored.
		m_rabbitTouched = false;
		m_rabbitTouchSequence = null;
	}
}
