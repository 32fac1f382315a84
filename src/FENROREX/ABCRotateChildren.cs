/*
 * Animates every child of this object each frame around the pose it had when the scene started.
 * Start caches the children and their starting rotation, and it caches starting scale and local
 * position only for the effects switched on. Update then either swings each child's z angle on a
 * sine wave or spins it at a steady rate. It can also bob the child's local y and pulse its x/y
 * scale on sine waves. Each child's phase is offset by its index, so siblings move out of step.
 */
using UnityEngine;

namespace FENROREX
{
    public class ABCRotateChildren : MonoBehaviour
    {
        public float speed = 1;

        public bool changeScale = true;
        public float scaleSinAmplitude = 0.25f;
        public float scaleFrequency = 0.5f;

        public bool rotateSin;
        public float sinRotationAmplitude = 15;

        public bool moveLocalY;
        public float sumY = 0.25f;
        public float sumYFrequency = 0.5f;

        Transform[] children;
        Vector3[] localPositions;
        Vector3[] eulers;
        Vector3[] scales;
        Vector3[] startScales;
        float[] startEulers;
        float[] sins;
        float[] startYs;
        float creationTime;

		void Start() {
            creationTime = Time.timeSinceLevelLoad;
            // Only children present when Start runs are captured; children added later are not
            // animated.
            children = new Transform[transform.childCount];
            eulers = new Vector3[children.Length];
            // The flags decide which arrays are created here, and Update indexes the same arrays
            // under the same flags, so the flags need to keep their Start values.
            if (rotateSin) {
                startEulers = new float[children.Length];
            }
            if (changeScale) {
                scales = new Vector3[children.Length];
                startScales = new Vector3[children.Length];
            }
            if (moveLocalY) {
                startYs = new float[children.Length];
                localPositions = new Vector3[children.Length];
            }
            // sins is scratch storage shared by all three effects; each effect overwrites its slot
            // before using it.
            if(moveLocalY || rotateSin || changeScale) {
                sins = new float[children.Length];
            }
            for(int i = 0; i < children.Length; i++) {
                children[i] = transform.GetChild(i);
                // eulerAngles is the world rotation, so both the spin and the sine swing work on
                // world angles.
                eulers[i] = children[i].eulerAngles;
                if (rotateSin) {
                    startEulers[i] = children[i].eulerAngles.z;
                }
                if (changeScale) {
                    scales[i] = children[i].localScale;
                    startScales[i] = children[i].localScale;
                }
                if (moveLocalY) {
                    localPositions[i] = children[i].localPosition;
                    startYs[i] = children[i].localPosition.y;
                }
            }
		}
        void Update() {
            for (int i = 0; i < children.Length; i++) {
                if (rotateSin) {
                    // The phase offset is the child index in radians: with amplitude 15, child 2
                    // starts at sin(2)*15 ≈ 13.6 degrees from its starting z.
                    sins[i] = Mathf.Sin((Time.timeSinceLevelLoad - creationTime) + i) * sinRotationAmplitude;
                    eulers[i].z = startEulers[i] + sins[i];
                    children[i].eulerAngles = eulers[i];
                }
                else {
                    // Steady spin of speed degrees per second; eulers keeps the accumulated angle
                    // instead of reading it back each frame.
                    eulers[i].z += Time.deltaTime * speed;
                    children[i].eulerAngles = eulers[i];
                }

                if (moveLocalY) {
                    // Here the index offset (i/1.5) is added before multiplying by the frequency,
                    // so with frequency 0.5 child 3 lags by 3/1.5*0.5 = 1 radian.
                    sins[i] = Mathf.Sin((Time.timeSinceLevelLoad - creationTime + (i/1.5f)) * sumYFrequency) * sumY;
                    localPositions[i].y = startYs[i] + sins[i];
                    children[i].localPosition = localPositions[i];
                }
                if (changeScale) {
                    // Unlike the bobbing, the index is added after the frequency, so neighbouring
                    // children stay one radian apart at any frequency; z scale is left unchanged.
                    sins[i] = Mathf.Sin((Time.timeSinceLevelLoad - creationTime) * scaleFrequency + i) * scaleSinAmplitude;
                    scales[i].x = startScales[i].x + sins[i];
                    scales[i].y = startScales[i].y + sins[i];
                    children[i].localScale = scales[i];
                }
            }            
        }
    }
}
