/*
 * Holds the inspector settings for one drawing tool and the UI that shows it. Init links the
 * tool's button to SelectBrush. SelectBrush opens the tool's bottom menu, hides the controller's
 * other bottom menus, hands the tool to the controller through SetBrushSelector and copies the
 * tool's point spacing to the controller. The controller later calls UnselectBrush on the previous
 * tool and SetBrushUIColor to tint the tool's images. Init must run first, because SelectBrush
 * reads the controller it stores.
 */
using ELLEDEX;
using UnityEngine;
using UnityEngine.UI;

namespace TELSANIX
{
    [System.Serializable]
    public class DrawingBrushSelector
    {
        public enum BrushType
        {
            Color,
            Pattern,
            Eraser,
            InstantiationBrush,
			Tampon,
        }

        public string brushName;
        public BrushType brushType;
        /// <summary>
        /// Copied to the controller on selection, where pointer moves closer than this to the last
        /// point or stamp are skipped.
        /// </summary>
        public float minDistanceToDrawPoint;
        public RectTransform uiParent;
        public RectTransform bottomMenu;
        public Button button;
        public Image selectedFeedbackImage;
        
        /// <summary>
        /// Template for line strokes: AddLine copies its material, width curve, colours, texture
        /// mode, cap vertices and sorting layer, but not its positions.
        /// </summary>
        public LineRenderer lineRenderer;
        /// <summary>
        /// Template for instantiation and tampon strokes: AddObjectInstance copies its sprite,
        /// material and local scale, and places nothing when this is null.
        /// </summary>
        public SpriteRenderer objectToInstantiate;

        /// <summary>
        /// When true, stamps take the colour captured at stroke start, otherwise white;
        /// rotateForInstance gives each stamp a random z angle from 0 to 359 degrees.
        /// </summary>
        public bool useColorForInstance;
        public bool rotateForInstance;

        /// <summary>
        /// When true, each new point refits the whole stroke as a Bezier path.
        /// </summary>
        public bool useBezier = true;
        /// <summary>
        /// Used for both the start width and the end width of each new line.
        /// </summary>
        public float lineWidth = 0.2f;

        public Image imageToSetForSelectedBrushFeedback;

        public Image[] defaultColorImages;
        public Image darkerColorImage;
        public Image brighterColorImage;

        private DrawingController m_selector;

        public void Init(DrawingController selector)
        {
            m_selector = selector;

            if (button)
            {
                button.onClick.AddListener(SelectBrush);
            }

            // Accessed with no null check, as in SelectBrush and UnselectBrush, so this image must
            // be assigned.
            selectedFeedbackImage.gameObject.SetActive(false);
        }

        public void SelectBrush()
        {
            // Menus are only toggled when a different menu is open, so switching between tools in
            // the same menu leaves the menus as they are.
            if (m_selector.selectedBottomMenu == null || m_selector.selectedBottomMenu != bottomMenu)
            {
                for (int i = 0; i < m_selector.bottomMenus.Length; i++)
                {
                    m_selector.bottomMenus[i].gameObject.SetActive(false);
                }

                m_selector.selectedBottomMenu = bottomMenu;
                bottomMenu.gameObject.SetActive(true);
            }

            m_selector.SetBrushSelector(this);
            selectedFeedbackImage.gameObject.SetActive(true);
            // Moves this tool's UI to the last sibling slot so it draws above the other tools.
            uiParent.SetAsLastSibling();
            m_selector.minDistanceToDrawPoint = minDistanceToDrawPoint;
        }

        public void SetBrushValues(LineRenderer lineRenderer, SpriteRenderer objectToInstantiate)
        {
            this.lineRenderer = lineRenderer;
            this.objectToInstantiate = objectToInstantiate;
        }

        public void UnselectBrush()
        {
            selectedFeedbackImage.gameObject.SetActive(false);
		}

        /// <summary>
        /// Each target is optional: the selection marker and the darker image get the darker shade,
        /// the brighter image gets the brighter shade, and each default image gets the base colour.
        /// </summary>
        public void SetBrushUIColor(DrawingColorSelector colorSelector)
        {
            if (selectedFeedbackImage != null)
            {
                selectedFeedbackImage.color = colorSelector.darkerColor;
            }
            if (defaultColorImages != null)
            {
                for (int i = 0; i < defaultColorImages.Length; i++)
                {
                    defaultColorImages[i].color = colorSelector.color;
                }
            }
            if (darkerColorImage != null)
            {
                darkerColorImage.color = colorSelector.darkerColor;
            }
            if (brighterColorImage != null)
            {
                brighterColorImage.color = colorSelector.brighterColor;
            }
        }
    }
}
