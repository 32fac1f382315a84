/*
 * Animates a popup frog with DOTween. Play starts an endless arm swing, while Update keeps
 * separate timers for the mouth and the eyes. When a timer passes its randomly drawn target, it
 * fires a close-and-reopen tween, draws a new target and resets to zero.
 */
using DG.Tweening;
using UnityEngine;

public class PopupFrogAnimation : PopupBaseAnimation
{
  public Transform[] eyesPivot;
  public Transform mouth;
  public Transform arm;

  float m_mouthTimer, m_eyesTimer, m_mouthTargetTime, m_eyesTargetTime;

  /// <summary>
  /// The x and y values are the lower and upper bounds in seconds: the mouth moves every 2 to 6 s,
  /// the eyes blink every 4 to 8 s.
  /// </summary>
  Vector2 m_mouthRandomTime=new Vector2(2,6);
  Vector2 m_eyesRandomTime=new Vector2(4,8);

  private void Start()
  {
    m_mouthTargetTime=Random.Range(m_mouthRandomTime.x,m_mouthRandomTime.y);
    m_eyesTargetTime=Random.Range(m_eyesRandomTime.x,m_eyesRandomTime.y);
    Play();
  }

  private void Update()
  {
    m_mouthTimer+=Time.deltaTime;
    if(m_mouthTimer>m_mouthTargetTime)
    {
      m_mouthTargetTime=Random.Range(m_mouthRandomTime.x,m_mouthRandomTime.y);
      m_mouthTimer=0;
      // Scaling Y to 0 with 2 yoyo loops closes the mouth and reopens it to its starting scale.
      mouth.DOScaleY(0,Random.Range(0.2f,0.5f)).SetLoops(2,LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    m_eyesTimer+=Time.deltaTime;
    if(m_eyesTimer>m_eyesTargetTime)
    {
      // Both eyes share the 0.1 s timing so they blink together, which needs at least two entries
      // in eyesPivot.
      eyesPivot[0].DOScaleY(0,0.1f).SetLoops(2,LoopType.Yoyo).SetEase(Ease.InBack);
      eyesPivot[1].DOScaleY(0,0.1f).SetLoops(2,LoopType.Yoyo).SetEase(Ease.InBack);
      m_eyesTargetTime=Random.Range(m_eyesRandomTime.x,m_eyesRandomTime.y);
      m_eyesTimer=0;
    }
  }

  public override void Play()
  {
    // Loops of -1 repeat forever, rotating to -22 degrees on Z and back, 0.75 s each way.
    arm.DORotate(new Vector3(0,0,-22),0.75f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo);
  }
  
}
