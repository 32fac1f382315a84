/*
 * When the player's car first enters this trigger, it asks PNJManagerRoadworks for the shared PNJ
 * car, places it here and finishes setting it up. The entry handler copies the car index from
 * DataRoadworks when the manager has none yet, or retries after a short wait. The manager then
 * calls OnPNJRecuperated, which stores the car, adds digging wheels or ground-eating sounds when
 * flagged, and disables the collider. Other scripts register through
 * AddOnGeneratedActionOrCallIfAlreadyGenerated; their callbacks run through CallOnPNJGenerated a
 * moment after the car is placed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CR
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class GeneratePNJ : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by the entry's carSize in the manager; a negative value mirrors the car (see
        /// GetPNJAndPlaceIt).
        /// </summary>
        public float scaleMultiplier = 1f;
        public GameObject generatedPNJ;
        public Transform PNJWithRemorqueTransform;
        public bool withCache = false;

        public bool diggingCar = false;

        public bool setDynamicMeshSounds = false;
        public string[] eatGroundSounds = null;
        public bool pnjGenerated = false;

        public System.Action onPNJGenerated;

        /// <summary>
        /// Set while WaitAndGeneratePNJ is pending, so further entries during the wait do not start
        /// a second one.
        /// </summary>
        private bool waitingToGenerate = false;

        private void Awake()
        {
            GetComponent<Collider2D>().isTrigger = true;

            //We need to set the z position of the car to an exact value, otherwise the carls will attract it
            Vector3 pos = transform.position;
            pos.z = -0.17f;
            transform.position = pos;
        }

        /// <summary>
        /// Callers registered before generation wait for CallOnPNJGenerated; callers arriving after
        /// pnjGenerated is true run at once.
        /// </summary>
        public void AddOnGeneratedActionOrCallIfAlreadyGenerated(System.Action onPNJGenerated)
        {
            if (pnjGenerated)
            {
                onPNJGenerated();
            }
            else
            {
                this.onPNJGenerated += onPNJGenerated;
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            WheelJointCarMovement car = CR.Managers.DataRoadworks.GetCar();

            if (car == null)
            {
                return;
            }
            // Only the player car's root counts, and only while no car is held and no wait is
            // pending.
            if (generatedPNJ == null && !waitingToGenerate && col.transform.root.Equals(car.transform))
            {
                if (PNJManagerRoadworks.Instance.pnjIndex == -1)
                {
                    //We just transfer the index from the Data Manager
                    if (CR.Managers.DataRoadworks.Instance.pnjIndex >= 0)
                    {
                        PNJManagerRoadworks.Instance.SetPnjIndex(CR.Managers.DataRoadworks.Instance.pnjIndex);
                    }

                    // The index is still unknown in both managers, so the request is retried after
                    // 0.3 s instead of being made now.
                    if (PNJManagerRoadworks.Instance.pnjIndex == -1)
                    {
                        waitingToGenerate = true;
                        StartCoroutine(WaitAndGeneratePNJ());
                    }
                    else
                    {
                        GenerateThePNJ();
                    }
                }
                else
                {
                    GenerateThePNJ();
                }
            }
        }

        private System.Collections.IEnumerator WaitAndGeneratePNJ()
        {
            yield return new WaitForSeconds(0.3f);

            waitingToGenerate = false;
            GenerateThePNJ();
        }

        private void OnDisable()
        {
            // A stopped wait must not block the trigger when the object is enabled again.
            waitingToGenerate = false;
        }

        private void GenerateThePNJ()
        {
            // The manager reuses its existing car, queues behind a running load, or starts a new
            // load; OnPNJRecuperated runs once the car is placed.
            PNJManagerRoadworks.AssignPNJ(transform, withCache, scaleMultiplier, PNJWithRemorqueTransform, OnPNJRecuperated);
        }

        private void OnPNJRecuperated(GameObject pnj)
        {
            generatedPNJ = pnj;

            if (diggingCar)
            {
                AddDiggingProperties();
            }

            if (withCache && setDynamicMeshSounds)
            {
                try
                {
                    // A missing DynamicGroundMesh makes GetComponentInChildren return null; the
                    // resulting exception is caught and logged as a warning.
                    generatedPNJ.GetComponentInChildren<DynamicGroundMesh>().eatGroundSounds = eatGroundSounds;
                }
                catch
                {
                    Debug.LogWarning("No Dynamic Mesh found in car object");
                }
            }

            StartCoroutine(CallOnPNJGenerated());
            // Disabling the collider keeps this zone from requesting the car a second time.
            GetComponent<Collider2D>().enabled = false;
        }

        private System.Collections.IEnumerator CallOnPNJGenerated()
        {
            // With no listeners, pnjGenerated is set immediately; otherwise listeners run 0.05 s
            // later, are dropped after another 0.05 s, and only then does pnjGenerated become
            // true.
            if (onPNJGenerated != null)
            {
                yield return new WaitForSeconds(0.05f);
                onPNJGenerated();
                yield return new WaitForSeconds(0.05f);
                onPNJGenerated = null;
            }

            pnjGenerated = true; 
        }

        private void AddDiggingProperties()
        {
            //NON-BASIC CARS
            //Start by adding the digging behaviour to each wheel
            WheelJointCarMovement car = generatedPNJ.GetComponent<WheelJointCarMovement>();
            for (int i = 0; i < car.wheels.Length; i++)
            {
                DigginWheel diggingScript = car.wheels[i].gameObject.AddComponent<DigginWheel>();
                diggingScript.carScript = car;
            }

            //Then, disable all the non needed things of the car
            try
            {
                // Find returns null for an absent child, so the first missing part throws and any
                // parts listed after it are left as they are.
                generatedPNJ.transform.Find("Pince").gameObject.SetActive(false);
                generatedPNJ.transform.Find("Rope").gameObject.SetActive(false);
                generatedPNJ.transform.Find("Poulie").gameObject.SetActive(false);
            }
            catch
            {
                //It's the basic car, in that case we just jump
            }
        }
    }
}
