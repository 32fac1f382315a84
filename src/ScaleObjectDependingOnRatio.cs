using MM.Constants;
using ELLEDEX.Functions;
using UnityEngine;

[ExecuteInEditMode]
public class ScaleObjectDependingOnRatio : MonoBehaviour
{
    // Whether the values are going to be updated in game, useful to debug.
    public bool updateValuesInGame;

    // Aspect ratio scale values.
    public float scaleInBigRatio = 1f;
    /// <summary>
    /// Ratios below 1.55 use scaleInSmallRatio and all others use scaleInBigRatio.
    /// </summary>
    public float scaleInSmallRatio = 1f;

    [SerializeField]
    bool m_currentlyInSmallRatio;

    [SerializeField]
    bool m_lastRatioIsSmall;

    bool m_firstUpdateDone = false;

    private void OnEnable()
    {
        m_firstUpdateDone = false;

        // Get whether we are in small ratio.
        m_currentlyInSmallRatio = ScreenInfo.GetAspectRatio() < 1.55;

        m_lastRatioIsSmall = m_currentlyInSmallRatio;
    }

    // Update is called once per frame
    void Update()
    {
        // The scale is reapplied every frame in the editor or when updateValuesInGame is set;
        // otherwise it is applied once per enable.
        if (!m_firstUpdateDone || updateValuesInGame || Application.isEditor || m_lastRatioIsSmall != m_currentlyInSmallRatio)
        {
            // Get whether we are in small ratio.
            m_currentlyInSmallRatio = ScreenInfo.GetAspectRatio() < 1.55;

            // The scale is set uniformly on all three axes, replacing any scale authored on the
            // transform.
            transform.localScale = m_currentlyInSmallRatio ? Vectors.One * scaleInSmallRatio : Vectors.One * scaleInBigRatio;

            m_firstUpdateDone = true;
            m_lastRatioIsSmall = m_currentlyInSmallRatio;
        }
    }
}
