/*
 * Runs a small loading-screen toy. Child objects with DraggableObject can be dragged and thrown
 * with 2D physics, and child LaunchAnimationOnTap objects pop in one after another and jump to a
 * new spot after a tap. Start collects both sets, wires their callbacks and fades the background
 * in. Update respawns stray draggables, finishes pending taps and swaps physics materials around
 * drags. OnDestroy unwires the callbacks.
 */
using UnityEngine;
using DG.Tweening;
using ELLEDEX;
using Random = UnityEngine.Random;
using System;

public class LoadingMinigameControllerEvraLioWorld : MonoBehaviour
{
	public SpriteRenderer background;

	/// <summary>
	/// Update sets this when it first sees an object being dragged, and the drag-ended callback
	/// clears it. Comparing it with m_lastDragging detects the end of a drag.
	/// </summary>
	bool isDragging;
	DraggableObject[] draggableObjects;
	LaunchAnimationOnTap[] spineTapObjects;

	private DraggableObject m_draggingObject;
	private bool m_lastDragging;
	private UnityEngine.PhysicsMaterial2D physicMaterial;
	private PlaceObjectInScreenSpace m_placer;
	private float m_timer;
	private float m_tapTimer;
	private LaunchAnimationOnTap m_lastTappedObject;

	void Start ()
	{
		draggableObjects = GetComponentsInChildren<DraggableObject> ();
		spineTapObjects = GetComponentsInChildren<LaunchAnimationOnTap> ();

		foreach (var item in draggableObjects) {
			item.OnDragEndedAction += this.OnDraggableObjectFinished;
		}

		// Staggers the pop-in at 0.4 s, 0.85 s, 1.3 s and so on, each object scaling from zero to
		// 1.4 over 0.33 s.
		var delay = 0.4f;
		foreach (var item in spineTapObjects) {
			item.transform.localScale = ELLEDEX.Constants.Vectors.Zero;
			item.transform.DOScale(1.4f, 0.33f).SetEase(Ease.InOutSine).SetDelay(delay);
			delay += 0.45f;
			item.OnTappedCallback += this.OnSpineTapped;
		}

		if (background) {
			// The background starts fully transparent and fades back to its scene alpha over half
			// a second.
			var __col = background.color;
			var targetAlpha = __col.a;
			__col.a = 0f;
			background.color = __col;

			background.DOFade (targetAlpha, 0.5f).SetEase(Ease.InOutSine);
		}
	}

	void OnDestroy()
	{
		if(draggableObjects != null)
		{
			foreach (var item in draggableObjects) {
				item.OnDragEndedAction -= this.OnDraggableObjectFinished;
			}
		}

		if(spineTapObjects != null)
		{
			foreach (var item in spineTapObjects) {
				item.OnTappedCallback -= this.OnSpineTapped;
			}
		}
	}

	void Update ()
	{
		m_timer += Time.deltaTime;
		// Every three seconds, any draggable more than 16 units from its parent's origin is
		// stopped and dropped back in at world position (0, 15, 0).
		if (m_timer > 3f) {
			for (int i = 0; i < draggableObjects.Length; i++) {
				if (Vector2.Distance (ELLEDEX.Constants.Vectors.Zero, draggableObjects [i].transform.localPosition) > 16f) {
					var rb = draggableObjects [i].GetComponent<Rigidbody2D> ();
					rb.velocity = ELLEDEX.Constants.Vectors.Zero;
					rb.angularVelocity = 0f;
					draggableObjects [i].transform.rotation = ELLEDEX.Constants.Quaternions.Identity;
					draggableObjects [i].transform.position = new Vector3 (0f, 15f, 0f);
				}
			}
			m_timer = 0f;
		}

		if (m_lastTappedObject) {
			m_tapTimer += Time.deltaTime;
			// Half a second after a tap, the object is hidden and reset to its idle loop. It is
			// then moved, either through its placer using random values of 5–90 and 10–70, or to a
			// random point within 4.5 units. Finally it scales up to 1.5 and every object accepts
			// touches again.
			if (m_tapTimer > 0.5f) {
				m_tapTimer = 0f;
				m_lastTappedObject.transform.localScale = ELLEDEX.Constants.Vectors.Zero;
				m_lastTappedObject.skeleton.AnimationState.SetAnimation (0, m_lastTappedObject.idleAnimation, true);

				m_placer = m_lastTappedObject.GetComponent<PlaceObjectInScreenSpace> ();
				if (m_placer) {
					m_placer.SetXPosition (DataManager.GetRandomRange (5, 90));
					m_placer.SetYPosition (DataManager.GetRandomRange (10, 70));
					m_placer.enabled = true;
					m_placer.UpdatePosition ();
				} else {
					m_lastTappedObject.transform.localPosition = Random.insideUnitCircle * 4.5f;
				}

				m_lastTappedObject.transform.DOScale (1.5f, 0.5f).SetEase (Ease.InOutSine);
				m_lastTappedObject = null;
				for (int i = 0; i < spineTapObjects.Length; i++) {
					spineTapObjects [i].allowTouch = true;
				}
			}
		}


		if (!isDragging) {
			for (int i = 0; i < draggableObjects.Length; i++) {
				if (draggableObjects [i].isDragging) {
					isDragging = true;
					m_draggingObject = draggableObjects [i];
					// While an object is dragged, its collider and rigidbody lose their shared
					// material. The collider's material is kept and put back on both when the drag
					// ends.
					physicMaterial = m_draggingObject.GetComponent<Collider2D> ().sharedMaterial;
					m_draggingObject.GetComponent<Collider2D> ().sharedMaterial = null;
					m_draggingObject.GetComponent<Rigidbody2D> ().sharedMaterial = null;
					break;
				} 
				else {
					isDragging = false;
				}
			}
		}

		if (!isDragging && m_lastDragging && m_draggingObject && physicMaterial != null) {
			m_draggingObject.GetComponent<Collider2D> ().sharedMaterial = physicMaterial;
			m_draggingObject.GetComponent<Rigidbody2D> ().sharedMaterial = physicMaterial;
		}
		m_lastDragging = isDragging;
	}
	private void OnDraggableObjectFinished(GameObject draggable, float velocityXScreen, float velocityYScreen){
        this.isDragging = false;

        // Subtracting the world point of the screen origin turns the pixel velocity into a
        // world-space delta without the camera's offset.
        Vector3 origin = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 screenpointVel = Camera.main.ScreenToWorldPoint(new Vector3(velocityXScreen, velocityYScreen,0));
        
        var velocity = screenpointVel - origin;

        var rb = draggable.GetComponent<Rigidbody2D>();
		if (rb == null) {
            rb = draggable.gameObject.AddComponent<Rigidbody2D>();
		}
            
        rb.velocity = velocity;
        rb.angularVelocity = Random.Range(300f, 800f);
	}

	void OnSpineTapped (LaunchAnimationOnTap laot, Vector3 worldPos)
	{
		// Taps are ignored while one is pending. Otherwise every tap object is locked until Update
		// finishes this one.
		if (laot.allowTouch == false)
			return;
		
		for (int i = 0; i < spineTapObjects.Length; i++) {
			spineTapObjects [i].allowTouch = false;
		}
		m_lastTappedObject = laot;
	}
}
