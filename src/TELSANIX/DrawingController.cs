/*
 * Runs the drawing screen. It loads the selected picture's outline and saved drawing, then turns
 * touches inside the drawing zone into pooled line strokes or pooled sprite stamps under
 * drawingsParent, with undo, clear and an ending sequence. Touches arrive through ITouchLong:
 * OnTouchBegan starts a stroke only on the drawing zone collider, OnTouchUpdated extends it and
 * OnTouchEnded drops the reference. Selectors call SetBrushSelector and SetColorSelector, and
 * Update compares the result with the last-seen values to move the on-screen feedback. Each stroke
 * gets a higher sort order than the one before, so newer strokes draw on top.
 */
using ELLEDEX;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using UnityPooler;
using CC.Functions;
using ELLEDEX.Functions;
using MM.Interfaces;

namespace TELSANIX
{
	public class DrawingController : Singleton<DrawingController>, ITouchLong 
	{
		[Header ("References")]
		public SVGImporter.SVGRenderer outlineSVGRenderer;
		/// <summary>
		/// Fetched from the outline renderer in Start when left empty.
		/// </summary>
		public ScaleObjectInScreenSpace outlineSVGScaler;
		public SpriteRenderer savedDrawingSprite;
		/// <summary>
		/// A stroke starts only when Physics2D.OverlapPoint at the touch returns this collider.
		/// </summary>
		public BoxCollider2D drawingZoneCollider2D;
		/// <summary>
		/// Each child is one undo step: either a single pooled line or a parent object holding one
		/// stroke's pooled sprites.
		/// </summary>
		public Transform drawingsParent;
		public ScreenshotController screenshotController;
		public CanvasGroup mainCanvas;
		public Button resetButton;
		public Button undoButton;
		public Button endingButton;
		public RectTransform frontOfToolsRectTransform;
        public RectTransform[] bottomMenus;

        [Header("Brushes")]
		public DrawingsPatternSelector selectedEraser;
		public DrawingsPatternSelector selectedTampon;
		public DrawingsPatternSelector selectedPattern;

		/// <summary>
		/// Start selects brushes[0], so at least one entry is expected.
		/// </summary>
		public DrawingBrushSelector[] brushes;

		public Transform colorsParent;
		public RectTransform selectedColorFeedback;
		/// <summary>
		/// Rebuilt in Start from colorsParent's children when autoAssignColors is on and
		/// colorsParent is set.
		/// </summary>
		public DrawingColorSelector[] colors;

		[Header("Ending")]
		public CanvasGroup flashCanvas;
		public CanvasGroup[] canvasToHideOnEnding;
		public SkeletonAnimation rabbitAnimation;
		[SpineAnimation("","rabbitAnimation")]
		public string rabbitJumpAnimationString;
		[SpineAnimation("","rabbitAnimation")]
		public string rabbitPaintAnimationString;
		public SkeletonAnimation turtleAnimation;
		[SpineAnimation("","turtleAnimation")]
		public string turtleEndingAnimationString;
		[SpineAnimation("","turtleAnimation")]
		public string turtleEndingLoopAnimationString;
		[SpineAnimation("","turtleAnimation")]
		public string turtleEndingFinalAnimationString;
		public Transform camEndingPos;

		/// <summary>
		/// Set by the selectors through SetBrushSelector and SetColorSelector. Update compares
		/// these with the last-seen values below.
		/// </summary>
		public DrawingBrushSelector selectedBrush;
		public DrawingColorSelector selectedColor;
        public RectTransform selectedBottomMenu;
        
        [SerializeField]
        private bool m_drawing = false;

        private LineRenderer m_currentLine;

        private DrawingBrushSelector m_lastSelectedBrush = null;
        private DrawingColorSelector m_lastSelectedColor = null;
        
        [Header("Colors")]
        public bool autoAssignColors = true;
        public UnityEngine.UI.Image m_selectedColorImage;
        private Color m_lineStartColor;
        private Color m_lineEndColor;
        
        [Header("Read Only")]
        public float minDistanceToDrawPoint = 0.15f;
        public float bezierScale = 0.3f;
        /// <summary>
        /// New parent object for each stamp stroke, created in StartDrawing.
        /// </summary>
        private GameObject m_instantiationParent;
        
