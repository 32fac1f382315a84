/*
 * Animates a character popup: two lights fade in alternation, and Update triggers blinks, eyebrow
 * twitches and mouth twitches at random intervals. A click, or PlayMattGoOutAnimation, wobbles the
 * rect and drops it off screen. Unless the exit flag is set, the rect then reappears above and
 * springs back to its start anchor, and only then are clicks accepted again. Enabling the
 * component resets and plays it; disabling it resets it.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class PopupMattAnimation : PopupBaseAnimation
{
	[Header("References")]
	public Image redLight;
	public Image blueLight;
	public RectTransform leftEye;
	public RectTransform rightEye;
	public RectTransform eyebrows;
	public RectTransform mouth;
	public Button mattButton;

	[Header("Params")]
	public Vector3 startAnchorPosition = new Vector3(-69.89f, 34.412f);

	[Header("Editor")]
	public bool testPlay;
	public bool resetAnimation;

	/// <summary>
	/// Seconds until the next blink, eyebrow twitch and mouth twitch. The first values are fixed;
	/// each later one is drawn at random when its effect fires.
	/// </summary>
	private float m_timeToWait1 = 1.0f;
	private float m_timeToWait2 = 1.8f;
	private float m_timeToWait3 = 3.0f;

	/// <summary>
	/// Each frame Update adds deltaTime to these timers, and a timer goes back to zero when its
	/// effect fires.
	/// </summary>
	private float m_timer1 = 0.0f;
	private float m_timer2 = 0.0f;
	private float m_timer3 = 0.0f;

	private bool m_mattClicked;

	private RectTransform m_rectTrans;

	private bool m_isEndingAnimation;

	private void Start()
	{
		m_rectTrans = GetComponent<RectTransform>();
		mattButton.onClick.AddListener(OnMattClicked);
	}

	private void OnEnable()
	{
		ResetAnimation();
		Play();
	}

	private void OnDisable()
	{
		ResetAnimation();
	}

	private void Update()
	{
		if (testPlay)
		{
			Play();
			testPlay = false;
		}
		else if (resetAnimation)
		{
			ResetAnimation();
			resetAnimation = false;
		}

		m_timer1 += Time.deltaTime;
		if (m_timer1 >= m_timeToWait1)
		{
			// A 0.1 s squash with two yoyo loops flattens the eye to 10% height and restores it
			// within 0.2 s, which reads as a blink.
			rightEye.DOScale(new Vector3(1.0f, 0.1f), 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
			leftEye.DOScale(new Vector3(1.0f, 0.1f), 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);

			m_timeToWait1 = Random.Range(1.0f, 3f);
			m_timer1 = 0.0f;
		}

		m_timer2 += Time.deltaTime;
		if (m_timer2 >= m_timeToWait2)
		{
			eyebrows.DOScaleY(0.65f, 0.2f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
			m_timeToWait2 = Random.Range(1.0f, 5f);
			m_timer2 = 0.0f;
		}

		m_timer3 += Time.deltaTime;
		if (m_timer3 >= m_timeToWait3)
		{
			mouth.DOScaleY(0.33f, 0.33f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
			m_timeToWait3 = Random.Range(1.0f, 5f);
			m_timer3 = 0.0f;
		}
	}

	public override void Play()
	{
		redLight.DOFade(0.0f, 0.33f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		// The blue delay equals the fade duration, so blue starts fading as red reaches zero and
		// the two lights alternate.
		blueLight.DOFade(0.0f, 0.33f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(0.33f);
	}

	public override void ResetAnimation()
	{
		redLight.DOKill();
		blueLight.DOKill();
		leftEye.DOKill();
		rightEye.DOKill();
		mouth.DOKill();

		Color col = Colors.White;
		col.a = 0.66f;
		redLight.color = col;
		blueLight.color = col;

		// OnEnable runs before Start, so the reset can happen before Start has cached the rect; it
		// is fetched here if still missing.
		if (m_rectTrans == null)
		{
			m_rectTrans = GetComponent<RectTransform>();
		}
		m_rectTrans.anchoredPosition = startAnchorPosition;
		m_rectTrans.eulerAngles = Vectors.Zero;
		eyebrows.transform.localScale = new Vector3(1.0f, 0.25f, 1.0f);
		mouth.localScale = Vectors.One;
		leftEye.localScale = Vectors.One;
		rightEye.localScale = Vectors.One;

		m_mattClicked = false;
	}

	public void PlayMattGoOutAnimation()
	{
		// The flag is set before the click handler runs so that the completion callback skips the
		// return trip and the character stays off screen.
		m_isEndingAnimation = true;
		OnMattClicked();
	}

	public Tweener PlayMattGoodAnswerAnimation()
	{
		if (m_rectTrans == null)
		{
			m_rectTrans = GetComponent<RectTransform>();
		}

		Vector3 targetAnchorPos = startAnchorPosition;
		targetAnchorPos.x += 20.0f;
		targetAnchorPos.y += 50.0f;

		// The tweener is returned so callers can chain onto the punch or wait for it to finish.
		return m_rectTrans.DOPunchAnchorPos(targetAnchorPos, 0.8f, 1, 1.0f);
	}

	private void OnMattClicked()
	{
		if (m_mattClicked)
			return;

		m_mattClicked = true;

		Vector3 targetAnchorPos = startAnchorPosition;
		targetAnchorPos.x += 400.0f;
		targetAnchorPos.y -= 800.0f;
		
		// Twenty 0.1 s yoyo loops give about 2 s of wobble between 0 and 3 degrees, which lasts
		// past the 0.1 s delay and 1 s drop.
		m_rectTrans.DORotate(new Vector3(0.0f, 0.0f, 3.0f), 0.1f).SetLoops(20, LoopType.Yoyo).SetEase(Ease.InOutQuad);
		// InBack with overshoot 1.4 pulls back slightly before the rect moves 400 right and 800
		// down.
		m_rectTrans.DOAnchorPos(targetAnchorPos, 1.0f).SetEase(Ease.InBack, 1.4f).OnComplete(OnMattClickedAnimFinished).SetDelay(0.1f);
	}

	private void OnMattClickedAnimFinished()
	{
		if (m_isEndingAnimation)
		{
			m_isEndingAnimation = false;
			return;
		}

		Vector3 targetAnchorPos = startAnchorPosition;
		// The mirrored offset places the rect 400 left of and 800 above the start, so it comes
		// back in from the opposite corner.
		targetAnchorPos.x -= 400.0f;
		targetAnchorPos.y += 800.0f;
		m_rectTrans.anchoredPosition = targetAnchorPos;

		// The click flag is cleared only on arrival, so clicks stay blocked for the whole
		// down-and-back run.
		m_rectTrans.DOAnchorPos(startAnchorPosition, 1.0f).SetEase(Ease.OutBack, 1.0f).OnComplete(SetMatClickedFalse);
	}

	private void SetMatClickedFalse()
	{
		m_mattClicked = false;
	}
}
