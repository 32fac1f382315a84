using System.Collections.Generic;
using UnityEngine;

public enum eOrientationMode { NODE = 0, TANGENT }

public enum eWrapMode { ONCE, LOOP }

/// <summary>
/// Keeps the node transforms of a path (children of SplineRoot) and builds its interpolator's
/// spline from them.
/// </summary>
[RequireComponent(typeof(SplineInterpolator))]
public class SplineController : MonoBehaviour
{
    public GameObject SplineRoot;
    public float Duration = 10;
    public eOrientationMode OrientationMode = eOrientationMode.NODE;
    public eWrapMode WrapMode = eWrapMode.ONCE;
    public bool AutoClose = false;

    private List<Transform> m_points = new List<Transform>();
    private SplineInterpolator m_interpolator;

    public SplineInterpolator Interpolator
    {
        get
        {
            if (m_interpolator == null)
            {
                m_interpolator = GetComponent<SplineInterpolator>();
            }
            return m_interpolator;
        }
    }

    public void AddTransformPoint(Transform point)
    {
        m_points.Add(point);
    }

    /// <summary>
    /// Rebuilds the interpolator's nodes from the points, in the order they were added.
    /// </summary>
    public void SetupSpline()
    {
        Interpolator.Reset();
        for (int i = 0; i < m_points.Count; i++)
        {
            Interpolator.AddPoint(m_points[i].position, m_points[i].rotation);
        }
        if (AutoClose && m_points.Count > 1)
        {
            Interpolator.AddPoint(m_points[0].position, m_points[0].rotation);
        }
        Interpolator.InitInterpolation(OrientationMode == eOrientationMode.TANGENT);
    }

    /// <summary>
    /// Drops the points and destroys their node objects at once, so SplineRoot's child count is
    /// right straight after.
    /// </summary>
    public void ClearPoints()
    {
        for (int i = 0; i < m_points.Count; i++)
        {
            if (m_points[i] != null)
            {
                DestroyImmediate(m_points[i].gameObject);
            }
        }
        m_points.Clear();
    }
}
