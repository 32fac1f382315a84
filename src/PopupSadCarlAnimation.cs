/*
 * Loops a water drop that grows, falls targetLocalY from its starting anchored position, and
 * shrinks away. A click shakes the whole object once; m_carlTouched blocks overlapping shakes.
 * Play and disable both reset the drop, and the reset kills the running sequence.
 */
using DG.Tweening;
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class PopupSadCarlAnimation : PopupBaseAnimation
{
	public Button carlButton;
	public RectTransform waterDrop;
	public float animationTime = 2.0f;
	public float targetLocalY = -50.0f;
	public float scaleTime = 0.33f;
	public float shakeStrength = 6.0f;

	public bool testPlay;

	private Vector3 m_startPos;
	private Vector3 m_targetPos;

	private Sequence m_sequence;

	private bool m_carlTouched;

	private void Start()
	{
		// The start and target positions are computed once here, so later changes to targetLocalY
		// do not move the fall target.
		m_startPos = waterDrop.anchoredPosition;
		m_targetPos = m_startPos;
		m_targetPos.y += targetLocalY;

		if (carlButton)
		{
			carlButton.onClick.AddListener(OnCarlClicked);
		}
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
	}

	public override void Play()
	{
		ResetAnimation();
		m_sequence = DOTween.Sequence();
		// The drop scales in while it falls. The shrink is inserted at animationTime - scaleTime
		// and lasts 0.05 s less than scaleTime; with the defaults it runs from 1.67 s to 1.95 s,
		// finishing before the 2 s fall does.
		m_sequence.Append(waterDrop.DOScale(1.0f, scaleTime))
			.Join(waterDrop.DOAnchorPos(m_targetPos, animationTime).SetEase(Ease.OutQuad))
			.Insert(animationTime - scaleTime, waterDrop.DOScale(0.0f, scaleTime - 0.05f).SetEase(Ease.InOutSine)).SetLoops(-1, LoopType.Restart);
	}

	public override void ResetAnimation()
	{
		m_sequence.Kill();
		m_sequence = null;
		waterDrop.localScale = Vectors.Zero;
		if (m_startPos != Vectors.Zero)
		{
			waterDrop.transform.localPosition = m_startPos;
		}
	}

	private void OnCarlClicked()
	{
		if (!m_carlTouched)
		{
			m_carlTouched = true;
			
			// The whole object is shaken, not just the drop; the flag clears when the 0.5 s shake
			// completes.
			transform.DOShakePosition(0.5f, shakeStrength).OnComplete(OnCarlClickedFinished);
		}
	}

	private void OnCarlClickedFinished()
	{
		m_carlTouched = false;
	}

}
