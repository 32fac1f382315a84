/*
 * Builds an endless road for a menu scene: Start spawns mapSize copies of one block prefab end to
 * end, builds their ground, sets the car to drive itself and points the camera at the menu view.
 * Every updateTime seconds Update moves any block more than 300 units behind the car to the front
 * end, and reloads the road scene once the car passes x 25000. Both placement methods share
 * xOffset by reference, so the row always grows from the last block's end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CR
{
    public class MenuMapGenerator : MonoBehaviour
    {
        public GameObject blockToSpawn;
        public int mapSize = 4;
        float xOffset;
        public bool loop = true;

        GameObject car;
        public float updateTime = 3;

        float timer;

        public bool destroyInputMovement;
        List<GameObject> listOfMaps = new List<GameObject>();
        /// <summary>
        /// Replaced in Start with one slot per spawned block.
        /// </summary>
        float[] distances = new float[10];
        void Start()
        {
            distances = new float[mapSize];
            for (int i = 0; i < mapSize; i++)
            {
                GameObject go = Instantiate(blockToSpawn);
                PositionInstance(go, ref xOffset);
            }

            ZippyTerrain2D[] zippyTerrains = GameObject.FindObjectsOfType<ZippyTerrain2D>();

            for (int i = 0; i < zippyTerrains.Length; i++)
            {
                zippyTerrains[i].CreateGround();
            }

            if (car == null)
            {
                car = GameObject.FindObjectOfType<WheelJointCarMovement>().gameObject;
            }

            // A missing car component throws here and is only logged as a warning.
            try
            {
                car.GetComponent<WheelJointCarMovement>().SetAutomaticDrive(true, 0.6f);
                if (destroyInputMovement == true)
                {
                    Destroy(car.GetComponentInChildren<MoveCarInput>());
                }
            }
            catch
            {
                Debug.LogWarning("No input movement to destroy for carl vehicle");
            }

            Camera.main.GetComponent<FollowCameraCR>().SetCameraMenu();
        }
        private void Update()
        {

            if (!loop)
            {
                return;
            }

            timer += Time.deltaTime;

            if (timer > updateTime)
            {
                if (car.transform.position.x > 25000)
                {

                    StartCoroutine(Tools.Scenes.ReloadRoadSceneCR(true));
                }


                // Relies on listOfMaps and distances both holding mapSize entries from Start.
                for (int i = 0; i < distances.Length; i++)
                {
                    distances[i] = listOfMaps[i].transform.position.x - car.transform.position.x;

                    if (distances[i] < -300)
                    {
                        RepositionInstance(listOfMaps[i], ref xOffset);
                    }
                }

                timer = 0;
            }
        }

        /// <summary>
        /// xOffest refers to the xOffset field, so each block's ground width moves the next block's
        /// start.
        /// </summary>
        private void PositionInstance(GameObject block, ref float xOffest)
        {
            block.transform.position = this.transform.position + new Vector3(xOffest, 0, 0);
            for (int i = 0; i < block.transform.childCount; i++)
            {
                Transform hijo = block.transform.GetChild(i);
                ZippyTerrain2D hijoz = hijo.GetComponent<ZippyTerrain2D>();

                if (hijoz || hijo.GetComponent<TerrainPlatZippyless>())
                {
                    xOffest += hijo.GetComponent<Collider2D>().bounds.size.x;

                    if(hijoz)
                    {
                        hijoz.CreateGround();
                    }
                    break;
                }
                else if(hijo.gameObject.name == "GroundWithHole")
                {
                    xOffest += hijo.GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }


            block.transform.SetParent(transform);
            listOfMaps.Add(block);
        }

        /// <summary>
        /// E.g. four blocks 100 wide leave xOffset at 400; once the car passes x 300 the block at 0
        /// is more than 300 behind, moves to 400, and xOffset becomes 500.
        /// </summary>
        private void RepositionInstance(GameObject go, ref float xOffest)
        {
            go.transform.position = this.transform.position + new Vector3(xOffest, 0, 0);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                if (go.transform.GetChild(i).GetComponent<ZippyTerrain2D>() || go.transform.GetChild(i).GetComponent<TerrainPlatZippyless>())
                {
                    xOffest += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
                else if (go.transform.GetChild(i).gameObject.name == "GroundWithHole")
                {
                    xOffest += go.transform.GetChild(i).GetComponent<Collider2D>().bounds.size.x;
                    break;
                }
            }
            go.transform.SetParent(transform);

        }
    }
}
