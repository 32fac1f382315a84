using UnityEngine;
using DigitalRubyShared;
using UnityEngine.Events;
using ELLEDEX.Interfaces;

namespace ELLEDEX
{
	public class TouchManager : Singleton<TouchManager>
	{
		LongPressGestureRecognizer longPressGesture;

		Vector3 lastTouchPosition = new Vector3();

		[SerializeField]
		ITouchDraggable draggingObject;

		#region Events

		public UnityAction<Vector3> OnTapTouch;
		public UnityAction<Vector3> OnLongTouchBegan;
		public UnityAction<Vector3> OnLongTouchUpdate;
		public UnityAction<Vector3, float, float> OnLongTouchEnded;

		#endregion

		#region Builtin methods

		void Start()
		{
			InitializeTouches();

			// Reinitialized on every scene load because the gesture and capture handler are set on
			// FingersScript, which may be rebuilt per scene.
			ScenesManager.OnSceneLoaded += InitializeTouches;

			FingersScript.Instance.ShowTouches = !Application.isEditor;
		}

		/// <summary>
		/// Creates the long press gesture and sets the capture handler in FingersScript
		/// 
		/// </summary>
		public void InitializeTouches(string sceneName = "")
		{
			ConsoleProDebug.LogToFilter("Initializing Touches", "Touch");

			//Create long press gesture
			CreateLongPressGesture(.01f);

			//Assign CaptureGestureHandler to filter out gestures blocked
			FingersScript.Instance.CaptureGestureHandler = CaptureGestureHandler;
		}

		void LateUpdate()
		{
			int fingersCount = Input.touchCount;

			if (FingersScript.Instance.TreatMousePointerAsFinger && Input.mousePresent)
			{
				fingersCount += (Input.GetMouseButton(0) ? 1 : 0);
				fingersCount += (Input.GetMouseButton(1) ? 1 : 0);
				fingersCount += (Input.GetMouseButton(2) ? 1 : 0);
			}
		}

