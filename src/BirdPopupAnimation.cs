/*
 * Animates a bird popup. On enable it resets every part, starts the looping body bob and wing
 * flaps, and slides the bird from a fixed start anchor to the anchored position of targetPosition.
 * When that slide ends, the talking box and heart scale in and the bird starts accepting clicks. A
 * click flies the bird away and then restarts the whole cycle. m_animationFinished is set only
 * when the bird arrives, so clicks during the entry are ignored.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class BirdPopupAnimation : PopupBaseAnimation
{
	public RectTransform targetPosition;
	public Button birdButton;

	public RectTransform birdParent;
	public RectTransform birdBody;
	public RectTransform rightWing;
	public RectTransform leftWing;
	public RectTransform talkingBox;
	public RectTransform heart;

	public bool testPlay;

	private bool m_animationFinished;

	/// <summary>
	/// Every reset puts the bird back at this anchored position, and each entry slide starts from
	/// here.
	/// </summary>
	private Vector3 m_startAnchoredPos = new Vector3(380.0f, -200.0f, 0.0f);

	private void Start()
	{
		birdButton.onClick.AddListener(OnBirdClicked);
	}

	void OnEnable()
	{
		RestartAndPlay();
	}

	void Update()
	{
		if (testPlay)
		{
			RestartAndPlay();
			testPlay = false;
		}
	}

	public override void ResetAnimation()
	{
		m_animationFinished = false;

		// Tweens are killed before the transforms are written; otherwise looping tweens from an
		// earlier Play would keep overwriting the reset values.
		birdBody.DOKill();
		leftWing.DOKill();
		heart.DOKill();
		rightWing.DOKill();
		talkingBox.DOKill();
		birdParent.DOKill();

		birdBody.localPosition = Vectors.Zero;
		Vector3 rot = new Vector3(0, 0, -50);
		leftWing.transform.eulerAngles = rot;
		rightWing.transform.eulerAngles = rot;

		talkingBox.localScale = Vectors.Zero;
		heart.localScale = Vectors.Zero;

		birdParent.anchoredPosition = m_startAnchoredPos;
	}

	public override void Play()
	{
		// The bob target is relative to the current local Y, so it depends on ResetAnimation
		// having just placed the body.
		float newY = birdBody.localPosition.y + 7.5f;
		birdBody.DOLocalMoveY(newY, 0.66f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
		birdBody.DORotate(Vectors.Zero, 0.66f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

		leftWing.DORotate(new Vector3(0, 0, 16), 0.33f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.01f);
		rightWing.DORotate(new Vector3(0, 0, 30), 0.33f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

		birdParent.DOAnchorPos(targetPosition.anchoredPosition, 1.5f).SetDelay(0.5f).SetEase(Ease.OutSine).OnComplete(OnMoveComplete);
	}

	public void OnMoveComplete()
	{
		talkingBox.DOScale(1, 0.33f).SetEase(Ease.OutSine).SetDelay(0.1f);
		heart.DOScale(1, 0.33f).SetEase(Ease.OutSine).SetDelay(0.25f);
		// The pulse starts at 0.581 s, just after the 0.25 s delay plus the 0.33 s scale-in (0.58
		// s), so it begins once the heart is full size.
		heart.DOScale(0.9f, 0.5f).SetEase(Ease.InOutSine).SetDelay(0.581f).SetLoops(-1, LoopType.Yoyo);

		m_animationFinished = true;
	}

	private void OnBirdClicked()
	{
		if (!m_animationFinished)
			return;
		// The flag is cleared before the fly-off, so extra clicks do nothing until the cycle
		// restarts and the bird arrives again.
		m_animationFinished = false;
		birdParent.DOMove(new Vector3(-300.0f, 1900.0f, 0.0f), 0.9f).SetEase(Ease.InOutSine).OnComplete(RestartAndPlay);
	}

	private void RestartAndPlay()
	{
		ResetAnimation();
		Play();
	}
}
