/*
 * Steps through the Spine skeletons under animationsParent and through each skeleton's animations,
 * showing only the current skeleton. Each step shows a title canvas for titleCanvasTime seconds,
 * and its coroutine then calls PlayAnimationInternal. That method plays the animation once on
 * track 0, plus a sound when the skeleton's SoundAnimationsSceneInfo lists one for that name. When
 * an animation completes, a shorter finished canvas appears; with autoPlay on, its callback
 * advances to the next animation, moving to the next skeleton after the last. The two indices,
 * m_animations and the single pending canvas callback are shared by all these steps.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using System;

public class SoundAnimationsDatabase : MonoBehaviour
{
  [Header("References")]
  public Transform animationsParent;
  public Image titleCanvasImage;
  public Text titleCanvasText;

  public Button previousAnimation;
  public Button nextAnimation;
  public Button previousSkeleton;
  public Button nextSkeleton;
  public Button autoPlayButton;

  public Text skeletonNameText;
  public Text groupNameText;
  public Text animationNameText;
  public Text timeText;

  [Header("Params")]
  public float titleCanvasTime=1f;
  public bool autoPlay;

  [Header("Data")]
  [SerializeField]SkeletonAnimation[] m_skeletons;
  [SerializeField]string[] m_animations;
  /// <summary>
  /// Start sets the skeleton index to -1, so the first PlayNextSkeleton lands on 0.
  /// </summary>
  int m_skeletonIndex, m_animationIndex;

  /// <summary>
  /// HideCanvasAfterTime runs this once the canvas hides.
  /// </summary>
  UnityEngine.Events.UnityAction m_onFinishedShowingCanvas;
  Coroutine m_hideCanvasCoroutine;

  SkeletonAnimation m_skeletonCurrent;
  SoundAnimationsSceneInfo.AnimationAndSound[] m_animationSoundsCurrent;

  /// <summary>
  /// Awake runs before Start, so the managers are ready before the first sound or Addressables
  /// lookup.
  /// </summary>
  void Awake()
  {
    ELLEDEX.SoundManager.Init();
    ELLEDEX.AddressablesManager.Init();
    ELLEDEX.Constants.Apps.SetCurrentApp("ABC");
  }

  // Start is called before the first frame update
  void Start()
  {
    // Inactive children are included, because PlayNextSkeleton deactivates every skeleton but the
    // shown one.
    m_skeletons=animationsParent.GetComponentsInChildren<SkeletonAnimation>(true);

    m_skeletonIndex=-1;
    PlayNextSkeleton();

    nextAnimation.onClick.AddListener(PlayNextAnimation);
    nextSkeleton.onClick.AddListener(PlayNextSkeleton);
    if(autoPlayButton)
    {
      autoPlayButton.onClick.AddListener(OnAutoplayButtonClicked);
      Image img=autoPlayButton.GetComponent<Image>();
      if(img)
      {
        img.color=autoPlay?Color.green:Color.red;
      }
    }
      
  }

  // Update is called once per frame
  void Update()
  {
    if(m_skeletonCurrent!=null&&timeText!=null)
    {
      try
      {
        // Shows the time of track 0, the track PlayAnimationInternal uses, with two decimals:
        // 1.234 shows as 1.23.
        if(m_skeletonIndex<m_skeletons.Length&&m_skeletonCurrent.AnimationState.Tracks.Count>0)
        {
          float time=m_skeletonCurrent.AnimationState.Tracks.Items[0].AnimationTime;
          timeText.text=time.ToString("0.00");
        }
      }
      catch (Exception e)
      {
        Debug.LogError(e.Message);
      }
    }
  }

  void PlayNextSkeleton()
  {
    m_animationIndex=0;

    m_skeletonIndex++;

    // Wraps after the last skeleton: with 3 skeletons, index 2 goes on to 0.
    if(m_skeletonIndex>=m_skeletons.Length)
    {
      m_skeletonIndex=0;  
    }

    for(int i = 0; i < m_skeletons.Length; i++)
    {
      m_skeletons[i].gameObject.SetActive(i==m_skeletonIndex);
    }

    m_skeletonCurrent=m_skeletons[m_skeletonIndex];
    // Stops whatever the skeleton was playing before its title canvas shows.
    m_skeletonCurrent.AnimationState.ClearTracks();

    m_animationSoundsCurrent=null;

    if(m_skeletonCurrent!=null)
    {
      SoundAnimationsSceneInfo soundsInfo=m_skeletonCurrent.GetComponent<SoundAnimationsSceneInfo>();
      if(soundsInfo)
      {
        m_animationSoundsCurrent=soundsInfo.animationSounds;
      }

      if (groupNameText != null)
      {
        groupNameText.text = soundsInfo != null ? soundsInfo.groupName : "missing";
      }
        

      Debug.Log("added event on animation ended!");
      // Removing the handler before adding it keeps a single subscription when a skeleton comes
      // round again after a wrap.
      m_skeletonCurrent.AnimationState.Complete-=OnAnimationCompleted;
      m_skeletonCurrent.AnimationState.Complete+=OnAnimationCompleted;

      Spine.Animation[] animationsThisSkeletonAnims=m_skeletonCurrent.AnimationState.Data.SkeletonData.Animations.Items;
      if(animationsThisSkeletonAnims!=null)
      {
        // Rebuilt for each skeleton in the order its SkeletonData lists the animations; an entry
        // without a name stays null.
        m_animations=new string[animationsThisSkeletonAnims.Length];
        for(int j = 0; j < animationsThisSkeletonAnims.Length; j++)
        {
          if(animationsThisSkeletonAnims[j]!=null&&!string.IsNullOrEmpty(animationsThisSkeletonAnims[j].Name))
          {
            m_animations[j]=animationsThisSkeletonAnims[j].Name;
          }  
          else
          {
            Debug.Log("anim name not found");
          }
        }
      } 

      // The first animation starts once this canvas hides.
      ShowTitleCanvas(m_skeletonCurrent.SkeletonDataAsset.name,
        m_animations[0],
        titleCanvasTime,
        PlayAnimationInternal);
    }


  }

  void PlayNextAnimation()
  {
    if(m_skeletonCurrent==null)return;
    m_animationIndex++;
    // Past the last animation, moves on to the next skeleton, which resets the animation index to
    // 0.
    if(m_animationIndex>=m_animations.Length)
    {
      PlayNextSkeleton();
    }
    else
    {
      ShowTitleCanvas(
        m_skeletonCurrent.SkeletonDataAsset.name,
        m_animations[m_animationIndex],
        titleCanvasTime,
        PlayAnimationInternal);
    }
  }

  void PlayAnimationInternal()
  {
    m_skeletonCurrent.AnimationState.ClearTracks();
    string animName=m_animations[m_animationIndex];
    if(m_animationSoundsCurrent!=null)
    {
      // Only the first entry whose animationName matches plays a sound.
      for(int i=0;i<m_animationSoundsCurrent.Length;i++)
      {
        if(m_animationSoundsCurrent[i].HasSound(animName))
        {
          Debug.Log(m_animationSoundsCurrent[i].soundAddress+" - SOUND FOUND!! ");
          ELLEDEX.SoundManager.PlaySound(m_animationSoundsCurrent[i].soundAddress,false);
          break;
        }
     
      }
    }

    // Loop is false, so the animation ends, Complete fires and OnAnimationCompleted runs.
    m_skeletonCurrent.AnimationState.SetAnimation(0,m_animations[m_animationIndex],false);
    string currSkeletonName = m_skeletonCurrent.SkeletonDataAsset.name;
    // A name such as Frog_SkeletonData is shown as Frog.
    if(currSkeletonName.EndsWith("_SkeletonData"))
    {
      currSkeletonName = currSkeletonName.Replace("_SkeletonData",string.Empty);
    }
    skeletonNameText.text=currSkeletonName;
    animationNameText.text=m_animations[m_animationIndex];
  }

  void OnAnimationCompleted(TrackEntry entry)
  {
    Debug.Log("Animation Ended!");

    // The finished canvas lasts 0.66 times the title time, so titleCanvasTime 1 gives 0.66 s, and
    // it advances only when autoPlay is on.
    if(autoPlay)
    {
      ShowTitleCanvas("Animation Finished", titleCanvasTime*0.66f,PlayNextAnimation);
    }
    else
    {
      ShowTitleCanvas("Animation Finished", titleCanvasTime*0.66f,null);
    }
  }

  void OnAutoplayButtonClicked()
  {
    // The button turns green when autoplay is on and red when off, matching the color set in
    // Start.
    autoPlay=!autoPlay;
    Image img=autoPlayButton.GetComponent<Image>();
    if(img)
    {
      img.color=autoPlay?Color.green:Color.red;
    }
  }

  void ShowTitleCanvas(string info,float time,UnityEngine.Events.UnityAction onFinished)
  {
    // Only one pending callback is kept, so a newer canvas replaces the callback of one still
    // showing. The older coroutine is stopped, so only the newest callback runs.
    if(m_hideCanvasCoroutine!=null)StopCoroutine(m_hideCanvasCoroutine);
    m_onFinishedShowingCanvas=onFinished;
    titleCanvasText.text=info;
    titleCanvasImage.gameObject.SetActive(true);
    m_hideCanvasCoroutine=StartCoroutine(HideCanvasAfterTime(time));
  }

  /// <summary>
  /// Works like the other overload, but builds a two-line title: the skeleton name without its
  /// _SkeletonData suffix, then the animation name.
  /// </summary>
  void ShowTitleCanvas(string skeletonName,string animationName,float time,UnityEngine.Events.UnityAction onFinished)
  {
    if(m_hideCanvasCoroutine!=null)StopCoroutine(m_hideCanvasCoroutine);
    m_onFinishedShowingCanvas=onFinished;

    if(skeletonName.EndsWith("_SkeletonData"))
    {
        skeletonName = skeletonName.Replace("_SkeletonData",string.Empty);
    }

    string newLine = Environment.NewLine;
    titleCanvasText.text=skeletonName+newLine+animationName;

    titleCanvasImage.gameObject.SetActive(true);
    m_hideCanvasCoroutine=StartCoroutine(HideCanvasAfterTime(time));
  }

  System.Collections.IEnumerator HideCanvasAfterTime(float time)
  {
    // WaitForSeconds uses scaled time, so a zero timeScale keeps the canvas showing.
    yield return new WaitForSeconds(time);
    titleCanvasImage.gameObject.SetActive(false);
    // The callback may show a new canvas, which replaces both the stored coroutine and the stored
    // callback.
    if(m_onFinishedShowingCanvas!=null)
    {
      m_onFinishedShowingCanvas();
    }
  }
}