		void OnDestroy()
		{
			ScenesManager.OnSceneLoaded -= InitializeTouches;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Gets the first touch from a collection of gesture touches
		/// 
		/// </summary>
		/// <returns>"The touch."</returns>
		/// <param name="touches">Touches.</param>
		public static GestureTouch FirstTouch(System.Collections.Generic.ICollection<GestureTouch> touches)
		{
			foreach (GestureTouch t in touches)
			{
				return t;
			}
			// An empty collection returns a default touch rather than throwing.
			return new GestureTouch();
		}

		/// <summary>
		/// Forcing long touch ended to avoid unexpected drop
		/// 
		/// </summary>
		public void ForceEndLongTouch()
		{
			if (longPressGesture != null)
			{
				longPressGesture.Reset();
			}
		}

		/// <summary>
		/// Ends LongPress manually
		/// </summary>
		public void ForceDragEnd()
		{
			if (longPressGesture != null && draggingObject != null)
			{
				// The drag is ended with the gesture's current velocity, but the gesture itself
				// keeps running; its later Ended event reaches the listeners because
				// draggingObject is now null.
				draggingObject.OnDragEnded(longPressGesture.VelocityX, longPressGesture.VelocityY);
				draggingObject = null;
			}
		}

		public Vector3 GetLongTouchPosition()
		{
			return lastTouchPosition;
		}

		/// <summary>
		/// Used to handle a long touch listener
		/// 
		/// </summary>
		/// <param name="longTouchInterface">Long touch interface.</param>
		public static void AddTouchListener(ITouchLong longTouchInterface)
		{
			if (TouchManager.Instance != null)
			{
				TouchManager.Instance.OnLongTouchBegan += longTouchInterface.OnTouchBegan;
				TouchManager.Instance.OnLongTouchUpdate += longTouchInterface.OnTouchUpdated;
				TouchManager.Instance.OnLongTouchEnded += longTouchInterface.OnTouchEnded;
			}
			else
			{
				// When the instance does not exist yet, the subscription is queued until the
				// singleton initializes.
				OnInitializedSingleton += () =>
				{
					Instance.OnLongTouchBegan += longTouchInterface.OnTouchBegan;
					Instance.OnLongTouchUpdate += longTouchInterface.OnTouchUpdated;
					Instance.OnLongTouchEnded += longTouchInterface.OnTouchEnded;
				};
			}
		}

		/// <summary>
		/// Used to remove a long touch listener
		/// 
		/// </summary>
		/// <param name="longTouchInterface">Long touch interface.</param>
		public static void RemoveTouchListener(ITouchLong longTouchInterface)
		{
			if (TouchManager.Instance != null)
			{
				TouchManager.Instance.OnLongTouchBegan -= longTouchInterface.OnTouchBegan;
				TouchManager.Instance.OnLongTouchUpdate -= longTouchInterface.OnTouchUpdated;
				TouchManager.Instance.OnLongTouchEnded -= longTouchInterface.OnTouchEnded;
			}
			else
			{
				// Removal is queued the same way, so a remove before the instance exists runs
				// after any queued add only if it was queued later.
				OnInitializedSingleton += () =>
				{
					Instance.OnLongTouchBegan -= longTouchInterface.OnTouchBegan;
					Instance.OnLongTouchUpdate -= longTouchInterface.OnTouchUpdated;
					Instance.OnLongTouchEnded -= longTouchInterface.OnTouchEnded;
				};
			}
		}

		#endregion


		#region Long press gesture

		/// <summary>
		/// Creates instance of CustomLongPressGestureRecognizer class and defines parameters for long press gesture
		/// </summary>
		/// <param name="time">Length of time the press has to last in seconds</param>
		void CreateLongPressGesture(float time)
		{
			// Removing the previous gesture first keeps scene reloads from stacking duplicate
			// recognizers that would each fire the callback.
			FingersScript.Instance.RemoveGesture(longPressGesture);

			longPressGesture = new CustomLongPressGestureRecognizer(time);
			// Tracking one touch means a second finger does not change the focus point used for
			// dragging.
			longPressGesture.MaximumNumberOfTouchesToTrack = 1;
			longPressGesture.StateUpdated += LongPressGestureCallback;
			FingersScript.Instance.AddGesture(longPressGesture);
		}

		/// <summary>
		/// Calls methods that handle long touch updates
		/// </summary>
		/// <param name="t">CustomLongPressGestureRecognizer instance. In charge of registering the long touch</param>
		void LongPressGestureCallback(GestureRecognizer t)
		{
			// Events during a scene load or without a main camera are dropped, including Ended, so
			// a drag begun before a load may never receive OnDragEnded.
			if (Camera.main == null || Singleton<ScenesManager>.Instance.IsLoadingScene) return;

			Vector3 position = new Vector3(t.FocusX, t.FocusY, 0);
			position = Camera.main.ScreenToWorldPoint(position);

			if (t.State == GestureRecognizerState.Began)
			{
				DebugText("Long press began: {0}, {1}", t.FocusX, t.FocusY);
				BeginLongTouchInternal(position);
			}
			else if (t.State == GestureRecognizerState.Executing)
			{
				// Only x and y are stored; lastTouchPosition keeps its earlier z.
				lastTouchPosition.x = position.x; lastTouchPosition.y = position.y;
				UpdateLongTouchInternal(position);
			}
			else if (t.State == GestureRecognizerState.Ended)
			{
				DebugText("Long press end: {0}, {1}, delta: {2}, {3}", t.FocusX, t.FocusY, t.DeltaX, t.DeltaY);
				EndLongTouchInternal(position, longPressGesture.VelocityX, longPressGesture.VelocityY);
			}
		}

		/// <summary>
		/// Calls OnTapOnObject if a ITouchTapOnObject interface or IDraggable from an object in the worldPos is found. Else, calls OnLongTouchBegan
		/// </summary>
		/// <param name="worldPos">World position of the long press gesture beginning</param>
		void BeginLongTouchInternal(Vector3 worldPos)
		{
			// Zero direction makes this an overlap test: every collider within radius 1 of the
			// touch in world units is returned, in no guaranteed order.
			RaycastHit2D[] results = Physics2D.CircleCastAll(worldPos, 1f, Vector2.zero);

			ITouchTapOnObject touchTapInterface = null;
			draggingObject = null;

			// 1000 acts as "nothing found yet"; a hit farther than 1000 units from the touch is
			// never picked.
			float nearestTapDistance = 1000, nearestDragDistance = 1000, raycastDistance = 1000;

			for (int i = 0; i < results.Length; i++)
			{
				// Only a hit nearer than every earlier hit is considered, so a far tap or drag
				// object seen after a nearer plain collider is ignored, and the last assignment
				// wins.
				if (Vector2.Distance(worldPos, results[i].transform.position) < raycastDistance)
				{
					raycastDistance = Vector2.Distance(worldPos, results[i].transform.position);

					ITouchTapOnObject touchTapOnObject = results[i].transform.GetComponent<ITouchTapOnObject>();

					if (touchTapOnObject != null)
					{
						touchTapInterface = touchTapOnObject;
						nearestTapDistance = Vector2.Distance(worldPos, results[i].transform.position);
					}
					else
					{
						ITouchDraggable touchDragInterface = results[i].transform.GetComponent<ITouchDraggable>();

						if (touchDragInterface != null && touchDragInterface.AllowDrag())
						{
							nearestDragDistance = Vector2.Distance(worldPos, results[i].transform.position);
							// draggingObject can be overwritten by a nearer draggable later in the
							// loop, so it ends holding the nearest draggable that allows dragging.
							draggingObject = touchDragInterface;
						}
					}
				}
			}

			//If both a tap object and a dragging object were found, the nearest one handles the touch
			if (touchTapInterface != null && draggingObject != null)
			{
				if (nearestTapDistance < nearestDragDistance)
				{
					// OnTapOnObject returning true lets the touch fall through to the long touch
					// listeners after the tap.
					bool continueExecution = touchTapInterface.OnTapOnObject(worldPos);
					draggingObject = null;

					if (!continueExecution)
					{
						return;
					}
				}
				else
				{
					// Equal distances go to the drag, since the tap needs to be strictly nearer.
					draggingObject.OnDragBegan();
					return;
				}
			}
			else if (touchTapInterface != null)
			{
				bool continueExecution = touchTapInterface.OnTapOnObject(worldPos);
				draggingObject = null;

				if (!continueExecution)
				{
					return;
				}
			}
			else if (draggingObject != null)
			{
				draggingObject.OnDragBegan();
				return;
			}
			// Clears any stale drag target so the listener path below never moves an object.
			draggingObject = null;

			//Calls the OnLongTouchBegan event. End execution if no events attached
			if (OnLongTouchBegan != null)
				OnLongTouchBegan(worldPos);
			else
				longPressGesture.Reset();
		}

		/// <summary>
		/// Called as an update callback to handle draggable objects or a long press drag
		/// </summary>
		/// <param name="worldPos"></param>
		void UpdateLongTouchInternal(Vector3 worldPos)
		{
			if (draggingObject != null)
			{
				// Keeps the object's own depth; ScreenToWorldPoint returns the camera depth, which
				// would move the object along z.
				worldPos.z = draggingObject.Transform().position.z;
				if (draggingObject.UseRigidbody2D())
				{
					// MovePosition lets the physics step carry the move so collisions still apply;
					// it requires a Rigidbody2D on the same object.
					draggingObject.Transform().GetComponent<Rigidbody2D>().MovePosition(worldPos);
				}
				else
				{
					draggingObject.Transform().position = worldPos;
				}
				draggingObject.OnDragUpdated();
			}
			else
			{
				//Call long press update callback. End execution if no events attached
				if (OnLongTouchUpdate != null)
					OnLongTouchUpdate(worldPos);
				else
					longPressGesture.Reset();
			}
		}

		/// <summary>
		/// Called as an update callback to handle the end of the long press gesture or to end the dragging 
		/// of a draggable object
		/// </summary>
		/// <param name="worldPos"></param>
		/// <param name="velocityXScreen">Horizontal velocity of the long press gesture</param>
		/// <param name="velocityYScreen">Vertical velocity of the long press gesture</param>
		void EndLongTouchInternal(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
		{
			if (draggingObject != null)
			{
				// Velocities are in screen units as reported by the gesture, not converted to
				// world space.
				draggingObject.OnDragEnded(velocityXScreen, velocityYScreen);
				draggingObject = null;
			}
			else
			{
				//Call long press end gesture event
				if (OnLongTouchEnded != null)
					OnLongTouchEnded(worldPos, velocityXScreen, velocityYScreen);

			}
		}


		#endregion


		#region Debug

		void DebugText(string text, params object[] format)
		{
			ConsoleProDebug.LogToFilter(string.Format(text, format), "Touch");
		}

		#endregion



		void PlatformSpecificViewTapUpdated(GestureRecognizer gesture, System.Collections.Generic.ICollection<GestureTouch> touches)
		{
			if (gesture.State == GestureRecognizerState.Ended)
			{
				Debug.Log("You triple tapped the platform specific label!");
			}
		}

		//Gestures that hit objects whose name starts with PassThrough pass, those starting with NoPass are blocked,
		//all other objects use the default handling
		static bool? CaptureGestureHandler(GameObject obj)
		{
			if (obj.name.StartsWith("PassThrough"))
			{
				return false;
			}
			else if (obj.name.StartsWith("NoPass"))
			{
				return true;
			}
			return null;
		}
	}

}
