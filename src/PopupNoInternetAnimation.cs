/*
 * Rocks an exclamation point endlessly and plays a spin-and-hop when the wifi button is clicked.
 * The wifi symbol spins to 300 degrees and back, while the exclamation point hops up-left and
 * returns. m_animatingWifi blocks new clicks until the symbol's return spin finishes.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class PopupNoInternetAnimation : PopupBaseAnimation
{
	public RectTransform wifiSymbol;
	public RectTransform exclamationPoint;
	public Button wifiButton;
	public float targetRotation = 25.0f;

	public float shakeStrength;

	public bool testPlay;

	private bool m_animatingWifi;

	private void Start()
	{
		wifiButton.onClick.AddListener(OnWifiClicked);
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

		exclamationPoint.DORotate(new Vector3(0, 0, targetRotation), 1.0f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	public override void ResetAnimation()
	{
		exclamationPoint.DOKill();
		// The rotation starts at the negative angle so the yoyo swings symmetrically; with 25, the
		// point rocks from -25 to 25 degrees every second.
		exclamationPoint.transform.eulerAngles = new Vector3(0.0f, 0.0f, -targetRotation);
	}

	private void OnWifiClicked()
	{
		if (m_animatingWifi)
			return;

		m_animatingWifi = true;
		// The hop offset is taken from the point's position at click time, 75 left and 75 up.
		Vector3 anchor = exclamationPoint.anchoredPosition;
		anchor.x -= 75.0f;
		anchor.y += 75.0f;
		wifiSymbol.DORotate(new Vector3(0.0f, 0.0f, 300.0f), 0.5f, RotateMode.FastBeyond360).SetEase(Ease.InQuad).OnComplete(OnWifiAnimationCompleted);
		// The 0.42 s delay starts the hop near the end of the 0.5 s spin; two yoyo loops take it
		// out and back in 1.1 s.
		exclamationPoint.DOAnchorPos(anchor, 0.55f).SetDelay(0.42f).SetEase(Ease.OutQuad).SetLoops(2, LoopType.Yoyo);
	}

	private void OnWifiAnimationCompleted()
	{
		wifiSymbol.DORotate(Vectors.Zero, 0.5f, RotateMode.FastBeyond360).SetEase(Ease.InOutSine).OnComplete(() => 
		{
			m_animatingWifi = false;
		});
	}
}