        /// <summary>
        /// Most recent stamp; UpdateDrawing measures the stamp spacing from its position.
        /// </summary>
        private SpriteRenderer m_lastObjectRenderer;

        private PoolerPopulateObject m_linesPooler;
        private PoolerPopulateObject m_spritesPooler;

        /// <summary>
        /// Incremented at every stroke start and used as the sortingOrder, so each stroke renders
        /// above earlier ones; Start resets it to 5.
        /// </summary>
        private int m_currentDrawOrder = 5;

        /// <summary>
        /// Cleared by PlayEndingAnimation and never set back to true in this class, so painting
        /// stays off after the ending.
        /// </summary>
        private bool m_allowPainting = true;

        public float camEndingSize = 16f;

        public float tweenTime = 2f;

        /// <summary>
        /// Raw stroke points, used as control points for the Bezier fit.
        /// </summary>
        private List<Vector3> points = new List<Vector3>();
        private static List<Vector3> bezierPoints;

        /// <summary>
        /// Colour captured at stroke start.
        /// </summary>
        private Color m_currentColor;

        private void Start()
        {
            GameManagerAppDrawing.Instance.CreateDrawingSavedSprite();

            // Outline and saved-sprite setup runs only when a drawing is selected.
            if (GameManagerAppDrawing.Instance.SelectedDrawing != null)
            {
                savedDrawingSprite.sprite = GameManagerAppDrawing.Instance.SelectedDrawing.savedDrawingSprite;
                // The saved drawing is hidden when the drawing has no saved sprite yet.
                savedDrawingSprite.gameObject.SetActive(savedDrawingSprite.sprite != null);

                if (outlineSVGRenderer && GameManagerAppDrawing.Instance.SelectedDrawing.svgAsset != null)
                {
                    outlineSVGRenderer.vectorGraphics = GameManagerAppDrawing.Instance.SelectedDrawing.svgAsset;
                }

                if (!outlineSVGScaler && outlineSVGRenderer)
                {
                    outlineSVGScaler = outlineSVGRenderer.GetComponent<ScaleObjectInScreenSpace>();
                }

                if (outlineSVGScaler)
                {
                    // Scales along one axis only: height when the drawing is marked vertical,
                    // otherwise width.
                    outlineSVGScaler.scaleX = !GameManagerAppDrawing.Instance.SelectedDrawing.scaleIsVertical;
                    outlineSVGScaler.scaleY = GameManagerAppDrawing.Instance.SelectedDrawing.scaleIsVertical;
                    outlineSVGScaler.enabled = true;
                    outlineSVGScaler.UpdateScale();

                    if (!GameManagerAppDrawing.Instance.SelectedDrawing.scaleIsVertical)
                    {
                        // Outlines scaled by width get a further aspect-ratio check a few frames
                        // later.
                        StartCoroutine(CorrectScaleForIphoneX());
                    }
                }
            }

            TouchManager.AddTouchListener(this);
            m_selectedColorImage = selectedColorFeedback.GetComponent<UnityEngine.UI.Image>();

            //SETUP POOLERS
            m_linesPooler = new GameObject("Lines_Pooler").AddComponent<PoolerPopulateObject>();
            m_linesPooler.transform.SetParent(transform);
            // Builds a template object with a LineRenderer as the pool prefab and pre-fills 10
            // copies; the sprite pool below does the same with 25 SpriteRenderers.
            PoolableGameObject poolable = new GameObject("line_poolable").AddComponent<PoolableGameObject>();
            poolable.gameObject.AddComponent<LineRenderer>();
            m_linesPooler.prefab = poolable.gameObject;
            m_linesPooler.numberToPopulate = 10;
            GameObjectPool.PopulatePool(m_linesPooler.prefab, m_linesPooler.numberToPopulate);

            m_spritesPooler = new GameObject("Sprites_Pooler").AddComponent<PoolerPopulateObject>();
            m_spritesPooler.transform.SetParent(transform);
            poolable = new GameObject("sprite_poolable").AddComponent<PoolableGameObject>();
            poolable.gameObject.AddComponent<SpriteRenderer>();
            m_spritesPooler.prefab = poolable.gameObject;
            m_spritesPooler.numberToPopulate = 25;
            GameObjectPool.PopulatePool(m_spritesPooler.prefab, m_spritesPooler.numberToPopulate);

            //END POOLERS SETUP

            for (int i = 0; i < brushes.Length; i++)
            {
                // Null slots are skipped.
                if (brushes[i] != null)
                {
                    brushes[i].Init(this);
                }
            }

            //if the colors are going to be assigned from the predefined colors in the menu, this code will populate them, otherwise we use the colors in the Inspector
            if (autoAssignColors && colorsParent != null)
            {
                // Each child of colorsParent becomes a colour entry bound to that child's Button,
                // with assignColorFromImageColor set.
                colors = new DrawingColorSelector[colorsParent.childCount];
                for (int i = 0; i < colorsParent.childCount; i++)
                {
                    colors[i] = new DrawingColorSelector();
                    colors[i].button = colorsParent.GetChild(i).GetComponent<Button>();
                    colors[i].assignColorFromImageColor = true;
                }
            }

            for (int i = 0; i < colors.Length; i++)
            {
                if (colors[i] != null)
                {
                    colors[i].Init(this);
                }
            }
            //Select middle color by default
            selectedColor = colors[System.Convert.ToInt32(colors.Length / 2f)];
            // The default index is Convert.ToInt32(Length / 2f), which rounds halves to even: 7
            // colours give 3.5, so index 4; 5 colours give 2.5, so index 2.
            selectedColor.SelectColor();
            MoveSelectedColorFeedback();
            // Seeding the last-seen colour keeps Update from treating the start-up selection as a
            // change.
            m_lastSelectedColor = selectedColor;

            if (endingButton)
            {
                endingButton.onClick.AddListener(PlayEndingAnimation);
            }

            if (undoButton)
            {
                undoButton.onClick.AddListener(Undo);
            }

            if (resetButton)
            {
                resetButton.onClick.AddListener(DeletePainting);
            }

            // The ending UI returns to its starting state: the flash is hidden and the canvases
            // that the ending fades out are visible.
            flashCanvas.alpha = 0;
            flashCanvas.gameObject.SetActive(false);
            for (int i = 0; i < canvasToHideOnEnding.Length; i++)
            {
                canvasToHideOnEnding[i].alpha = 1;
                canvasToHideOnEnding[i].gameObject.SetActive(true);
            }

            m_currentDrawOrder = 5;

            // Each pattern selector that is assigned gets its Select call.
            if (selectedEraser != null)
            {
				selectedEraser.Select();
            }

			if (selectedTampon != null)
			{
				selectedTampon.Select();
			}

            if (selectedPattern != null)
            {
                selectedPattern.Select();
            }

            selectedBrush = brushes[0];
			selectedBrush.SelectBrush();
            // Seeded for the same reason as the colour above.
            m_lastSelectedBrush = selectedBrush;
        }
        
        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// A brush change takes priority: if the brush and the colour both change in one frame, the
        /// colour feedback moves on a later frame. Brushes are compared by brushName and colours by
        /// colour value, so two entries with equal names or equal colours count as unchanged.
        /// </summary>
        private void Update()
        {
            //if a brush changed, then disable old brush feedback
            if (m_lastSelectedBrush != null && selectedBrush.brushName != m_lastSelectedBrush.brushName)
            {
                HideLastSelectedBrush();
                m_lastSelectedBrush = selectedBrush;
            }
            else if (m_lastSelectedColor != null && selectedColor.color != m_lastSelectedColor.color)
            {
                MoveSelectedColorFeedback();
                m_lastSelectedColor = selectedColor;
            }           
        }

