/*
 * Runs a connect-the-dots minigame over an ordered array of numbered points and draws the
 * connecting line with a LineRenderer. Init resets the state, fades the points in and starts
 * pulsing point 0. The touch callbacks then grow the line point by point in index order: a touch
 * on the next point tweens the line there, dragging over it snaps the line, and a touch on any
 * other point shakes its number. Once the last point is closed back to point 0, or the touch is
 * released on it, EndGame runs the ending fades. The next allowed touch plays a move-off
 * animation, asks the controller to reset and destroys this object. currentPointIndex,
 * m_allowTouch, inEndingConnected and inEndingAnimation are shared by every handler and decide
 * which branch runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using ELLEDEX;
using SVGImporter;
using DORVEVO;
using Object = UnityEngine.Object;
using DORVEVO.Manager;

namespace DORVEVO {
	[ExecuteInEditMode]
	public class ConnectPointsCreator : MonoBehaviour, ELLEDEX.Interfaces.ITouchLong {
		/// <summary>
		/// Picks the move-off played by AnimateFishAndReset; any value without its own case falls
		/// into the goRight branch through default.
		/// </summary>
		public enum AnimationType {
			goRight,
			goLeft,
			goTop,
			fallDown,
			scaleToZero,
			goTopRight,
		}

		//determines the nmber colors, add 9 new ones and choose custom colors;
		public Color[] numberColors = new Color[9];

		[Header("References")]
		public Transform movingTransform;
		//if there is no moving transform, then it will be this transform;
		public Transform pointsParent;
		/// <summary>
		/// Vertices up to currentPointIndex sit on connected points, and the later ones follow the
		/// finger; Init collapses them all onto points[0].
		/// </summary>
		public LineRenderer lineRenderer;
		public SVGAsset pointCircle = null;
		/// <summary>
		/// Handlers compare each point's index field with currentPointIndex, so that field has to
		/// equal the point's position in this array; numberColors is indexed the same way and needs
		/// at least as many entries.
		/// </summary>
		public ConnectionsPoint[] points;
		public SpriteConeMaskController shaderController;
		/// <summary>
		/// Written through the out parameter of PointTouched; while it is non-null, OnTouchBegan
		/// ignores new touches until it is cleared on touch end or after a wrong or autoplaced
		/// touch.
		/// </summary>
		public ConnectionsPoint selectedPoint;

		[Header("Params")]
		public DORVEVO.Constants.Layers.SortingLayer lineSortingLayer;
		public int lineSortingOrder;
		public int pointsSortingOrder = 1;
		public DORVEVO.Constants.Layers.SortingLayer pointsSortingLayer;
		public bool autoplaceToNextPoint = true;
		/// <summary>
		/// Not-clicked scales are applied in Init, and the target scales are applied by
		/// CancelPriorNumberBumps to every point connected so far.
		/// </summary>
		public float numberNotClickedScale = 0.5f;
		public float numberTargetScale = 1.0f;
		public float pointNotClickedScale = 1.0f;
		public float pointTargetScale = 1.0f;
		/// <summary>
		/// Written to each point's CircleCollider2D radius in Init, so it sets how far from a point
		/// a touch still counts as a hit.
		/// </summary>
		public float colliderPointsSize = 1.5f;

		[Header("End Animation")]
		public AnimationType endingAnimation = AnimationType.goRight;
		public float endAnimationTime = 5f;
		public float endAnimationDelay = 1f;
		public float animationTime = 2f;

		/// <summary>
		/// Authored scales of points[0], read in Init before they are overwritten; bumps and
		/// freshly connected points grow back to these.
		/// </summary>
		float m_numberFinishedScale = 1.0f;
		float m_pointFinishedScale = 1.0f;
		[Header("Read Only")]
		[SerializeField]
		public int currentPointIndex = 0;
		/// <summary>
		/// Set only when the ending fade completes; the first allowed touch afterwards starts the
		/// move-off.
		/// </summary>
		public bool inEndingAnimation = false;
		public bool movingLine = false;
		/// <summary>
		/// True while an autoplacement tween runs and from EndGame on; it makes the update and end
		/// handlers return early.
		/// </summary>
		public bool inEndingConnected = false;
		[SerializeField]
		FishAnimator m_fishAnimator = null;
		MinigameConnectionsController m_controller;
		/// <summary>
		/// Adds up deltaTime during a drag so the hit test in OnTouchUpdated runs only once it
		/// passes 0.2 seconds.
		/// </summary>
		float m_touchTickTimer = 0f;

		bool m_allowTouch = true;
		bool m_firstTouchEndgame = true;
		/// <summary>
		/// Set by any score change and consumed by the next OnTouchUpdated, which then ends the
		/// current long touch.
		/// </summary>
		bool m_starTouched = false;
		/// <summary>
		/// Set when a begin-touch autoplaces to the next point, so the next OnTouchUpdated is
		/// skipped once instead of pulling the line toward the finger.
		/// </summary>
		bool m_touchedNextPoint = false;

		void Start() {
			// Removed again in OnDestroy, but only in play mode.
			ScoreManager.OnScoreChanged += SetStarTouched;
		}

		public void Init() {
			//resetting the parameters in case ofplaying the minigame multiple times;
			this.m_allowTouch = true;
			this.inEndingAnimation = false;
			this.m_firstTouchEndgame = true;
			// -1 is what lets the first-point branch of OnTouchBegan match when point 0 is
			// touched.
			this.currentPointIndex = -1;

			// Under ExecuteInEditMode this also runs outside play mode, where only the flags above
			// are reset.
			if (!Application.isPlaying)
				return;
			//place it on (0,0,0)
			this.transform.position = ELLEDEX.Constants.Vectors.Zero;

			// The lines below use the result without a null check, so a
			// MinigameConnectionsController must be in the scene.
			this.m_controller = GameObject.FindObjectOfType<MinigameConnectionsController>();
			if (m_controller.SelectedNumberOutline) {
				this.m_controller.SelectedNumberOutline.gameObject.SetActive(true);
				m_controller.ResumeParticles();
			}

			// With default materials, SVG renderers get their material slots cleared and other
			// renderers get the controller's sprite material; this holds for the main renderer and
			// each secondary one.
			if (this.m_controller.useDefaultMaterials) {
				this.shaderController.usingDefaultMaterial = true;
				if (this.shaderController.rend.GetComponent<SVGRenderer>() != null) {
					this.shaderController.rend.GetComponent<SVGRenderer>().transparentMaterial = null;
					this.shaderController.rend.GetComponent<SVGRenderer>().opaqueMaterial = null;
				}
				else {
					this.shaderController.rend.material = this.m_controller.spritesDefaultMaterial;
				}
				for (int i = 0; i < this.shaderController.secondaryRenderers.Length; i++) {
					if (this.shaderController.secondaryRenderers[i].GetComponent<SVGRenderer>() != null) {
						this.shaderController.secondaryRenderers[i].GetComponent<SVGRenderer>().transparentMaterial = null;
						this.shaderController.secondaryRenderers[i].GetComponent<SVGRenderer>().opaqueMaterial = null;
					}
					else {
						this.shaderController.secondaryRenderers[i].material = this.m_controller.spritesDefaultMaterial;
					}
				}
			}
			else {
				this.shaderController.usingDefaultMaterial = false;
			}
			m_fishAnimator = GetComponentInChildren<FishAnimator>();
			if (m_fishAnimator != null) {
				m_fishAnimator.updateOnlyOnPlayerDistance = false;
				m_fishAnimator.allowMovement = false;
			}

			if (movingTransform == null) {
				movingTransform = transform;
			}

			lineRenderer.enabled = false;
			lineRenderer.sortingOrder = lineSortingOrder;
			lineRenderer.sortingLayerName = lineSortingLayer.ToString();

			// Putting every vertex on the first point means the line has zero length when it is
			// first enabled.
			for (int i = 0; i < lineRenderer.positionCount; i++) {
				lineRenderer.SetPosition(i, points[0].transform.position);
			}
			lineRenderer.loop = false;
			if (pointCircle) {
				for (int i = 0; i < points.Length; i++) {
					if (points[i].GetComponent<SVGRenderer>() != null) {
						points[i].GetComponent<SVGRenderer>().vectorGraphics = pointCircle;
					}
				}
			}
			// Fully transparent black; points and numbers start invisible, and the tween below
			// raises the alpha of this same captured variable.
			Color psoCol = ELLEDEX.Constants.Colors.Black;
			psoCol.a = 0;
			// Fetched again from the children, then set to zero alpha; EndingFishAnimationTweens
			// later raises it to 1.
			shaderController = transform.GetComponentInChildren<SpriteConeMaskController>();
			shaderController.SetAlpha(0f, true);

			for (int i = 0; i < points.Length; i++) {
				// The single-hit PointTouched overload accepts only layer 10.
				points[i].gameObject.layer = 10;// 10 = connect_point layer
				points[i].number.sortingLayerName = pointsSortingLayer.ToString();
				points[i].number.sortingOrder = pointsSortingOrder;

				//this makes the number not a child of the circle, so both can then be animated a little bit independently;
				points[i].number.transform.SetParent(points[i].transform.parent);

				points[i].GetComponent<SVGRenderer>().color = psoCol;
				// Must read point 0's scales in the first pass, before the lines below overwrite
				// them with the not-clicked scales.
				if (i.Equals(0)) {
					m_numberFinishedScale = points[0].number.transform.localScale.x;
					m_pointFinishedScale = points[0].transform.localScale.x;
				}

				points[i].number.transform.localScale = ELLEDEX.Constants.Vectors.One * numberNotClickedScale;
				points[i].transform.localScale = ELLEDEX.Constants.Vectors.One * pointNotClickedScale;

				points[i].number.color = psoCol;
				points[i].GetComponent<CircleCollider2D>().radius = colliderPointsSize;

			}

			//launch leantween to show num colors;
			LeanTween.value(0f, 1f, 1f).setEaseInOutSine().setEaseInOutSine().setDelay(0.3f).setOnUpdate((float value) => {
				psoCol.a = value;
				for (int i = 0; i < points.Length; i++) {
					points[i].number.color = psoCol;
					points[i].GetComponent<SVGRenderer>().color = psoCol;
				}
			}).setOnComplete(BumpFirstPoint);

			m_controller.StopTutorial();
		}

		void Update() {

		}

		/// <summary>
		/// Cancels the infinite ping-pong bumps together with every other tween on this object, its
		/// points and their numbers.
		/// </summary>
		void OnDestroy() {
			if (!Application.isPlaying)
				return;
			ScoreManager.OnScoreChanged -= SetStarTouched;
			// Cancels only the tweens of this shape, its points and their numbers; the next shape is
			// already running its own.
			LeanTween.cancel(gameObject);
			for (int i = 0; i < points.Length; i++) {
				LeanTween.cancel(points[i].gameObject);
				LeanTween.cancel(points[i].number.gameObject);
			}
		}

		public ConnectionsPoint GetCurrentPoint() {
			// The clamp maps -1 to points[0], and indexes past the end after EndGame to the last
			// point.
			return points[Mathf.Clamp(currentPointIndex, 0, points.Length - 1)];
		}
		public ConnectionsPoint GetNextPoint() {
			// Wraps to point 0 once the last point is connected, because the shape closes back on
			// its start.
			if (currentPointIndex >= points.Length - 1) {
				return points[0];
			}
			return points[currentPointIndex + 1];
		}

		void BumpFirstPoint() {
			StartPointBump(0);
			// Clears any score change that came in during the fade-in, so it can't cut short the
			// first drag.
			m_starTouched = false;
		}

		/// <summary>
		/// Moves the index past the last point, closes the loop by tweening the last vertex onto
		/// vertex 0 over 1 s, and then starts the ending fades.
		/// </summary>
		void EndGame() {
			this.inEndingConnected = true;
			this.currentPointIndex++;

			if (m_fishAnimator) {
				m_fishAnimator.allowMovement = true;
			}
			SoundManager.PlaySound(m_controller.soundCorrect, false);
			SoundManager.PlaySoundWithDelay(m_controller.soundEnding, 1.25f, true, false);
			if (m_controller == null) {
				m_controller = GameObject.FindObjectOfType<MinigameConnectionsController>();
			}
			m_controller.TweenBackground(true);
			m_controller.SetOutlinePosition(points[0].transform.position);
			m_controller.SetOutlineColor(this.numberColors[0], true);
			LeanTween.value(gameObject, lineRenderer.GetPosition(this.lineRenderer.positionCount - 1), lineRenderer.GetPosition(0), 1f).setEaseInOutSine().setOnUpdate((Vector3 pos) => {
				this.lineRenderer.SetPosition(this.lineRenderer.positionCount - 1, pos);
			}).setOnComplete(EndingFishAnimationTweens);
			m_controller.ClearAndPauseParticles();
		}

		/// <summary>
		/// With delay 1 and time 5, the shader alpha rises to 1 after 1 s over 5 s and the outline
		/// fades out alongside it. Touch and coins come back at (1 + 5) / 3 * 2 = 4 s. The line and
		/// points fade from 1 + 5/3 ≈ 2.67 s over 1 s. The alpha is written into numberColors
		/// itself, so those entries end at zero.
		/// </summary>
		void EndingFishAnimationTweens() {
			this.shaderController.AnimateAlpha(1f, endAnimationTime, endAnimationDelay);

			Tween.LaunchAlpha(this.m_controller.SelectedNumberOutline.gameObject, 0f, endAnimationTime, null).setDelay(endAnimationDelay).setEaseInOutSine();
			StartCoroutine(AllowTouchAfterTimeAndSpawnCoins((endAnimationDelay + endAnimationTime) / 3 * 2));
			Color startCol = this.lineRenderer.startColor;
			Color endCol = this.lineRenderer.endColor;
			LeanTween.value(1f, 0f, 1f).setEaseInOutSine().setDelay(endAnimationDelay + endAnimationTime / 3).setOnUpdate((float value) => {
				startCol.a = value;
				endCol.a = value;
				this.lineRenderer.startColor = startCol;
				this.lineRenderer.endColor = endCol;
				for (int i = 0; i < this.points.Length; i++) {
					numberColors[i].a = value;
					this.points[i].number.color = numberColors[i];
					this.points[i].GetComponent<SVGRenderer>().color = numberColors[i];
				}
			}).setOnComplete(
				() => {
					this.inEndingAnimation = true;
				}
			);
		}
		/// <summary>
		/// The tween on LeanTween's absolute position targets (x = 40, y = 40, y = -40) carries the
		/// ResetGame callback. The spin and shrink tweens run alongside it over the same fixed 2 s,
		/// not endAnimationTime.
		/// </summary>
		void AnimateFishAndReset() {
			float time = 2f;
			SoundManager.PlaySound(this.m_controller.soundFinalTween, false);

			switch (endingAnimation) {
				case AnimationType.goRight:
				default: {
				LeanTween.moveX(movingTransform.gameObject, 40, time).setEaseInSine().setOnComplete(ResetGame);
				break;
			}
				case AnimationType.goLeft: {
				LeanTween.moveX(movingTransform.gameObject, -40, time).setEaseInSine().setOnComplete(ResetGame);
				break;
			}
				case AnimationType.goTopRight: {
				LeanTween.move(movingTransform.gameObject, ELLEDEX.Constants.Vectors.One2D * 40f, time).setEaseInSine().setOnComplete(ResetGame);
				break;
				}
				case AnimationType.goTop: {
				LeanTween.moveY(movingTransform.gameObject, 40, time).setEaseInSine().setOnComplete(ResetGame);
				break;
			}
				case AnimationType.fallDown: {
				LeanTween.rotateAround(movingTransform.gameObject, Vector3.forward, -360, time).setEaseInOutSine();
				LeanTween.scale(movingTransform.gameObject, movingTransform.localScale * 0.25f, time).setEaseInOutSine();
				LeanTween.moveY(movingTransform.gameObject, -40, time).setEaseInBack().setOnComplete(ResetGame);
				break;
			}
				case AnimationType.scaleToZero: {
				LeanTween.rotateAround(movingTransform.gameObject, Vector3.forward, 360, time).setEaseInOutSine();
				LeanTween.scale(movingTransform.gameObject, ELLEDEX.Constants.Vectors.Zero, time).setEaseInOutSine().setOnComplete(ResetGame);
				break;
			}
			}//end switch
		}

		/// <summary>
		/// Runs from EndingFishAnimationTweens, so the touch that starts the move-off can only come
		/// after this delay.
		/// </summary>
		IEnumerator AllowTouchAfterTimeAndSpawnCoins(float time) {
			yield return new WaitForSeconds(time);
			this.m_allowTouch = true;
			m_controller.SpawnRewardCoins();
		}

		/// <summary>
		/// The 3 s delay on Destroy lets the move-off finish first; destruction then runs
		/// OnDestroy, which cancels this shape's tweens.
		/// </summary>
		void ResetGame() {
			//singleton pattern to get the parent minigame object
			if (!this.m_controller) {
				this.m_controller = GameObject.FindObjectOfType<MinigameConnectionsController>();
			}

			if (this.m_controller) {
				this.m_controller.ResetGame();
			}
			//remove our own GO
			Destroy(this.gameObject, 3f);


		}

		/// <summary>
		/// Accepts only layer-10 hits that lie within 100 units of the collider's centre. It
		/// returns the first point whose transform is the hit transform, and false when no point
		/// matches.
		/// </summary>
		bool PointTouched(RaycastHit2D hit, out ConnectionsPoint selectedPoint) {
			float minHit = 100;
			selectedPoint = null;
			if (hit.transform != null) {
				if (hit.transform.gameObject.layer.Equals(10) && minHit > Vector3.Distance(hit.point, hit.transform.position)) {//hardcoded number connect point;
					minHit = Vector3.Distance(hit.point, hit.transform.position);
					for (int j = 0; j < this.points.Length; j++) {
						if (this.points[j].transform.Equals(hit.transform)) {
							selectedPoint = this.points[j];
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Has no layer check and returns on the first matching hit that is closer than every
		/// earlier hit checked. A closer non-point hit lowers minHit, so a later point hit can be
		/// rejected, and the result isn't always the nearest point.
		/// </summary>
		bool PointTouched(RaycastHit2D[] hits, out ConnectionsPoint selectedPoint) {
			float minHit = 100;
			selectedPoint = null;
			for (int i = 0; i < hits.Length; i++) {
				RaycastHit2D hit = hits[i];
				if (hit.transform != null) {
					if (minHit > Vector3.Distance(hit.point, hit.transform.position)) {
						minHit = Vector3.Distance(hit.point, hit.transform.position);
						for (int j = 0; j < this.points.Length; j++) {
							if (this.points[j].transform.Equals(hit.transform)) {
								selectedPoint = this.points[j];
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Grows the point to 1.2x over 0.245 s and the number to its finished scale over 0.25 s.
		/// It then ping-pongs both at 0.9x forever (-1 loops) and gives them their numberColors
		/// colour. Only CancelPriorNumberBumps or OnDestroy stops the loops.
		/// </summary>
		void StartPointBump(int index) {
			LeanTween.scale(points[index].gameObject, points[index].transform.localScale * 1.2f, 0.245f);
			LeanTween.scale(points[index].number.gameObject, ELLEDEX.Constants.Vectors.One * m_numberFinishedScale, 0.25f).setOnComplete(
				() => {
					LeanTween.scale(points[index].number.gameObject, points[index].number.transform.localScale * 0.90f, 0.25f).setEaseInOutSine().setLoopPingPong(-1);
					LeanTween.scale(points[index].gameObject, points[index].transform.localScale * 0.90f, 0.25f).setEaseInOutSine().setLoopPingPong(-1);
				}
			);

			points[index].number.color = numberColors[index];
			points[index].GetComponent<SVGRenderer>().color = numberColors[index];
		}

		/// <summary>
		/// Stops the bumps and sets the target scales for points 0 through currentPointIndex; at -1
		/// it does nothing.
		/// </summary>
		void CancelPriorNumberBumps() {
			for (int i = 0; i <= this.currentPointIndex; i++) {
				LeanTween.cancel(this.points[i].gameObject);
				LeanTween.cancel(this.points[i].number.gameObject);
				this.points[i].number.transform.localScale = ELLEDEX.Constants.Vectors.One * numberTargetScale;
				this.points[i].gameObject.transform.localScale = ELLEDEX.Constants.Vectors.One * pointTargetScale;
			}
		}

		/// <summary>
		/// Completion callback of the autoplacement tween, which re-opens touch handling.
		/// </summary>
		void AfterAutoplacementCallback() {
			this.m_allowTouch = true;
			this.inEndingConnected = false;
			// Reaching the last point through autoplacement ends the game here, after the line has
			// finished moving; EndGame shuts touches out again.
			if (currentPointIndex >= this.points.Length - 1) {
				this.EndGame();
			}
		}

		/// <summary>
		/// currPointTemp keeps the index from before the increment on the last line, which runs at
		/// once; the update lambda reads the new index. From index 2, the tween runs from points[2]
		/// to points[3], moves vertices 3 onward and leaves the index at 3.
		/// </summary>
		void AutoplaceToNextPoint(Vector3 worldPos, float time) {

			int currPointTemp = this.currentPointIndex;
			if (currentPointIndex >= this.points.Length - 1) {
				CancelPriorNumberBumps();

				EndGame();
			}
			else {
				m_controller.StopTutorial();
				this.inEndingConnected = true;
				this.m_allowTouch = false;
				LeanTween.value(gameObject, this.points[currPointTemp].transform.position, this.points[currPointTemp + 1].transform.position, time).setEaseInOutSine().setOnUpdate((Vector3 pos) => {
					for (int i = currentPointIndex; i < this.lineRenderer.positionCount; i++) {
						this.lineRenderer.SetPosition(i, pos);
					}
				}).setOnComplete(AfterAutoplacementCallback);
				this.currentPointIndex++;
			}
		}

		/// <summary>
		/// Each frame end it moves toward the point with SmoothDamp (0.5 s smooth time) until it is
		/// within 0.05 units, and then snaps exactly onto the point.
		/// </summary>
		IEnumerator TweenLineRendToPosition(int index, Vector3 worldPos, Vector3 pointPos) {
			WaitForEndOfFrame wfef = new WaitForEndOfFrame();

			worldPos.z = 0;
			pointPos.z = 0;
			Vector3 currentPos = worldPos;
			float distance = Vector3.Distance(currentPos, pointPos);
			Vector3 velocity = new Vector3();
			float smoothTime = 0.5f;
			while (distance > 0.05f) {
				lineRenderer.SetPosition(index, currentPos);
				currentPos = Vector3.SmoothDamp(currentPos, pointPos, ref velocity, smoothTime);
				distance = Vector3.Distance(currentPos, pointPos);
				yield return wfef;
			}
			lineRenderer.SetPosition(index, pointPos);
		}




		/// <summary>
		/// The score value isn't used; any change sets the flag.
		/// </summary>
		void SetStarTouched(int score) {
			this.m_starTouched = true;
		}

		/// <summary>
		/// Branches in order: touch blocked, first touch of the ending, busy, and a hit test on the
		/// touched point. Ignored touches are ended, so the long-touch updates stop.
		/// </summary>
		public void OnTouchBegan(Vector3 worldPos) {
			if (!m_allowTouch) {
				Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
				return;
			}
			if (inEndingAnimation && m_firstTouchEndgame) {
				AnimateFishAndReset();
				this.m_allowTouch = false;
				m_firstTouchEndgame = false;
				Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
			}
			else if (this.selectedPoint != null || inEndingConnected) {
				//nada;
				return;
			}
			else {
				RaycastHit2D hit = ELLEDEX.Functions.Touch.OverlapTouch(worldPos);
				//find out what point it touched;
				if (PointTouched(hit, out selectedPoint)) {
					//active line rend so it can go forward.
					if (selectedPoint.index.Equals(0) || selectedPoint.index.Equals(1)) {
						this.lineRenderer.enabled = true;
					}

					m_controller.ClearAndPauseParticles();
					lineRenderer.SetPosition(0, points[0].transform.position);
					//play sfx:
					//if first point
					if (selectedPoint.index.Equals(0) && currentPointIndex.Equals(-1)) {
						movingLine = true;
						m_controller.StopTutorial();
						SoundManager.PlaySound(m_controller.soundCorrect);
						currentPointIndex++;
						CancelPriorNumberBumps();
						if (m_controller.SelectedNumberOutline) {
							this.m_controller.SelectedNumberOutline.gameObject.SetActive(true);
							m_controller.SetOutlineColor(this.numberColors[currentPointIndex], true);
							m_controller.SetOutlinePosition(selectedPoint.transform.position);
						}
						if (currentPointIndex < this.points.Length - 1) {
							StartPointBump(1);
						}
					}
					else if (selectedPoint.index.Equals(currentPointIndex)) {
						m_controller.StopTutorial();
						movingLine = true;
						SoundManager.PlaySound(m_controller.soundCorrect);
						CancelPriorNumberBumps();
						if (currentPointIndex < this.points.Length - 1) {
							StartPointBump(currentPointIndex + 1);
						}
					}
					else if (selectedPoint.index.Equals(currentPointIndex + 1)) {
						m_controller.StopTutorial();
						this.m_touchedNextPoint = true;
						//if next number play sfx
						SoundManager.PlaySound(m_controller.soundCorrect);
						AutoplaceToNextPoint(worldPos, 0.75f);
						if (m_controller.SelectedNumberOutline) {
							m_controller.SetOutlinePosition(selectedPoint.transform.position);
							m_controller.SetOutlineColor(this.numberColors[currentPointIndex], true);
						}
						this.selectedPoint = null;
						Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();

						CancelPriorNumberBumps();
						if (currentPointIndex < this.points.Length - 1) {
							this.StartPointBump(currentPointIndex + 1);
						}
					}
					else if (!selectedPoint.index.Equals(currentPointIndex) && m_allowTouch) {
						m_allowTouch = false;
						Tween.LaunchRotationZ(selectedPoint.number.gameObject, 15f, 0.05f, () => {
							if (currentPointIndex <= points.Length) {
								m_allowTouch = true;
							}
						}).setEaseInOutSine().setLoopPingPong(4);
						SoundManager.PlaySound(m_controller.soundIncorrect);
						this.selectedPoint = null;
						Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
					}

				}
				else {
					Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
				}
			}
		}

		/// <summary>
		/// Vertices after the current point follow the finger on every call; hit tests are
		/// throttled by m_touchTickTimer.
		/// </summary>
		public void OnTouchUpdated(Vector3 worldPos) {
			if (this.inEndingAnimation || this.inEndingConnected) {
				return;//do nothing;
			}
			Vector3 lineRendPos = worldPos;
			lineRendPos.z = 0f;

			//handle the star touch here, 
			//everytime a star is grabbed it sets this variable to true,
			//which forces end of touch to at least the next touch update.
			if (this.m_starTouched) {
				Debug.Log("star touched, reseting touch");
				this.m_starTouched = false;
				Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
				return;
			}

			//useful for autocatch check;
			//touched next point and we are on touch update, we ignore this move at this moment so we don't get a weird turn.
			if (m_touchedNextPoint) {
				m_touchedNextPoint = false;
				return;
			}
			this.m_touchTickTimer += Time.deltaTime;
			for (int i = currentPointIndex + 1; i < this.lineRenderer.positionCount; i++) {
				this.lineRenderer.SetPosition(i, lineRendPos);
			}

			//do a tick rate for raycast physics, since these are notr really.
			if (this.m_touchTickTimer > 0.2f) {
				int indexTemp = currentPointIndex;
				// With a zero direction the cast only tests a 0.5-radius circle at the finger.
				RaycastHit2D hit = Physics2D.CircleCast(worldPos, 0.5f, Vector2.zero, 10f);
				// Connects only when the finger is over the point right after the current one.
				bool hasConnected = PointTouched(hit, out selectedPoint) && selectedPoint.index.Equals(indexTemp + 1);
				if (hasConnected) {
					//play sound connected 
					SoundManager.PlaySound(m_controller.soundCorrect);
					Debug.Log("Connected two points!");
					currentPointIndex++;
					Vector3 startPosition = worldPos;
					startPosition.z = 0;
					Vector3 pointPos = selectedPoint.transform.position;
					pointPos.z = 0;
					//assures the tween;
					
					StartCoroutine(
						this.TweenLineRendToPosition(currentPointIndex, startPosition, pointPos)
					);
					if (m_controller.SelectedNumberOutline) {
						m_controller.SetOutlinePosition(points[currentPointIndex].transform.position);
						m_controller.SetOutlineColor(this.numberColors[currentPointIndex], true);
						m_controller.ClearAndPauseParticles();
					}
					CancelPriorNumberBumps();
					// Once the last point is reached, point 0 pulses as the closing target.
					if (currentPointIndex < this.points.Length - 1) {
						StartPointBump(currentPointIndex + 1);
					}
					else {
						StartPointBump(0);
					}
					LeanTween.scale(selectedPoint.number.gameObject, ELLEDEX.Constants.Vectors.One * m_numberFinishedScale, 0.25f).setEaseInOutSine();
					LeanTween.scale(selectedPoint.gameObject, ELLEDEX.Constants.Vectors.One * m_pointFinishedScale, 0.5f).setDelay(0.25f).setEaseInOutSine();
				}
				else if (currentPointIndex.Equals(points.Length - 1)) {
					hasConnected = PointTouched(hit, out selectedPoint) && selectedPoint.index.Equals(0);
					if (hasConnected) {
						this.m_allowTouch = false;
						EndGame();
						Singleton<ELLEDEX.TouchManager>.Instance.ForceEndLongTouch();
					}
				}
				// The timer resets after each test whether or not anything was hit.
				m_touchTickTimer = 0;
			}//end tick rate
		}

		/// <summary>
		/// Mid-game, the free end of the line snaps back to the current point. At the last point,
		/// letting go ends the game: with 5 points the index goes from 4 to 5 here and to 6 in
		/// EndGame, which GetCurrentPoint clamps.
		/// </summary>
		public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen) {
			if (this.inEndingAnimation || !this.m_allowTouch || this.inEndingConnected) {
				return;
			}
			this.movingLine = false;
			// This range leaves out -1 (no point yet) and the last point, which is handled below.
			if (currentPointIndex >= 0 && currentPointIndex < points.Length - 1) {
				for (int i = currentPointIndex; i < this.lineRenderer.positionCount; i++) {
					this.lineRenderer.SetPosition(i, points[currentPointIndex].transform.position);
				}
				m_controller.ResumeParticles();
			}

			if (!inEndingAnimation && currentPointIndex == this.points.Length - 1) {
				Debug.Log(currentPointIndex);
				this.currentPointIndex++;
				Debug.Log("touch ended last one");
				EndGame();
			}

			this.selectedPoint = null;
		}

	}

}
