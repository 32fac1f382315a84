// Stand-in for UnityEngine.RectTransform (the Unity engine is not on this machine): anchors, pivot, size and the rect they give.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f), anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f), sizeDeltaValue = new Vector2(100f, 100f);

        Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + pr.width * Mathf.Lerp(anchorMinValue.x, anchorMaxValue.x, pivotValue.x),
                                   pr.y + pr.height * Mathf.Lerp(anchorMinValue.y, anchorMaxValue.y, pivotValue.y));
            }
        }

        public Vector2 anchorMin { get => anchorMinValue; set { Vector2 a = anchoredPosition; anchorMinValue = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => anchorMaxValue; set { Vector2 a = anchoredPosition; anchorMaxValue = value; anchoredPosition = a; } }
        public Vector2 pivot { get => pivotValue; set { Vector2 a = anchoredPosition; pivotValue = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference; return new Vector2(localPositionValue.x - r.x, localPositionValue.y - r.y); }
            set { Vector2 r = AnchorReference; localPositionValue = new Vector3(value.x + r.x, value.y + r.y, localPositionValue.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPositionValue.z); }
            set { anchoredPosition = value; localPositionValue.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = pr.height * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        // offsetMin/offsetMax: the lower-left and upper-right corners relative to their anchors.
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue);
            set { Vector2 d = value - offsetMin; sizeDeltaValue -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivotValue); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set { Vector2 d = value - offsetMax; sizeDeltaValue += d; anchoredPosition += Vector2.Scale(d, pivotValue); }
        }

        /// <summary>
        /// Unity logs an error and returns when the array is null or has fewer than four elements;
        /// this stub makes no check, so such an array throws. The corner order, bottom-left,
        /// top-left, top-right, bottom-right, matches Unity.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            Matrix4x4 m = localToWorldMatrix;
            corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin));
            corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax));
            corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax));
            corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin));
        }
    }
}