        /// <summary>
        /// Waits three frames, then shrinks the outline to 80% when the aspect ratio is at least 2.
        /// </summary>
        IEnumerator CorrectScaleForIphoneX()
        {
            yield return null;
            yield return null;
            yield return null;
            if (ScreenInfo.GetAspectRatio() >= 2)
            {
                outlineSVGScaler.transform.localScale *= 0.8f;
            }
        }

        private void StartDrawing(Vector3 worldPos)
        {
            if (m_currentLine != null)
            {
                // Reports a stroke that EndDrawing did not clear.
                Debug.LogError("started drawing without cleaning line!");
            }
            points.Clear();
            // Puts every stroke in the z = 0 plane.
            worldPos.z = 0;
            m_currentColor = selectedColor.color;
            m_currentDrawOrder++;
            if (selectedBrush.brushType == DrawingBrushSelector.BrushType.InstantiationBrush
                || selectedBrush.brushType == DrawingBrushSelector.BrushType.Tampon)
            {
				// Stamp strokes group their sprites under a new parent placed last under
				// drawingsParent, so Undo removes the whole stroke at once.
				m_instantiationParent = new GameObject("instantiation_" + selectedBrush.brushName + "_" + m_currentDrawOrder.ToString());
				m_instantiationParent.transform.SetParent(drawingsParent);
                m_instantiationParent.transform.SetAsLastSibling();

                AddObjectInstance(worldPos);
            }
            else
            {
                AddLine(worldPos);
            }
        }

