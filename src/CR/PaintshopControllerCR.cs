/*
 * Drives the paintshop minigame scene. Start logs the level start, asks DataRoadworks to spawn the
 * car and collects the CarPainter objects. OnCarInstantiated then freezes and places the car and
 * loads the saved disguise ID, which painters overwrite when touched. EndScene logs the result,
 * saves disguiseID back to DataRoadworks and sets the car driving. Update then waits for the car
 * to pass the right screen edge and loads the road scene once.
 */
using UnityEngine;
using DG.Tweening;
using CR.Managers;
using ELLEDEX;
using ELLEDEX.Functions;

namespace CR
{
    public class PaintshopControllerCR : MonoBehaviour, ISoundLoader
    {
        [Header("Main Params")]
        public int disguiseID;
        public Transform brush;
        public Transform carPosition;
        public Transform specialToolPos;
        public bool allowSelection;

        [Header("Sounds")]
        public string[] bucketSounds;

        [Header("Read Only")]
        public CarPainter selectedPainter;

        WheelJointCarMovement carScript;

        bool endScene;
        bool endSceneWait;

        public float carSpeed = 0.75f;

        float timer = 0;


        CarPainter[] painters;
        Vector3 brushStartScale;

        [HideInInspector]
        public SMSound selectedSound;

        void Start()
        {
            GaManagerRoadworks.StartMinigameLevel("minigame_paintshop", true);

            DataRoadworks.InstantiateCar(OnCarInstantiated);
            painters = FindObjectsOfType<CarPainter>();
            brushStartScale = brush.transform.localScale;
        }

        bool m_carLoaded = false;

        public void Update()
        {
            if (!m_carLoaded)
                return;

            timer = timer + Time.deltaTime;
            // The timer counts time since the car loaded and stops at 1, so allowSelection turns
            // true 0.6 s after loading and stays true.
            timer = Mathf.Min(timer, 1f);

            allowSelection = timer >= 0.6;

            if (!endScene)
                return;

            var containsPoint = false;
            var point = carScript.transform.position;

            // The transformed position plus collider measures to figure out the offset to never last when containing into screen.
            var x = ScreenInfo.maxX + carScript.GetComponentInChildren<PolygonCollider2D>().bounds.extents.x + 0.1f;

            if (point.x > x)
                containsPoint = true;

            // endSceneWait stops the road scene from being requested again on later frames while
            // the car is still past the edge.
            if (containsPoint && !endSceneWait)
            {
                Tools.Scenes.LoadRoadScene();
                endSceneWait = true;
            }
        }

        void OnDestroy()
        {
            UnloadSounds();
        }


        public void PlaceBrush(CarPainter painter)
        {
            if (painter.brushPosition)
            {
                brush.position = painter.brushPosition.position;
                brush.rotation = painter.brushPosition.rotation;
                // Parenting the brush to the painter's marker makes it follow the painter, and its
                // local scale is then reset to the value stored at Start.
                brush.parent = painter.brushPosition;
            }

            brush.transform.localScale = brushStartScale;
        }

        public void AllowPainters(bool allow)
        {
            for (int i = 0; i < painters.Length; i++)
            {
                // Sets the flag on every painter found at Start; CarPainter calls this with true
                // when its pulse tween ends.
                painters[i].IsInteractable = allow;
            }
        }

        void OnCarInstantiated(WheelJointCarMovement carScript)
        {
            var newCar = carScript.gameObject;
            this.carScript = newCar.GetComponent<WheelJointCarMovement>();
            // The car is only displayed here: lifting, touch interaction and input-driven movement
            // are all switched off.
            this.carScript.allowLifting = false;
            this.carScript.IsInteractable = false;
            var input = newCar.GetComponentInChildren<MoveCarInput>();
            input.allowCarMovement = false;
            newCar.transform.SetParent(carPosition);

            // Negative car IDs shift the placement 5 units along x through
            // PlaceObjectInScreenSpaceCR and use Constants.Vectors.One as scale; other IDs take
            // carPosition's scale.
            if (carScript.carID < 0)
            {
                var placeObject = carPosition.GetComponent<PlaceObjectInScreenSpaceCR>();
                placeObject.SetXPosition(placeObject.GetXPosition() + 5f);
                newCar.transform.localScale = ELLEDEX.Constants.Vectors.One;
            }
            else
            {
                newCar.transform.localScale = carPosition.localScale;
            }

            newCar.transform.position = carPosition.position;

            disguiseID = DataRoadworks.Instance.disguiseID;

            // Car 2 slides its tool to specialToolPos over 1.2 s after a 0.8 s delay; car 3 moves
            // its additional tool to local x 9.2 after 1 s.
            if (carScript.carID == 2 && specialToolPos != null)
            {
                carScript.toolTransform.DOMove(specialToolPos.position, 1.2f).SetEase(Ease.InOutSine).SetDelay(0.8f);
            }
            else if (carScript.carID == 3 && carScript.additionalToolTransform != null)
            {
                carScript.additionalToolTransform.DOLocalMoveX(9.2f, 0.8f).SetDelay(1f).SetEase(Ease.InSine);
            }

            // Update does nothing until this flag is set, and only then reads carScript.
            m_carLoaded = true;
        }

        public void EndScene(bool isFinished)
        {
            if (selectedPainter != null)
            {
				GaManagerRoadworks.LogSelectedObject ("paintshop", selectedPainter.firebaseName);
            }

            LogEventCallback logCallback = isFinished ? LogEventCallback.MINIGAME_COMPLETED : LogEventCallback.MINIGAME_CANCELED;
            GaManagerRoadworks.EndMinigameLevel(logCallback, false);

            DataRoadworks.Instance.disguiseID = disguiseID;

            endScene = true;
            carScript.SetAutomaticDrive(true, carSpeed);
        }

        /// <summary>
        /// Reports that this scene's sounds need not be kept; the load and unload methods do
        /// nothing here.
        /// </summary>
        public bool KeepSounds()
        {
            return false;
        }

        public void LoadSounds()
        {
        }

        public void UnloadSounds()
        {
        }
    }
}
