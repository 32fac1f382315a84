/*
 * A singleton that turns editor mouse input and device touches into calls on IInteractable
 * objects. It finds those objects with Physics2D overlap tests on interactableObjectsLayer. In
 * single-touch mode it tracks one selected interactable, the finger id that drives it and that
 * finger's world position in ActiveTouchPos. In multitouch mode it keeps one TouchInfoCR per
 * started touch in currentTouches, and usingTouch flags which finger ids are active. Update
 * handles the start, movement and end of each touch and calls OnTouchBegan and OnTouchEnded, while
 * FixedUpdate calls OnTouchFixedUpdate on the interactables in use. Changing allowMultitouch at
 * runtime drops all tracking, and every scene load clears usingTouch.
 */
using System.Collections.Generic;
using CR.Interfaces;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace CR.Managers
{
    public class TouchManagerCR : Singleton<TouchManagerCR>
    {
        [Header("Main Params")]
        public bool allowTouch = true;
        public bool allowMultitouch = true;
        /// <summary>
        /// -1 sets every bit of the mask, so by default colliders on all layers are tested.
        /// </summary>
        public LayerMask interactableObjectsLayer = -1;

        /// <summary>
        /// A copy of Input.touches, taken at the start of the device path in each Update and read
        /// by the per-touch loop.
        /// </summary>
        public UnityEngine.Touch[] touchStates;
        /// <summary>
        /// The finger id of the touch that drives the tool. It is 0 for the mouse and -1 when no
        /// touch drives it.
        /// </summary>
        public int CurrentSingleTouchID;
        /// <summary>
        /// Indexed directly by finger id, with 0 used for the mouse. Start sizes it to 25, so it
        /// covers finger ids 0 to 24.
        /// </summary>
        public bool[] usingTouch;//Must use this instead of currentTouches because of Multiple touch

        /// <summary>
        /// In single-touch mode this is the interactable that owns the current touch. In multitouch
        /// mode it is the interactable picked on the latest touch start.
        /// </summary>
        public IInteractable currentInteractableSelected;
        public Collider2D[] collidersTouched;
        public Collider2D currentColliderTouched;

        public int NumberOfTouches => currentTouches.Count;
        public Vector3 ActiveTouchPos
        {
            get { return activeTouchPosition; }
            private set { activeTouchPosition = value; }
        }
        /// <summary>
        /// Written only while single-touch mode has an active tool, so it keeps its last value
        /// after the touch ends.
        /// </summary>
        Vector3 activeTouchPosition;

        [Header("Touches Info")]
        public List<TouchInfoCR> currentTouches = new List<TouchInfoCR>();

        [Header("Physics Touch")]
        public bool allowToTakeObjects = true;
        /// <summary>
        /// Filled elsewhere. Each Update copies whether it is non-empty into objectTaken.
        /// </summary>
        public List<Physicstouch> objectsTaken = new List<Physicstouch>();
        public bool objectTaken;

        public bool IsLoadingScene;

        /// <summary>
        /// The world position of the latest touch start. For touches on a collider, its z is later
        /// replaced with that collider's z.
        /// </summary>
        Vector3 touchPos;
        /// <summary>
        /// True while a touch drives an interactable. In single-touch mode it blocks new touch
        /// starts until that touch ends.
        /// </summary>
        bool isUsingTool;
        /// <summary>
        /// The z of the collider touched most recently. It is copied onto tracked positions so
        /// dragged points stay at that object's depth.
        /// </summary>
        float zPosition;
        /// <summary>
        /// The value allowMultitouch had at the end of the previous completed Update. Comparing
        /// against it detects a mode switch.
        /// </summary>
        bool lastAllowMultiTouch;
        /// <summary>
        /// The count of currentTouches at the previous FixedUpdate, used to hold back fixed-step
        /// calls on the step after the count changes.
        /// </summary>
        int lastCurrentTouches;

        protected override void OnAwake()
        {
            // Subscribed in OnAwake, so usingTouch is cleared on every scene load, including
            // scenes loaded additively.
            SceneManager.sceneLoaded += NewLevelLoaded;
        }


        void Start()
        {
            // Load allow multitouch
            lastAllowMultiTouch = allowMultitouch;

            // 25 slots, one for each finger id from 0 to 24. The loop below writes false, which is
            // the same as the array's default.
            usingTouch = new bool[25];
            for (int i = 0; i < usingTouch.Length; i++)
            {
                usingTouch[i] = false;
            }
        }


        void Update()
        {
            // While a scene is loading, nothing is processed at all, and currentTouches keeps its
            // entries unchanged.
            if (ELLEDEX.ScenesManager.Instance.IsLoadingScene)
                return;

            objectTaken = objectsTaken.Count > 0;

            // When touch is turned off, or a device has no touches, the tracked list is cleared
            // every frame. usingTouch, isUsingTool and CurrentSingleTouchID are left as they are.
            // In the editor the check on touchCount is skipped, so the mouse is still read.
            if (!allowTouch || (!Application.isEditor && Input.touchCount <= 0))//Touch
            {
                currentTouches.Clear();
                return;
            }

            // A switch between modes throws away all tracking without calling OnTouchEnded. For
            // example, turning multitouch off in the middle of a drag simply drops the entry being
            // dragged.
            if (allowMultitouch != lastAllowMultiTouch)
            {
                CurrentSingleTouchID = -1;
                isUsingTool = false;

                // Reset usingTouch
                for (int i = 0; i < usingTouch.Length; i++)
                {
                    usingTouch[i] = false;
                }

                // Reset touches
                currentTouches.Clear();
            }

            //Check null camera
            if (Camera.main == null)
                return;



            // The editor path treats the left mouse button as finger 0 and returns before it
            // reaches the device loop.
            if (Application.isEditor)//Mouse touch
            {
                Vector3 pos = Input.mousePosition;
                // A new press is accepted when no tool is active, and always in multitouch mode.
                if (!isUsingTool || allowMultitouch)
                {

                    //Mouse Down
                    if (Input.GetMouseButtonDown(0))
                    {
                        touchPos = Camera.main.ScreenToWorldPoint(pos);
                        // OverlapPointAll returns every collider under the point, and these are
                        // searched for an interactable. OverlapPoint returns a single collider,
                        // whose transform supplies the z used below.
                        collidersTouched = Physics2D.OverlapPointAll(touchPos, interactableObjectsLayer);
                        currentColliderTouched = Physics2D.OverlapPoint(touchPos, interactableObjectsLayer);

                        if (collidersTouched.Length > 0)
                        {
                            // In single-touch mode a press starts an interaction only if the
                            // interactable found reports IsInteractable. The transform from the
                            // search is not used here.
                            if (!allowMultitouch)
                            {
                                Transform tr = null;
                                currentInteractableSelected = GetIInteractableFromColliders(collidersTouched, ref tr);
                                if (currentInteractableSelected != null && currentInteractableSelected.IsInteractable)
                                {
                                    zPosition = currentColliderTouched.transform.position.z;
                                    currentInteractableSelected.OnTouchBegan();

                                    CurrentSingleTouchID = 0;
                                    isUsingTool = true;
                                }
                            }
                            else
                            {

                                Transform tr = null;

                                currentInteractableSelected = GetIInteractableFromColliders(collidersTouched, ref tr);
                                if (currentInteractableSelected != null && currentInteractableSelected.IsInteractable)
                                {
                                    // The collider's z replaces the z from the camera conversion,
                                    // so the stored position lies on the object's plane.
                                    touchPos.z = currentColliderTouched.transform.position.z;

                                    TouchInfoCR infoTouch = new TouchInfoCR(currentInteractableSelected, 0, touchPos, currentColliderTouched, true);
                                    infoTouch.interactableTransform = tr;

                                    // The duplicate check compares colliders. If a tracked touch
                                    // already holds this collider, the new entry is not added. The
                                    // code below still changes that entry, and it can still call
                                    // OnTouchBegan on the interactable.
                                    bool create = true;

                                    // Check new touch is not ready in the list
                                    for (int i = 0; i < currentTouches.Count; i++)
                                    {
                                        if (infoTouch.touchCol.Equals(currentTouches[i].touchCol))
                                        {
                                            create = false;
                                        }
                                    }

                                    // Add new Touch (if not empty and ready added)
                                    if (create)
                                        currentTouches.Add(infoTouch);


                                    // When taking objects is off and the touched transform has a
                                    // Physicstouch, the entry keeps following the pointer but
                                    // loses its interactable. It then never receives begin, end or
                                    // fixed-step calls.
                                    if (!allowToTakeObjects && infoTouch.interactableTransform.GetComponent<Physicstouch>() != null)
                                    {
                                        infoTouch.interactableSelected = null;
                                        infoTouch.touchCol = null;
                                        infoTouch.interactableTransform = null;
                                        infoTouch.isUsingTouch = false;

                                        usingTouch[0] = true;
                                    }
                                    else
                                    {
                                        // The scope test uses a
                                        // DesactivateInteractableOnScreenLimits found through
                                        // ComponentUtility.GetComponentInAll. When there is none,
                                        // the touch counts as inside.
                                        DesactivateInteractableOnScreenLimits interactable = ComponentUtility.GetComponentInAll<DesactivateInteractableOnScreenLimits>(infoTouch.interactableTransform);

                                        bool isContained = false;
                                        if (interactable != null)
                                            isContained = !interactable.IsOutsideScope(infoTouch.touchPos);
                                        else
                                            isContained = true;

                                        zPosition = currentColliderTouched.transform.position.z;
                                        usingTouch[0] = true;

                                        // Only a touch inside the scope starts the interaction and
                                        // takes the tool. A touch outside stays in the list as an
                                        // empty entry.
                                        if (isContained)
                                        {
                                            infoTouch.isUsingTouch = true;

                                            isUsingTool = true;
                                            CurrentSingleTouchID = 0;
                                            currentInteractableSelected.OnTouchBegan();
                                        }
                                        else
                                        {
                                            infoTouch.interactableSelected = null;
                                            infoTouch.touchCol = null;
                                            infoTouch.isUsingTouch = false;
                                            infoTouch.interactableTransform = null;
                                        }
                                    }
                                }
                                else
                                {
                                    // Colliders were hit, but none gave a usable interactable, so
                                    // only a placeholder entry is tracked for finger 0.
                                    TouchInfoCR infoTouch;

                                    // In this branch create is true when a matching entry already
                                    // exists, which is the opposite of its meaning in the branch
                                    // above. The entry is therefore added only when no match was
                                    // found.
                                    bool create = false;
                                    touchPos.z = currentColliderTouched.transform.position.z;
                                    infoTouch = new TouchInfoCR(null, 0, touchPos, null, false);
                                    infoTouch.isUsingTouch = false;

                                    // Check new touch is not ready in the list
                                    for (int i = 0; i < currentTouches.Count; i++)
                                    {
                                        if (infoTouch.Equals(currentTouches[i]))
                                        {
                                            create = true;
                                        }
                                    }

                                    // Add new Touch (if not empty and ready added)
                                    if (!create)
                                        currentTouches.Add(infoTouch);

                                    usingTouch[0] = true;
                                    // CurrentSingleTouchID is set even though no interactable
                                    // takes the touch.
                                    CurrentSingleTouchID = 0;
                                }
                            }
                        }
                        else if (allowMultitouch)
                        {
                            // A press on empty space in multitouch mode. No collider was hit, so
                            // touchPos keeps the z from the camera conversion.
                            TouchInfoCR infoTouch = new TouchInfoCR(0, touchPos, false);

                            bool create = false;

                            // Check new touch is not ready in the list
                            for (int i = 0; i < currentTouches.Count; i++)
                            {
                                if (infoTouch.Equals(currentTouches[i]))
                                {
                                    create = true;
                                }
                            }

                            // Add new Touch (if not empty and ready added)
                            if (!create)
                                currentTouches.Add(infoTouch);


                            usingTouch[0] = true;
                        }
                    }
                }
                else
                {
                    //Verify tools mouse if ended
                    if (CurrentSingleTouchID == 0 && currentInteractableSelected != null)
                    {
                        // Reached only in single-touch mode while a tool is active. Releasing the
                        // button ends the touch.
                        if (Input.GetMouseButtonUp(0))
                        {
                            // OnTouchEnded is called only while CCTouchInfo still holds an entry
                            // for the interactable with both its interactable and its transform
                            // set. The state reset below happens in every case.
                            if (currentInteractableSelected != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected) != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected).interactableSelected != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected).interactableTransform != null)
                            {
                                currentInteractableSelected.OnTouchEnded();
                            }

                            CurrentSingleTouchID = -1;
                            isUsingTool = false;
                            currentInteractableSelected = null;
                        }
                    }
                }



                // While the button is held, ActiveTouchPos follows the mouse every frame at the
                // depth of the touched object.
                if (!allowMultitouch && isUsingTool && CurrentSingleTouchID == 0 && currentInteractableSelected != null)
                {
                    // Update position
                    activeTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    activeTouchPosition.z = zPosition;
                }



                // In multitouch mode the editor updates only currentTouches[0], and only when its
                // touchID is 0, which marks the mouse entry.
                if (allowMultitouch)
                {

                    if (currentTouches.Count > 0)
                    {
                        //Update touches pos
                        if (usingTouch[0] && currentTouches[0].touchID == 0)
                        {
                            if (Camera.main != null)
                                currentTouches[0].touchPos = Camera.main.ScreenToWorldPoint(pos);
                            // The z is forced to zPosition, the z of the collider touched last,
                            // not to the z this entry had when it started.
                            currentTouches[0].touchPos.z = zPosition;


                            //Mouse up verify
                            if (Input.GetMouseButtonUp(0))
                            {
                                if (currentTouches[0].interactableSelected != null && currentTouches[0].interactableTransform != null)
                                {
                                    currentTouches[0].interactableSelected.OnTouchEnded();
                                }

                                // Releasing the button removes the entry. OnTouchEnded is called
                                // only if the entry still has an interactable and a transform, so
                                // empty or stripped entries end without a call.
                                currentTouches.Remove(currentTouches[0]);
                                usingTouch[0] = false;
                            }
                        }
                    }
                    else
                    {
                        // When the list is empty, the single-touch state is also reset, even in
                        // multitouch mode.
                        CurrentSingleTouchID = -1;
                        isUsingTool = false;
                        currentInteractableSelected = null;
                    }
                }

                lastAllowMultiTouch = allowMultitouch;
                // The editor never reaches the device loop below, so the mouse and the touches
                // never mix.
                return;
            }
            else//Touch Phone
            {
                // From here on, each touch is handled in the order Input.touches gives, and every
                // lookup is keyed by fingerId rather than by 0.
                touchStates = Input.touches;
            }

            //Check touches began
            for (int index = 0; index < Input.touchCount; index++)
            {

                if (!isUsingTool || allowMultitouch)
                {
                    //Touch Began
                    if (touchStates[index].phase == TouchPhase.Began)
                    {
                        touchPos = Camera.main.ScreenToWorldPoint(touchStates[index].position);
                        collidersTouched = Physics2D.OverlapPointAll(touchPos, interactableObjectsLayer);
                        currentColliderTouched = Physics2D.OverlapPoint(touchPos, interactableObjectsLayer);

                        if (collidersTouched.Length > 0)
                        {
                            if (!allowMultitouch)
                            {
                                Transform tr = null;
                                currentInteractableSelected = GetIInteractableFromColliders(collidersTouched, ref tr);
                                if (currentInteractableSelected != null && currentInteractableSelected.IsInteractable)
                                {
                                    zPosition = currentColliderTouched.transform.position.z;
                                    currentInteractableSelected.OnTouchBegan();

                                    // The finger that started the interaction becomes the only one
                                    // whose end or movement is tracked in single-touch mode.
                                    CurrentSingleTouchID = touchStates[index].fingerId;
                                    isUsingTool = true;
                                }
                            }
                            else
                            {
                                Transform tr = null;

                                currentInteractableSelected = GetIInteractableFromColliders(collidersTouched, ref tr);
                                if (currentInteractableSelected != null && currentInteractableSelected.IsInteractable)
                                {
                                    touchPos.z = currentColliderTouched.transform.position.z;

                                    // The same construction as in the mouse path, except that the
                                    // finger's id is used instead of 0.
                                    TouchInfoCR infoTouch = new TouchInfoCR(currentInteractableSelected, touchStates[index].fingerId, touchPos, currentColliderTouched, true);
                                    infoTouch.interactableTransform = tr;

                                    bool create = true;

                                    // Check new touch is not ready in the list
                                    for (int i = 0; i < currentTouches.Count; i++)
                                    {
                                        // Same rule as in the editor: an existing entry for this
                                        // collider stops the new entry from being added. The code
                                        // below still changes the new entry and can still begin
                                        // the interaction.
                                        if (infoTouch.touchCol.Equals(currentTouches[i].touchCol))
                                        {
                                            create = false;
                                        }
                                    }

                                    // Add new Touch (if not empty and ready added)
                                    if (create)
                                        currentTouches.Add(infoTouch);


                                    // When taking objects is off, a Physicstouch target is
                                    // stripped from the entry. The finger still counts as active
                                    // in usingTouch.
                                    if (!allowToTakeObjects && infoTouch.interactableTransform.GetComponent<Physicstouch>() != null)
                                    {
                                        infoTouch.interactableSelected = null;
                                        infoTouch.touchCol = null;
                                        infoTouch.interactableTransform = null;
                                        infoTouch.isUsingTouch = false;

                                        usingTouch[touchStates[index].fingerId] = true;
                                    }
                                    else
                                    {
                                        DesactivateInteractableOnScreenLimits interactable = ComponentUtility.GetComponentInAll<DesactivateInteractableOnScreenLimits>(infoTouch.interactableTransform);

                                        bool isContained = false;
                                        if (interactable != null)
                                            isContained = !interactable.IsOutsideScope(infoTouch.touchPos);
                                        else
                                            isContained = true;

                                        zPosition = currentColliderTouched.transform.position.z;
                                        // The finger is marked active whether or not the touch is
                                        // inside the scope, so an entry outside the scope still
                                        // has its position tracked.
                                        usingTouch[touchStates[index].fingerId] = true;

                                        if (isContained)
                                        {
                                            infoTouch.isUsingTouch = true;

                                            isUsingTool = true;
                                            CurrentSingleTouchID = touchStates[index].fingerId;
                                            currentInteractableSelected.OnTouchBegan();
                                        }
                                        else
                                        {
                                            infoTouch.interactableSelected = null;
                                            infoTouch.touchCol = null;
                                            infoTouch.isUsingTouch = false;
                                            infoTouch.interactableTransform = null;
                                        }
                                    }
                                }
                                else
                                {
                                    TouchInfoCR infoTouch;

                                    bool create = false;
                                    touchPos.z = currentColliderTouched.transform.position.z;
                                    infoTouch = new TouchInfoCR(null, touchStates[index].fingerId, touchPos, null, false);
                                    infoTouch.isUsingTouch = false;

                                    // Check new touch is not ready in the list
                                    for (int i = 0; i < currentTouches.Count; i++)
                                    {
                                        // create means that a match exists, so the placeholder is
                                        // added only when no equal entry is present yet.
                                        if (infoTouch.Equals(currentTouches[i]))
                                        {
                                            create = true;
                                        }
                                    }

                                    // Add new Touch (if not empty and ready added)
                                    if (!create)
                                        currentTouches.Add(infoTouch);

                                    usingTouch[touchStates[index].fingerId] = true;
                                    CurrentSingleTouchID = touchStates[index].fingerId;
                                }
                            }
                        }
                        else if (allowMultitouch)
                        {
                            // A touch on empty space records only the finger and its position, and
                            // the finger is still marked active.
                            TouchInfoCR infoTouch = new TouchInfoCR(touchStates[index].fingerId, touchPos, false);

                            bool create = false;

                            // Check new touch is not ready in the list
                            for (int i = 0; i < currentTouches.Count; i++)
                            {
                                if (infoTouch.Equals(currentTouches[i]))
                                {
                                    create = true;
                                }
                            }

                            // Add new Touch (if not empty and ready added)
                            if (!create)
                                currentTouches.Add(infoTouch);


                            usingTouch[touchStates[index].fingerId] = true;
                        }
                    }
                }
                else
                {
                    //Verify tools touch if ended
                    if (touchStates[index].fingerId == CurrentSingleTouchID && currentInteractableSelected != null)
                    {
                        // Both Ended and Canceled end the tool touch. A touch from any other
                        // finger is ignored here.
                        if (touchStates[index].phase == TouchPhase.Ended || touchStates[index].phase == TouchPhase.Canceled)
                        {
                            if (currentInteractableSelected != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected) != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected).interactableSelected != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected).interactableTransform != null)
                            {
                                currentInteractableSelected.OnTouchEnded();
                            }

                            CurrentSingleTouchID = -1;
                            isUsingTool = false;
                            currentInteractableSelected = null;
                        }
                    }
                }



                // ActiveTouchPos follows only the finger whose id matches CurrentSingleTouchID.
                if (!allowMultitouch && isUsingTool && touchStates[index].fingerId == CurrentSingleTouchID && currentInteractableSelected != null)
                {
                    // Update position
                    activeTouchPosition = Camera.main.ScreenToWorldPoint(touchStates[index].position);
                    activeTouchPosition.z = zPosition;
                }


                if (allowMultitouch)
                {

                    if (currentTouches.Count > 0)
                    {
                        //Update touches pos
                        for (int i = 0; i < currentTouches.Count; i++)
                        {
                            // An entry is updated only when its finger is marked active and its
                            // touchID matches the finger handled in this pass.
                            if (usingTouch[touchStates[index].fingerId] && currentTouches[i].touchID == touchStates[index].fingerId)
                            {
                                if (Camera.main != null)
                                    currentTouches[i].touchPos = Camera.main.ScreenToWorldPoint(touchStates[index].position);
                                currentTouches[i].touchPos.z = zPosition;


                                //If iPhone WorkArround
                                if (touchStates.Length != currentTouches.Count && touchStates.Length < currentTouches.Count)
                                {
                                    currentTouches.Remove(currentTouches[currentTouches.Count - 1]);

                                    lastAllowMultiTouch = allowMultitouch;
                                    return;
                                }
                                //Touch End
                                if (touchStates[index].phase == TouchPhase.Ended || touchStates[index].phase == TouchPhase.Canceled)
                                {
                                    if (currentTouches[i].interactableSelected != null && currentTouches[i].interactableTransform != null)
                                    {
                                        currentTouches[i].interactableSelected.OnTouchEnded();

                                    }

                                    // Removing at i moves the following entries down by one, so
                                    // the next loop index skips the entry that now sits at i.
                                    currentTouches.Remove(currentTouches[i]);
                                    usingTouch[touchStates[index].fingerId] = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        CurrentSingleTouchID = -1;
                        isUsingTool = false;
                        currentInteractableSelected = null;
                    }
                }

            }


            // Recorded after the whole device pass, so the mode-switch reset runs only once for
            // each change.
            lastAllowMultiTouch = allowMultitouch;
        }


        private void FixedUpdate()
        {
            // In single-touch mode, fixed-step calls go only to the selected interactable, and
            // only while it drives the tool and CCTouchInfo still reports a transform for it.
            if (!allowMultitouch)
            {
                if (currentInteractableSelected != null && CCTouchInfo.GetCurrentInfo(currentInteractableSelected).interactableTransform != null && isUsingTool)
                {
                    currentInteractableSelected.OnTouchFixedUpdate();
                }
            }
            else
            {
                // In multitouch mode the calls run only when the entry count is the same as at the
                // previous physics step. When a touch is added or removed, for example 1 entry
                // going to 2, that step is skipped and the next step runs with all 2.
                if (allowMultitouch && currentTouches.Count > 0 && lastCurrentTouches == currentTouches.Count)
                {
                    for (int i = 0; i < currentTouches.Count; i++)
                    {
                        if (currentTouches[i].interactableSelected != null && CCTouchInfo.GetCurrentInfo(currentTouches[i].interactableSelected).interactableTransform != null && currentTouches[i].isUsingTouch)
                        {
                            currentTouches[i].interactableSelected.OnTouchFixedUpdate();
                        }
                    }
                }
            }

            // The count is recorded in both modes, so switching back to multitouch compares
            // against the latest step.
            lastCurrentTouches = currentTouches.Count;

        }

        /// <summary>
        /// Only the finger flags are cleared. currentTouches and the single-touch state carry over
        /// into the new scene.
        /// </summary>
        void NewLevelLoaded(Scene scene, LoadSceneMode loadMode)
        {
            for (int i = 0; i < usingTouch.Length; i++)
            {
                usingTouch[i] = false;
            }
        }



        /// <summary>
        /// Wraps the TouchInfoCR constructor that takes only a touch id.
        /// </summary>
        TouchInfoCR AssignTouchInfoToInteractable(int touchID)
        {
            TouchInfoCR touchInfo = new TouchInfoCR(touchID);
            return touchInfo;
        }

        /// <summary>
        /// Searches the collider's own object, then its parents, then its children. A log message
        /// is written when nothing is found, which points to a layer mask that also matches
        /// colliders that cannot be interacted with.
        /// </summary>
        IInteractable GetIInteractableFromCollider(Collider2D colTouched)
        {
            IInteractable interactable;
            interactable = colTouched.GetComponent<IInteractable>();
            if (interactable == null)
            {
                interactable = colTouched.GetComponentInParent<IInteractable>();
                if (interactable == null)
                {
                    interactable = colTouched.GetComponentInChildren<IInteractable>();
                }

            }

            if (interactable == null)
            {
                Debug.Log("Attention, added a touch for a not interactable object. Please check the layerMask to avoid unwanted collisions");
            }

            return interactable;
        }

        /// <summary>
        /// Returns the first interactable found across the colliders in array order, whether or not
        /// it reports IsInteractable. It returns null for an empty array. With
        /// checkChildrenAndParent false, only each collider's own object is searched.
        /// </summary>
        IInteractable GetIInteractableFromColliders(Collider2D[] colTouched, bool checkChildrenAndParent = true)
        {
            IInteractable interactable = null;

            for (int index = 0; index < colTouched.Length; index++)
            {
                interactable = colTouched[index].GetComponent<IInteractable>();
                if (interactable == null && checkChildrenAndParent)
                {
                    interactable = colTouched[index].GetComponentInParent<IInteractable>();
                    if (interactable == null)
                    {
                        interactable = colTouched[index].GetComponentInChildren<IInteractable>();
                    }

                }

                // Stop looping if found IInteractable
                if (interactable != null) break;
            }

            return interactable;
        }

        /// <summary>
        /// Stops at the first interactable that reports IsInteractable. Otherwise it returns what
        /// the last collider gave. The transform is always the collider's own, even when the
        /// interactable came from a parent or a child. Example: if A has none and B has one that is
        /// switched off, B's interactable and B's transform are returned, and the callers then
        /// check IsInteractable. If that last result is null, the transform is reset to null.
        /// </summary>
        IInteractable GetIInteractableFromColliders(Collider2D[] colTouched, ref Transform interactableTransform, bool checkChildrenAndParent = true)
        {
            IInteractable interactable = null;

            for (int index = 0; index < colTouched.Length; index++)
            {
                interactable = colTouched[index].GetComponent<IInteractable>();
                interactableTransform = colTouched[index].transform;
                if (interactable == null && checkChildrenAndParent)
                {
                    interactable = colTouched[index].GetComponentInParent<IInteractable>();
                    interactableTransform = colTouched[index].transform;
                    if (interactable == null)
                    {
                        interactable = colTouched[index].GetComponentInChildren<IInteractable>();
                        interactableTransform = colTouched[index].transform;
                    }

                }

                // Stop looping if found interactable
                if (interactable != null && interactable.IsInteractable) break;
            }

            // Reset value
            if (interactable == null)
                interactableTransform = null;

            return interactable;
        }

    }
}