        /// <summary>
        /// Distances use Vector2.Distance and ignore z. With a spacing of 0.15, a move of 0.1 from
        /// the last stamp or line point is ignored and a move of 0.2 adds a point.
        /// </summary>
        private void UpdateDrawing(Vector3 worldPos)
        {
            

            //go beyond min distance if instantiating a object
            if (selectedBrush.brushType == DrawingBrushSelector.BrushType.InstantiationBrush
				|| selectedBrush.brushType == DrawingBrushSelector.BrushType.Tampon)
            {
                if (Vector2.Distance(worldPos, m_lastObjectRenderer.transform.position) < minDistanceToDrawPoint)
                {
                    return;
                }
            }

            //if drawing normal lines, continue to draw if point is beyond distance
            if (selectedBrush.brushType != DrawingBrushSelector.BrushType.InstantiationBrush
				&& selectedBrush.brushType != DrawingBrushSelector.BrushType.Tampon)
            {
                // For lines the distance is measured from the last rendered position, which after
                // Bezier smoothing is the last point of the fitted curve.
                if (m_currentLine == null || Vector2.Distance(worldPos, m_currentLine.GetPosition(m_currentLine.positionCount - 1)) < minDistanceToDrawPoint)
                {
                    return;
                }
            }

            worldPos.z = 0;

            if (selectedBrush.brushType == DrawingBrushSelector.BrushType.InstantiationBrush
				|| selectedBrush.brushType == DrawingBrushSelector.BrushType.Tampon)
            {
                AddObjectInstance(worldPos);
            }
            else
            {
                // The raw point goes into both the line and points. With Bezier on, the line's
                // positions are then replaced by a new fit over all raw points, so each update
                // costs more as the stroke grows.
                m_currentLine.positionCount++;
                points.Add(worldPos);
                m_currentLine.SetPosition(m_currentLine.positionCount - 1, worldPos);

                if (selectedBrush.useBezier)
                {
                    BezierPath path = new BezierPath();
                    path.Interpolate(points, bezierScale);
                    bezierPoints = path.GetDrawingPoints2();

                    m_currentLine.positionCount = bezierPoints.Count;
                    m_currentLine.SetPositions(bezierPoints.ToArray());
                }
            }
        }

        /// <summary>
        /// Only drops the references; the finished line stays in the scene.
        /// </summary>
        private void EndDrawing()
        {
            m_currentLine = null;
            points.Clear();
        }

