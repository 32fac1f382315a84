using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Hermite (Catmull-Rom) spline through its nodes, evenly timed from the first node to the last,
/// that can move a transform along it over its controller's Duration.
/// </summary>
public class SplineInterpolator : MonoBehaviour
{
    public class SplineNode
    {
        public Vector3 Point;
        public Quaternion Rot;
        public float Time;

        public SplineNode(Vector3 point, Quaternion rot)
        {
            Point = point;
            Rot = rot;
        }
    }

    /// <summary>
    /// The remaining walk time at which onAlmostEnded is called.
    /// </summary>
    public const float kAlmostEndedTime = 0.5f;

    public List<SplineNode> Nodes = new List<SplineNode>();

    private Transform m_target;
    private float m_speed = 1;
    private float m_duration;
    private float m_currentTime;
    private bool m_rotations;
    private bool m_playing;
    private bool m_almostEndedCalled;
    private eWrapMode m_wrapMode = eWrapMode.ONCE;
    private Action m_onFinished;
    private Action m_onAlmostEnded;

    public void AddPoint(Vector3 point, Quaternion rot)
    {
        Nodes.Add(new SplineNode(point, rot));
    }

    /// <summary>
    /// Spaces the node times evenly from 0 to 1 and, with rotations, turns each node along the
    /// spline's tangent.
    /// </summary>
    public void InitInterpolation(bool rotations)
    {
        int count = Nodes.Count;
        for (int i = 0; i < count; i++)
        {
            Nodes[i].Time = count > 1 ? (float)i / (count - 1) : 0;
            if (rotations && count > 1)
            {
                Nodes[i].Rot = TangentRotation(Nodes[i].Time);
            }
        }
    }

    /// <summary>
    /// count points along the whole spline, from the first node to the last.
    /// </summary>
    public List<Vector3> GetPositions(int count)
    {
        List<Vector3> positions = new List<Vector3>(count);
        for (int i = 0; i < count; i++)
        {
            positions.Add(GetPositionAtTime(count > 1 ? (float)i / (count - 1) : 0));
        }
        return positions;
    }

    public void Reset()
    {
        Nodes.Clear();
        EndInterpolation();
    }

    /// <summary>
    /// Moves target along the nodes over the controller's Duration (scaled by speed). Returns false
    /// and does nothing with fewer than 2 nodes.
    /// </summary>
    public bool StartInterpolation(Transform target, float speed, bool rotations, Action onFinished, eWrapMode mode, Action onAlmostEnded)
    {
        if (Nodes.Count < 2)
        {
            return false;
        }
        SplineController controller = GetComponent<SplineController>();
        m_duration = controller != null ? controller.Duration : 1;
        m_rotations = rotations && (controller == null || controller.OrientationMode == eOrientationMode.TANGENT);
        m_target = target;
        m_speed = speed;
        m_wrapMode = mode;
        m_onFinished = onFinished;
        m_onAlmostEnded = onAlmostEnded;
        m_currentTime = 0;
        m_almostEndedCalled = false;
        m_playing = true;
        MoveTarget(0);
        return true;
    }

    public void EndInterpolation()
    {
        m_playing = false;
        m_target = null;
        m_onFinished = null;
        m_onAlmostEnded = null;
    }

    private void Update()
    {
        if (!m_playing || m_target == null)
        {
            return;
        }

        m_currentTime += Time.deltaTime * m_speed;

        if (m_wrapMode == eWrapMode.LOOP)
        {
            m_currentTime = m_duration > 0 ? m_currentTime % m_duration : 0;
            MoveTarget(m_duration > 0 ? m_currentTime / m_duration : 0);
            return;
        }

        if (!m_almostEndedCalled && m_currentTime >= m_duration - kAlmostEndedTime)
        {
            m_almostEndedCalled = true;
            if (m_onAlmostEnded != null)
            {
                m_onAlmostEnded();
            }
        }

        if (m_currentTime >= m_duration)
        {
            MoveTarget(1);
            m_playing = false;
            if (m_onFinished != null)
            {
                m_onFinished();
            }
            return;
        }

        MoveTarget(m_currentTime / m_duration);
    }

    private void MoveTarget(float t)
    {
        m_target.position = GetPositionAtTime(t);
        if (m_rotations)
        {
            m_target.rotation = TangentRotation(t);
        }
    }

    private Quaternion TangentRotation(float t)
    {
        Vector3 tangent = GetTangentAtTime(t);
        return tangent != Vector3.zero ? Quaternion.LookRotation(tangent) : Quaternion.identity;
    }

    /// <summary>
    /// The segment holding t (0 to 1 over the whole spline) and the time within it.
    /// </summary>
    private int GetSegment(float t, out float u)
    {
        int segments = Nodes.Count - 1;
        float scaled = Mathf.Clamp01(t) * segments;
        int index = Mathf.Min((int)scaled, segments - 1);
        u = scaled - index;
        return index;
    }

    private Vector3 GetPositionAtTime(float t)
    {
        if (Nodes.Count == 0)
        {
            return transform.position;
        }
        if (Nodes.Count == 1)
        {
            return Nodes[0].Point;
        }
        float u;
        int i = GetSegment(t, out u);
        Vector3 p0 = Nodes[i].Point, p1 = Nodes[i + 1].Point;
        Vector3 m0 = GetNodeTangent(i), m1 = GetNodeTangent(i + 1);
        float u2 = u * u, u3 = u2 * u;
        return (2 * u3 - 3 * u2 + 1) * p0 + (u3 - 2 * u2 + u) * m0 + (-2 * u3 + 3 * u2) * p1 + (u3 - u2) * m1;
    }

    private Vector3 GetTangentAtTime(float t)
    {
        if (Nodes.Count < 2)
        {
            return Vector3.zero;
        }
        float u;
        int i = GetSegment(t, out u);
        Vector3 p0 = Nodes[i].Point, p1 = Nodes[i + 1].Point;
        Vector3 m0 = GetNodeTangent(i), m1 = GetNodeTangent(i + 1);
        float u2 = u * u;
        return (6 * u2 - 6 * u) * p0 + (3 * u2 - 4 * u + 1) * m0 + (-6 * u2 + 6 * u) * p1 + (3 * u2 - 2 * u) * m1;
    }

    /// <summary>
    /// Catmull-Rom tangent: half the chord between the neighbours, one-sided at the ends.
    /// </summary>
    private Vector3 GetNodeTangent(int i)
    {
        int last = Nodes.Count - 1;
        if (i == 0)
        {
            return Nodes[1].Point - Nodes[0].Point;
        }
        if (i == last)
        {
            return Nodes[last].Point - Nodes[last - 1].Point;
        }
        return (Nodes[i + 1].Point - Nodes[i - 1].Point) * 0.5f;
    }
}
