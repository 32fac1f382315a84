/*
 * Runs a shape-matching round on a sandcastle. Each decoration child is paired by index with a
 * silhouette child, and the pairs are shown one block at a time. For each block, the real
 * decoration takes one random slot of the controller's positions and random distractors fill the
 * other slots, all sliding in from 5 units to the right. Dragging the layer-10 decoration within 2
 * units of the silhouette snaps it in and advances to the next block, while anything else returns
 * to its slot. Init must be called before touches arrive, and after the last block LaunchEnding
 * hands control to the controller and destroys the castle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ELLEDEX.Functions;
using MM.Interfaces;
namespace DORVEVO {
    public class SandcastleDecorator : MonoBehaviour, ITouchLong
    {
        // #region Members, Parameters & Modes
        [Header("References")]
        [SerializeField]
        private Transform m_tweenParent;
        [SerializeField]
        private Transform m_silhouettesParent;
        [SerializeField]
        private Transform m_decorsParent;
        
        #pragma warning disable
        
        [SerializeField]
        private Decoration[] m_decorations;
        #pragma warning restore
        
        
        [Header("Read Only")]
        
        #pragma warning disable
        [SerializeField]
        private int m_currentBlockIndex;
        
        [SerializeField]
        private bool m_allowTouch;
        
        [SerializeField]
        private bool m_isGoodShape;
        
        private Vector3 m_selectedTransformStartScale;
        [SerializeField]
        private Transform m_selectedMatchTransform;
        #pragma warning restore
        
         // #endregion
        // #region Get,Set & Access
        
        /// <summary>
        /// Gets the selected decoration.
        /// </summary>
        /// <returns>Selected decoration.</returns>
        public Transform GetSelectedDecoration()
        {
            return m_selectedMatchTransform;
        }

        /// <summary>
        /// Supplies the slot positions, distractors, hue values and sounds. It is set by Init.
        /// </summary>
        private MinigameSandcastlesController m_controller;

        /// <summary>
        /// Gets the index of the decoration.
        /// </summary>
        /// <returns>Decoration index.</returns>
        public Decoration GetCurrentDecoration()
        {
            // Valid only while m_currentBlockIndex is below the decoration count; the last block
            // pushes the index to that count.
            return m_decorations[m_currentBlockIndex];
        }
        // #endregion
        // #region Init & Destroy
        public void Init(MinigameSandcastlesController controller)
        {
            m_controller = controller;
            // The castle is placed at the origin, dropped 25 units and tweened back up over 3.75
            // s.
            this.transform.position = ELLEDEX.Constants.Vectors.Zero;
            m_currentBlockIndex = 0;
            m_decorsParent.SetParent(null);

            controller.PlaySandcastleConstructionSound();
            //initial bob from last tween
            Vector3 _originalPos = this.transform.position;
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y - 25f, this.transform.position.z);
            ELLEDEX.Tween.LaunchMove(this.transform.gameObject, _originalPos ,3.75f, null).setEaseInOutSine();


            _originalPos = m_tweenParent.localPosition;
            _originalPos.x += 0.075f;
            // Convert.ToInt16(20f) gives 20, so the shake ping-pongs 14 times at 0.075 s each.
            int _loopCount = System.Convert.ToInt16(20f) - 6;
            ELLEDEX.Tween.LaunchMoveLocal(m_tweenParent.gameObject, _originalPos, 0.075f,
                    null).setEaseInOutSine().setLoopPingPong(_loopCount);
            
            // Children are paired by index, so both parents need the same child count. The array
            // below is sized by the silhouettes.
            if(m_decorsParent.childCount != m_silhouettesParent.childCount)
            {
                Debug.LogError("mismatch in silhouettes and decoration objects length");
            }
            m_decorations = new Decoration[m_silhouettesParent.childCount];
            for (int i = 0; i < m_decorations.Length; i++)
            {
                // The Decoration constructor moves the decoration to layer 10, which makes it the
                // grabbable correct answer.
                m_decorations[i] = new Decoration(m_silhouettesParent.GetChild(i), m_decorsParent.GetChild(i));
                m_silhouettesParent.GetChild(i).gameObject.SetActive(false);
                m_decorsParent.GetChild(i).gameObject.SetActive(false);
            }

            // The first block waits 3 s, while the castle is still rising.
            PlaceElementsOfBlock(0, 3f);
        }

        private void OnDestroy()
        {
            // release asset from memory
            ELLEDEX.AddressablesManager.ReleaseAsset(this.gameObject.name);
        }
        // #endregion
        // #region Load And Place
        /// <summary>
        /// Places the next decoration element in position.
        /// </summary>
        private void PlaceNextElement()
        {
            // The silhouette fades to zero over 0.33 s, and then PrepareNextElementOrEnding runs.
            ELLEDEX.Tween.LaunchAlpha(m_decorations[m_currentBlockIndex].silhouette.gameObject, 0f,
                0.33f, PrepareNextElementOrEnding).setEaseInSine();
        }

        private void PrepareNextElementOrEnding()
        {
            m_decorations[m_currentBlockIndex].silhouette.gameObject.SetActive(false);
            SpriteRenderer _renderer = m_decorations[m_currentBlockIndex].decoration.GetComponent<SpriteRenderer>();
            if(_renderer)
            {
                // The placed decoration is drawn on the Default layer at order 3.
                _renderer.sortingOrder = 3;
                _renderer.sortingLayerName = "Default";
            }
            
            m_currentBlockIndex++;
            // Once the index passes the last decoration, the round ends; otherwise the next block
            // is shown with no delay.
            if (m_currentBlockIndex >= m_decorations.Length)
            {
                LaunchEnding();
            }
            else
            {
                PlaceElementsOfBlock(m_currentBlockIndex,0f);
            }
        }

        /// <summary>
        /// Places the elements of block.
        /// </summary>
        /// <param name="blockIndex">Block index.</param>
        private void PlaceElementsOfBlock(int blockIndex, float delay = 0f)
        {
            // Touch is blocked while the new block appears and is re-enabled by the coroutine one
            // second later.
            m_allowTouch = false;
            m_currentBlockIndex = blockIndex;
            StartCoroutine(AllowTouchAfterTime(1f));

            GameObject _silhouette = m_decorations[blockIndex].silhouette.gameObject;
            _silhouette.SetActive(true);
            // The silhouette starts transparent, so the alpha tween fades it in after the delay.
            SetSpriteInvisible(_silhouette);
            ELLEDEX.Tween.LaunchAlpha(_silhouette, 1f, 0.5f, null).setDelay(delay).setEaseInOutSine();
            ELLEDEX.Tween.LaunchScale(_silhouette, 1.15f, 0.5f, null).setEaseInOutSine().setLoopPingPong(-1);

            // The correct slot is drawn from 0 to positions.Length minus 1; with 3 positions it is
            // 0, 1 or 2.
            int _correctElementIndex = UnityEngine.Random.Range(0, m_controller.positions.Length);
            int _idToAvoid = m_decorations[blockIndex].elementId;
            for (int i = 0; i < m_controller.randomObjects.Length; i++)
            {
                // Every distractor is first parked along the x axis at 50, 55, 60 and so on, and
                // unmarked, so the ones used in the previous block can be picked again.
                m_controller.randomObjects[i].position = ELLEDEX.Constants.Vectors.Right * (i + 10) * 5f;
                m_controller.randomObjects[i].GetComponent<DecorationElement>().selected = false;
            }

            m_decorations[blockIndex].decoration.gameObject.SetActive(true);
            for (int i = 0; i < m_controller.positions.Length; i++)
            {
                // A copy of i for the sound callback.
                int _index = i;
                if(i.Equals(_correctElementIndex))
                {
                    // The correct decoration takes the hue of its slot, in the same way
                    // distractors take hueValues[index].
                    m_decorations[blockIndex].decoration.GetComponent<HueSpriteController>().SetShaderValues(m_controller.hueValues[i].GetValues(), true);
                    Vector3 _startPos = m_controller.positions[i].position;
                    _startPos.x += 5;
                    m_decorations[blockIndex].decoration.position = _startPos;
                    Debug.Log("set to index pos: " + i);
                    m_decorations[blockIndex].decoration.gameObject.GetComponent<DecorationElement>().indexPosition = i;
                    // Each slot starts sliding 0.33 s after the previous one; with a delay of 0,
                    // slot 0 starts at 0.33 s and slot 2 at 0.99 s. Each slot plays its own
                    // appearance sound when its slide starts.
                    ELLEDEX.Tween.LaunchMove(m_decorations[blockIndex].decoration.gameObject, m_controller.positions[i].position,
                                        0.5f, null).setDelay(delay + ((i + 1) * 0.33f)).setOnStart(()=>{
                                                                                                m_controller.PlayShapeAppereanceSound(_index);
                                                                                                 }).setEaseInOutSine();
                    ELLEDEX.Tween.LaunchScale(m_decorations[blockIndex].decoration.gameObject, 1.15f, 0.5f,
                                                             null).setEaseInOutSine().setLoopPingPong(-1);
                }
                else
                {
                    // Distractors use the same staggered delay as the correct slot.
                    PlaceRandomElement(m_controller.positions[i].position, _idToAvoid, delay + (i+1)*0.33f, i);
                }
            }
        }

        private IEnumerator AllowTouchAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            m_allowTouch = true;
        }

        private void SetSpriteInvisible(GameObject go)
        {
            SpriteRenderer _renderer = go.GetComponent<SpriteRenderer>();
            if (_renderer)
            {
                _renderer.color = ELLEDEX.Constants.Colors.Invisible;
            }
            else
            {
                Debug.Log("No sprite renderer for gameobject: " + go.name, go);
            }
        }
        /// <summary>
        /// Places a random element in position.
        /// </summary>
        /// <param name="position">Position to place element.</param>
        /// <param name="idToAvoid">Id for this block to avoid.</param>
        private void PlaceRandomElement(Vector3 position, int idToAvoid, float alphaDelay, int index)
        {
            int _index = index;//patch for clouser-references
            Transform[] transforms = m_controller.randomObjects;
            int _random = UnityEngine.Random.Range(0, transforms.Length);
            int _id = transforms[_random].GetComponent<DecorationElement>().id;
            int safety = 0;
            bool _used = m_controller.randomObjects[_random].GetComponent<DecorationElement>().selected;
            while (_id.Equals(idToAvoid) || _used)
            {
                _random = UnityEngine.Random.Range(0, transforms.Length);
                _id = transforms[_random].GetComponent<DecorationElement>().id;
                _used = m_controller.randomObjects[_random].GetComponent<DecorationElement>().selected;
                safety++;
            }
            Vector3 _startPos = position;
            _startPos.x += 5;
            transforms[_random].position = _startPos;
            // The scale is restored from the stored start scale before a new pulse begins.
            transforms[_random].localScale = m_controller.randomObjectsStartScales[_random];
            ELLEDEX.Tween.LaunchScale(transforms[_random].gameObject, 1.15f, 0.5f,
                    null).setEaseInOutSine().setLoopPingPong(-1);
            
            // Records the slot so that OnTouchEnded can send the object back to it.
            transforms[_random].gameObject.GetComponent<DecorationElement>().indexPosition = index;
            ELLEDEX.Tween.LaunchMove(transforms[_random].gameObject, position, 0.5f, null).setDelay(alphaDelay).setOnStart(() =>{
                                                                                                m_controller.PlayShapeAppereanceSound(_index);
                                                                                                }).setEaseInOutSine();
            transforms[_random].GetComponent<HueSpriteController>().SetShaderValues(m_controller.hueValues[index].GetValues(), true);
            // Marked as used so that later slots in the same block skip it.
            m_controller.randomObjects[_random].GetComponent<DecorationElement>().selected = true;
        }

        /// <summary>
        /// Hands the end of the round to the controller, which plays the animation, resets after
        /// 2.25 s and stops the tutorial. The decorations are then reattached so they sink with the
        /// castle, and after 1.5 s the castle moves down 25 units over 3 s and is destroyed.
        /// </summary>
        private void LaunchEnding()
        {
            Debug.Log("launching ending");
            m_controller.PlayEndingAnimation();
            m_controller.ResetGameAfterTime(2.25f);
            m_controller.StopTutorial();
            m_decorsParent.SetParent(m_tweenParent);

            Vector3 _originalPos = this.transform.position;
            _originalPos.y -= 25f;
            ELLEDEX.Tween.LaunchMove(this.transform.gameObject, _originalPos, 3f,
            () => Destroy(this.gameObject)).setEaseInOutSine().setOnStart(m_controller.PlaySandcastleDeconstructionSound).setDelay(1.5f);

            _originalPos = m_tweenParent.localPosition;
            _originalPos.x += 0.075f;
            // 23.333332 rounds to 23, so the shake runs 17 times, starting after 1 s.
            int _loopCount = System.Convert.ToInt16(23.333332f) - 6;
            ELLEDEX.Tween.LaunchMoveLocal(m_tweenParent.gameObject, _originalPos, 0.075f,
                    null).setEaseInOutSine().setLoopPingPong(_loopCount).setDelay(1f);
        }
        // #endregion
        // #region Touch
        private void PlaceGoodElementInPosition()
        {
            // Touch stays blocked until the next block's coroutine turns it back on.
            m_allowTouch = false;
            
            m_controller.PlayShapeCorrectSound();
            // The object moves onto the silhouette over 0.66 s and then triggers PlaceNextElement.
            // Its scale tween to the silhouette's scale starts at 0.32 s.
            ELLEDEX.Tween.LaunchMove(m_selectedMatchTransform.gameObject, m_decorations[m_currentBlockIndex].silhouette.position,
                0.66f, PlaceNextElement).setEaseInOutSine();
             ELLEDEX.Tween.LaunchScale(m_selectedMatchTransform.gameObject, m_decorations[m_currentBlockIndex].targetScale, 0.33f, null).setDelay(0.16f*2).setEaseInOutSine();
            // The collider is disabled so the placed decoration cannot be grabbed again.
            m_selectedMatchTransform.GetComponent<Collider2D>().enabled = false;
            m_isGoodShape = false;
            m_selectedMatchTransform = null;
        }
        public void OnTouchBegan(Vector3 worldPos)
        {
            // A touch is ignored while input is blocked or an object is already held.
            if (!m_allowTouch || m_selectedMatchTransform != null)
            {
                return;
            }

            RaycastHit2D _hit = ELLEDEX.Functions.Touch.OverlapTouch(worldPos);
            if(_hit)
            {
                // Only layer 10 (the real decoration) and layer 9 can be grabbed.
                if(_hit.collider.gameObject.layer.Equals(10) || _hit.collider.gameObject.layer.Equals(9))
                {
                    m_selectedMatchTransform = _hit.collider.transform;
                    // The collider is disabled while the object is held; OnTouchEnded turns it
                    // back on after the return tween.
                    m_selectedMatchTransform.GetComponent<Collider2D>().enabled = false;
                    m_isGoodShape = _hit.collider.gameObject.layer.Equals(10);
                    // The held object grows to 1.5 times its startingScale.
                    ELLEDEX.Tween.LaunchScale(m_selectedMatchTransform.gameObject, m_selectedMatchTransform.GetComponent<DecorationElement>().startingScale*1.5f, 0.33f, null).setEaseInOutSine();
                    m_controller.PlayShapeGrabSound();
                    m_controller.StopTutorial();
                }
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            // If touch becomes blocked during a drag, the long touch is ended.
            if (!m_allowTouch)
            {
                Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
                return;
            }
            if(m_selectedMatchTransform)
            {
                // The held object is kept at z 0.
                worldPos.z = 0f;
                m_selectedMatchTransform.transform.position = worldPos;
                // Within 2 units of the silhouette, the correct shape snaps in and a wrong shape
                // bounces back. Both clear the held object first, so any later OnTouchEnded finds
                // nothing to do.
                if(Vector3.Distance(m_selectedMatchTransform.transform.position, m_decorations[m_currentBlockIndex].silhouette.position) < 2f)
                {
                    if(m_isGoodShape)
                    {
                        PlaceGoodElementInPosition();
                    }
                    else
                    {
                        OnTouchEnded(worldPos, 0f, 0f);
                    }
                    Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
                }
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            // A release that is not a snap plays the incorrect sound and tweens the object back to
            // its slot and starting scale over 0.66 s. Either tween's completion re-enables the
            // collider.
            if(m_selectedMatchTransform)
            {
                m_controller.PlayShapeIncorrectSound();
                // A local copy, so the callbacks still refer to this object after the field is
                // cleared.
                var _transform = m_selectedMatchTransform;
                _transform.GetComponent<Collider2D>().enabled = false;
                ELLEDEX.Tween.LaunchMove(_transform.gameObject, m_controller.positions[_transform.GetComponent<DecorationElement>().indexPosition].position,
                            0.66f, () => { _transform.GetComponent<Collider2D>().enabled = true; }).setEaseInOutSine();
                ELLEDEX.Tween.LaunchScale(_transform.gameObject, _transform.GetComponent<DecorationElement>().startingScale,
                                0.66f, () => {
                                       _transform.GetComponent<Collider2D>().enabled = true; }).setEaseInOutSine();
                m_isGoodShape = false;
                m_selectedMatchTransform = null;
            }
        }
        // #endregion
        // #region Nested members
        [System.Serializable]
        public class Decoration
        {
            public Transform silhouette;
            public Transform decoration;
            public int elementId;
            public Vector3 targetScale;

            public Decoration(Transform silhouette, Transform decoration)
            {
                this.silhouette = silhouette;
                this.decoration = decoration;
                this.decoration.gameObject.layer = 10;
                targetScale = silhouette.localScale;
                elementId = decoration.GetComponent<DecorationElement>().id;
            }
        }
        // #endregion
    }
}