        /// <summary>
        /// Removes the newest child of drawingsParent. A stamp group returns its sprites to the
        /// pool from last to first and is then destroyed; a lone pooled line is returned to the
        /// pool. A stamp group with no sprites, which is left when the brush had no template, has
        /// no PoolableGameObject, so it is logged and destroyed.
        /// </summary>
        private void Undo()
        {
            if (drawingsParent.childCount > 0)
            {
                if (drawingsParent.GetChild(drawingsParent.childCount - 1).childCount > 0)
                {
                    for (int i = drawingsParent.GetChild(drawingsParent.childCount - 1).childCount - 1; i >= 0; i--)
                    {
                        GameObjectPool.Release(drawingsParent.GetChild(drawingsParent.childCount - 1).GetChild(i).gameObject);
                    }
                    Destroy(drawingsParent.GetChild(drawingsParent.childCount - 1).gameObject);
                }
                else
                {
                    if (drawingsParent.GetChild(drawingsParent.childCount - 1).GetComponent<PoolableGameObject>() != null)
                    {
                        GameObjectPool.Release(drawingsParent.GetChild(drawingsParent.childCount - 1).gameObject);
                    }
                    else
                    {
                        Debug.LogError("trying to release an object without PoolableGameObject component");
                        Destroy(drawingsParent.GetChild(drawingsParent.childCount - 1).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Applies Undo's per-child rule to every child, from last to first, then hides the saved
        /// drawing so the canvas is empty.
        /// </summary>
        private void DeletePainting()
        {
            if (drawingsParent.childCount > 0)
            {
                for (int i = drawingsParent.childCount - 1; i >= 0; i--)
                {
                    if (drawingsParent.GetChild(i).childCount > 0)
                    {
                        for (int j = drawingsParent.GetChild(i).childCount - 1; j >= 0; j--)
                        {
                            GameObjectPool.Release(drawingsParent.GetChild(i).GetChild(j).gameObject);
                        }
                        Destroy(drawingsParent.GetChild(i).gameObject);
                    }
                    else
                    {
                        if (drawingsParent.GetChild(i).GetComponent<PoolableGameObject>() != null)
                        {
                            GameObjectPool.Release(drawingsParent.GetChild(i).gameObject);
                        }
                        else
                        {
                            Debug.LogError("trying to release an object without PoolableGameObject component");
                            Destroy(drawingsParent.GetChild(i).gameObject);
                        }
                    }
                }
            }

            savedDrawingSprite.gameObject.SetActive(false);
        }

        private void AddLine(Vector3 worldPos)
        {
            //Create new gameobject with Pooler PArent

            m_currentLine = m_linesPooler.InstantiateObject(worldPos).GetComponent<LineRenderer>();
			// The pooled line becomes one undo step under drawingsParent, named and sorted by the
			// current draw order.
			m_currentLine.transform.SetParent(drawingsParent);
            m_currentLine.name = "drawing_" + m_currentDrawOrder + "_" + selectedBrush.brushName;
            m_currentLine.transform.position = worldPos;
            m_currentLine.sortingOrder = m_currentDrawOrder;
            m_currentLine.numCornerVertices = 0;

            // World-space positions match the touch coordinates passed in.
            m_currentLine.useWorldSpace = true;
            m_currentLine.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;

            // The first point is stored twice, so a stroke begins as a zero-length two-point line.
            points.Add(worldPos);
            points.Add(worldPos);

            m_currentLine.positionCount = 2;
            m_currentLine.SetPositions(new Vector3[] { worldPos, worldPos });

            // Visual settings come from the brush's template renderer, and lineWidth replaces its
            // start and end widths.
            m_currentLine.sharedMaterial = selectedBrush.lineRenderer.sharedMaterial;

            m_currentLine.widthCurve = selectedBrush.lineRenderer.widthCurve;
            m_currentLine.startWidth = selectedBrush.lineWidth;
            m_currentLine.endWidth = selectedBrush.lineWidth;
            m_currentLine.startColor = selectedBrush.lineRenderer.startColor;
            m_currentLine.endColor = selectedBrush.lineRenderer.endColor;
            m_currentLine.textureMode = selectedBrush.lineRenderer.textureMode;
            m_currentLine.numCapVertices = selectedBrush.lineRenderer.numCapVertices;
            m_currentLine.sortingLayerID = selectedBrush.lineRenderer.sortingLayerID;

            // Color brushes use the stroke-start colour for the start and the selected colour for
            // the end; both are equal here, since StartDrawing just set one from the other. Other
            // line brushes get white. In both cases the template's alpha is kept.
            if (selectedBrush.brushType == DrawingBrushSelector.BrushType.Color)
            {
                m_lineStartColor = m_currentColor;
                m_lineStartColor.a = m_currentLine.startColor.a;
                m_lineEndColor = selectedColor.color;
                m_lineEndColor.a = m_currentLine.endColor.a;
                m_currentLine.startColor = m_lineStartColor;
                m_currentLine.endColor = m_lineEndColor;
            }
            else
            {
                m_lineStartColor = Constants.Colors.White;
                m_lineStartColor.a = m_currentLine.startColor.a;
                m_lineEndColor = Constants.Colors.White;
                m_lineEndColor.a = m_currentLine.endColor.a;
                m_currentLine.startColor = m_lineStartColor;
                m_currentLine.endColor = m_lineEndColor;
            }
        }

        private void AddObjectInstance(Vector3 worldPos)
        {
            if (selectedBrush.objectToInstantiate != null)
            {
                // Takes a pooled sprite, parents it to the current stroke's group and copies the
                // brush template's look.
                m_lastObjectRenderer = m_spritesPooler.InstantiateObject(worldPos).GetComponent<SpriteRenderer>();
                m_lastObjectRenderer.transform.SetParent(m_instantiationParent.transform);
                m_lastObjectRenderer.name = selectedBrush.brushName + "_" + m_currentDrawOrder;
                m_lastObjectRenderer.transform.position = worldPos;
                m_lastObjectRenderer.sprite = selectedBrush.objectToInstantiate.sprite;
                m_lastObjectRenderer.sharedMaterial = selectedBrush.objectToInstantiate.sharedMaterial;
                m_lastObjectRenderer.transform.localScale = selectedBrush.objectToInstantiate.transform.localScale;

                Vector3 rotationToApply = selectedBrush.rotateForInstance ? new Vector3(0, 0, UnityEngine.Random.Range(0f, 359f)) : Constants.Vectors.Zero;
                m_lastObjectRenderer.transform.eulerAngles = rotationToApply;
                // All stamps of one stroke share its sort order.
                m_lastObjectRenderer.color = selectedBrush.useColorForInstance ? m_currentColor : Constants.Colors.White;
                m_lastObjectRenderer.sortingOrder = m_currentDrawOrder;
            }
        }

        public void SetBrushSelector(DrawingBrushSelector brush)
        {
            // Brings the front-of-tools panel to the top; Update then clears the previous brush's
            // marker.
            if (frontOfToolsRectTransform)
            {
                frontOfToolsRectTransform.SetAsLastSibling();
            }

			selectedBrush = brush;
        }

        public void SetColorSelector(DrawingColorSelector color)
        {
            selectedColor = color;
		}

        public void HideLastSelectedBrush()
        {
            if (m_lastSelectedBrush != null)
            {
                m_lastSelectedBrush.UnselectBrush();
            }
        }

		/// <summary>
		/// Reparents the selection frame onto the selected colour's button and stretches it over
		/// the button. With anchors 0 to 1 and offsets of ±17, the frame reaches 17 units past each
		/// edge.
		/// </summary>
		private void MoveSelectedColorFeedback ()
		{
			selectedColorFeedback.SetParent (selectedColor.button.transform);
			selectedColorFeedback.pivot = Constants.Vectors.Half2D;
			selectedColorFeedback.offsetMax = new Vector2 (17, 17);
			selectedColorFeedback.offsetMin = new Vector2 (-17, -17);
			selectedColorFeedback.anchorMin = Constants.Vectors.Zero;
			selectedColorFeedback.anchorMax = Constants.Vectors.One;
		}

        /// <summary>
        /// Tints every brush's UI from the selected colour and gives the colour marker its darker
        /// shade.
        /// </summary>
        public void OnColorChanged()
        {
            for (int i = 0; i < brushes.Length; i++)
            {
                brushes[i].SetBrushUIColor(selectedColor);
            }
            m_selectedColorImage.color = selectedColor.darkerColor;
        }

        private void PlayEndingAnimation()
        {
            // Touch handlers now end every long touch at once.
            m_allowPainting = false;

            flashCanvas.alpha = 0;
            flashCanvas.gameObject.SetActive(true);

            // UI input stays off until OnEndingAnimationFinished.
            mainCanvas.interactable = false;

		
			if (rabbitAnimation)
			{
				// Rabbit track 0 plays paint once, then seven paint-and-jump pairs (i runs from 0
				// to 6), then paint on loop.
				rabbitAnimation.AnimationState.SetAnimation (0, rabbitPaintAnimationString, false);
				for (int i = 0; i <= 6; i++) 
				{
					rabbitAnimation.AnimationState.AddAnimation (0, rabbitPaintAnimationString, false, 0);
					rabbitAnimation.AnimationState.AddAnimation (0, rabbitJumpAnimationString, false, 0);
				}
				rabbitAnimation.AnimationState.AddAnimation (0, rabbitPaintAnimationString, true, 0);
			}

			if (turtleAnimation) 
			{
				// Turtle track 0 plays the loop clip four times in all, then the ending clip, then
				// the final clip on loop.
				turtleAnimation.AnimationState.SetAnimation (0, turtleEndingLoopAnimationString, false);
				turtleAnimation.AnimationState.AddAnimation (0, turtleEndingLoopAnimationString, false, 0);
				turtleAnimation.AnimationState.AddAnimation (0, turtleEndingLoopAnimationString, false, 0);
				turtleAnimation.AnimationState.AddAnimation (0, turtleEndingLoopAnimationString, false, 0);
				turtleAnimation.AnimationState.AddAnimation (0, turtleEndingAnimationString, false, 0);
				turtleAnimation.AnimationState.AddAnimation (0, turtleEndingFinalAnimationString, true, 0);
			}

			// The main canvas and each canvas in canvasToHideOnEnding fade out together over 0.2
			// s, so the screenshot 0.05 s later has no UI. Then a flash plays, the camera moves
			// and zooms over tweenTime, and only the main canvas fades back in. With tweenTime 2
			// the whole run lasts 3.17 s.
			Sequence seq = DOTween.Sequence ();
			seq.Append(mainCanvas.DOFade (0, 0.2f).SetEase (Ease.InSine));
			for (int i = 0; i < canvasToHideOnEnding.Length; i++) 
			{
				seq.Join(canvasToHideOnEnding[i].DOFade (0, 0.2f).SetEase (Ease.InSine));
			}
			seq.AppendInterval (0.05f).AppendCallback (TakeScreenshot)
				.AppendInterval (0.15f).Append (flashCanvas.DOFade(1, 0.02f).SetEase (Ease.Linear))
				.AppendInterval (0.15f).Append (flashCanvas.DOFade(0, 0.15f).SetEase (Ease.Linear))
				.AppendInterval (0.25f).Append(Camera.main.transform.DOMove (camEndingPos.position, tweenTime).SetEase (Ease.InOutSine))
				.Join(Camera.main.DOOrthoSize (camEndingSize, tweenTime).SetEase (Ease.InOutSine))
				.Append(mainCanvas.DOFade (1, 0.2f).SetEase (Ease.InOutSine))
				.AppendCallback (OnEndingAnimationFinished);

		}

		private void TakeScreenshot()
		{
			// The snapshot is saved only when a screenshot controller exists and the selected
			// drawing has a file name.
			if (screenshotController != null && GameManagerAppDrawing.Instance.SelectedDrawing != null && !string.IsNullOrEmpty(GameManagerAppDrawing.Instance.SelectedDrawing.SavedFilename))
			{
                Debug.Log("taking snapshop");
                screenshotController.TakeSnapshotAndSaveToPath(GameManagerAppDrawing.Instance.SelectedDrawing.SavedFilename, 1);
            }
            else
			{
                Debug.LogError("no snapshot taken");
            }
        }

		private void OnEndingAnimationFinished()
		{
			// UI input returns, but m_allowPainting stays false, so drawing remains off.
			mainCanvas.interactable = true;
		}

        public void OnTouchBegan(Vector3 worldPos)
        {
            if (!m_allowPainting)
            {
                TouchManager.Instance.ForceEndLongTouch();
                return;
            }

            // Nothing happens until both a colour and a brush are selected.
            if (selectedColor == null || selectedBrush == null)
            {
                return;
            }

            //If colliding on drawingZone collider, allow to paint
            if (Physics2D.OverlapPoint (worldPos) == drawingZoneCollider2D)
            {
                m_drawing = true;
                StartDrawing(worldPos);
            }
        }
    
        public void OnTouchUpdated(Vector3 worldPos)
        {
            if (!m_allowPainting)
            {
                TouchManager.Instance.ForceEndLongTouch();
                return;
            }

            if (m_drawing)
            {
                UpdateDrawing(worldPos);
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            if (!m_allowPainting)
            {
                TouchManager.Instance.ForceEndLongTouch();
                return;
            }
            // Runs even when no stroke started, which only clears already empty state.
            EndDrawing();
            m_drawing = false;
        }
    }
}
