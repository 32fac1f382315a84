/*
 * Holds one environment's visual settings, such as line renderer look, colors, particles and
 * decoration prefabs. It also coordinates the environment's ending and its props. In Awake it
 * finds the child ABCCharacter and the sibling props component and starts the idle loops.
 * AnimateEnding plays the ending particles, the character run and then the props' ending
 * animations, in timed steps. GetObjectToInstantiate hands out decoration prefabs chosen at
 * random, so that the same prefab is not returned twice in a row.
 */
using System.Collections;
using DG.Tweening;
using ELLEDEX;
using MM.Constants;
using UnityEngine;
using UnityEngine.ResourceManagement;

namespace FENROREX {

    public class ABCEnvironmentSettings : MonoBehaviour {

        public ShapeType environmentShape = ShapeType.LineRenderer;
        public Color backgroundColor = Color.white;
        public Color letterColor = Color.white;
        public Material primaryMaterial;
        public Material secondaryMaterial;
        public LineTextureMode lineTextureMode = LineTextureMode.Tile;
        public int lineRendererEndCapVertices = 6;
        public GameObject[] objectsToInstantiate;
        /// <summary>
        /// These fields are configuration that this class only exposes; the shape code that
        /// receives these settings reads them.
        /// </summary>
        public int instantiationSeparations = 1;
        public Vector2 instantiationMinMaxScales = new Vector2(0.5f, 1.0f);
        public bool instantiateAtStartAndEnd = true;
        public bool rotateAlongCurve = true;
        public bool setInstantiationObjectSortingOrderSameAsLineRenderer = false;
        public ParticleSystem fingerParticles;
        public Gradient lineRendererGradient;
        public bool useLetterColorForFeedbackGradient = false;
        public Gradient feedbacksGradient;
        
        public AnimationCurve widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        public bool useSecondaryLineRenderer;
        public int secondLineEndCapVertices = -1;
        public float secondLineWidthSum = 1f;
        public Gradient secondaryLineRendererGradient;
        public bool secondLineGoesBack = true;
        public bool tweenLineCurve = false;
        public ParticleSystem endingParticles;
        public ABCCharacter character;

        private ABCEnvironmentPropsSettings m_propsSettings;
        private bool m_firstInstantiation = true;
        private GameObject m_lastObjectInstantiated;
        private GameObject[] m_objectPosibilities;

        private void Awake() {
            if (objectsToInstantiate != null && objectsToInstantiate.Length >= 1) {
                // This buffer holds every prefab except the last one returned, so it is one
                // shorter than the source array.
                m_objectPosibilities = new GameObject[objectsToInstantiate.Length - 1];
            }
            character = GetComponentInChildren<ABCCharacter>();
            m_propsSettings = GetComponent<ABCEnvironmentPropsSettings>();
            if (m_propsSettings) {
                m_propsSettings.PlayIdleLoopAnimations();
            }
        }

        public void AnimateEnding() {
            // Without a character the ending cannot run, and the character's finish callback is
            // what moves the game on.
            if (character == null) {
                Debug.LogError("No character found!");
                return;
            }
            StartCoroutine(AnimateEndingCR());
        }

        public void PlayPropsTouchAnimationIfTouched(Vector3 worldTouchPos) {
            if  (m_propsSettings) {
                m_propsSettings.PlayTouchAnimationOnObjectTouched(worldTouchPos);
            }
        }

        private IEnumerator AnimateEndingCR() {
            // The timeline is as follows: particles start at 0.1 s, the character is shown and
            // starts its run at 0.35 s, and the props switch to their ending animations at 0.5 s.
            yield return new WaitForSeconds(0.1f);
            endingParticles.Play();
            yield return new WaitForSeconds(0.25f);
            character.gameObject.SetActive(true);
            character.AnimateCharacter();
            yield return new WaitForSeconds(0.15f);
            if (m_propsSettings) {
                m_propsSettings.PlayEndingAnimations();
            }
        }

        public bool HasObjectToInstantiate() {
            return objectsToInstantiate != null && objectsToInstantiate.Length > 0;
        }

        public GameObject GetObjectToInstantiate() {
            // Callers must first make sure there is at least one prefab, for example with
            // HasObjectToInstantiate. With one prefab there is no alternative, so it is always
            // returned.
            if (objectsToInstantiate.Length == 1) {
                return objectsToInstantiate[0];
            }
            // On the first call the random index covers the whole array; after that it indexes the
            // buffer of candidates that excludes the previous pick.
            int rnd = m_firstInstantiation ? DataManager.GetRandomRange(0, objectsToInstantiate.Length) : DataManager.GetRandomRange(0, m_objectPosibilities.Length);
            if (m_firstInstantiation) {
                m_lastObjectInstantiated = objectsToInstantiate[rnd];
            }
            int index = 0;
            // Example with prefabs A, B and C. A first pick of B fills the buffer with A and C.
            // The next call draws an index into that buffer, for example 1, and returns C, which
            // then becomes the prefab to exclude.
            for (int i = 0; i < objectsToInstantiate.Length; i++) {
                if (m_lastObjectInstantiated != objectsToInstantiate[i]) {
                    m_objectPosibilities[index] = objectsToInstantiate[i];
                    index++;
                }
            }
            if (m_firstInstantiation) {
                m_firstInstantiation = false;
                return objectsToInstantiate[rnd];
            }
            m_lastObjectInstantiated = m_objectPosibilities[rnd];
            return m_objectPosibilities[rnd];
        }
    }
}
