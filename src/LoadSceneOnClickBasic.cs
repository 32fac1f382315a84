using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

// This component is used to load on scenes on button click.
[RequireComponent(typeof(Button))]
public class LoadSceneOnClickBasic : MonoBehaviour
{
    public bool loadEvraLioWorldGameSelector;
    public bool addJALRITOPrefix;

    public bool isAddressable = true;
    public bool autoFadeOut = true;

    // Choosing the scene in the inspector.
    public string sceneName = "MainMenu";

    // Start is called before the first frame update.
    void Start()
    {
        // The listener is added once in Start and never removed, so it lives as long as the
        // button.
        GetComponent<Button>().onClick.AddListener(LoadScene);
    }

    /// <summary>
    /// The scale tween is relative to the current scale, so repeated taps compound it, each one
    /// multiplying the size by 1.25.
    /// </summary>
    private void LoadScene()
    {
        // Making a little scale effect.
        transform.DOScale(transform.localScale.x * 1.25f, 0.5f).SetEase(Ease.OutElastic);
        
        // Call in the ScenesManager.
        if (loadEvraLioWorldGameSelector)
            ScenesManager.Instance.FadeAndLoadScene("JALRITO_Game_Selection", false, true, true, autoFadeOut);
        else
        {
            // With the prefix on, a sceneName of "Park" loads "JALRITO_Park"; the selector branch
            // above ignores sceneName and isAddressable entirely.
            string scene = addJALRITOPrefix ? "JALRITO_" + sceneName : sceneName;
            ScenesManager.Instance.FadeAndLoadScene(scene, isAddressable, false, true, autoFadeOut);
        }
    }
}
