/*
 * Runs a mini menu of brush buttons. Initialize stores the DrawingBrushSelector, numbers each
 * ButtonAndBrush and lets it set its icon and hook its button to Select. A click, or
 * SelectBrushByIndex, comes back through SetSelectedButtonAndBrush. That method passes the entry's
 * line renderer and prefab to the brush, copies its sprite into the brush's feedback image, and
 * moves the highlight rect onto the button. Close hides the close button and the menu, and
 * OnEnable shows the close button again.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

namespace TELSANIX
{
    public class BrushSelectorMiniMenuController : MonoBehaviour
    {
        [SerializeField] private RectTransform m_selectedFeedbackRectTrans;
        [SerializeField] private Button closeButton;
        [SerializeField] ButtonAndBrush[] m_selectors;
        ButtonAndBrush m_currentSelector;
        DrawingBrushSelector m_drawingBrush;
        bool m_initialized = false;
        /// <summary>
        /// Start runs once per component, so the close listener is added only once, even if the
        /// menu is disabled and enabled again.
        /// </summary>
        void Start()
        {
            if(closeButton)
            {
                closeButton.onClick.AddListener(Close);
            }   
        }

        void OnEnable()
        {
            if(closeButton)
            {
                closeButton.gameObject.SetActive(true);
            }
        }
        public bool IsInitialized()
        {
            return m_initialized;
        }

        /// <summary>
        /// Must run before any selection, because ButtonAndBrush.Select calls through the
        /// controller reference that Init stores.
        /// </summary>
        public void Initialize(DrawingBrushSelector drawingBrush)
        {
            SetDrawingBrush(drawingBrush);
            for(int i=0;i< m_selectors.Length;i++)
            {
                m_selectors[i].index = i;
                m_selectors[i].Init(this);
            }

            m_initialized = true;
        }

        public void SetDrawingBrush(DrawingBrushSelector drawingBrush)
        {
            m_drawingBrush = drawingBrush;
        }

        public void SetSelectedButtonAndBrush(ButtonAndBrush buttonAndBrush)
        {
            m_currentSelector = buttonAndBrush;
            // With no brush set, only the highlight moves, and the sprite feedback is skipped as
            // well.
            if(m_drawingBrush != null)
            {
                m_drawingBrush.SetBrushValues(m_currentSelector.lineRenderer, m_currentSelector.objectToInstantiate);
                if(m_drawingBrush.imageToSetForSelectedBrushFeedback != null)
                {
                    m_drawingBrush.imageToSetForSelectedBrushFeedback.sprite = m_currentSelector.sprite;
                }
            }
            
            if(m_selectedFeedbackRectTrans)
            {
                 // Copies the world position of the button's RectTransform onto the highlight, so
                 // the highlight sits over the chosen button.
                 m_selectedFeedbackRectTrans.position = m_currentSelector.button.GetComponent<RectTransform>().position;
            }
        }

        public void SelectBrushByIndex(int index)
        {
            // An index at or past the array length does nothing. A valid index goes through
            // Select, which sets m_currentSelector again and applies the brush.
            if(m_selectors != null && index < m_selectors.Length)
            {
                m_currentSelector = m_selectors[index];
                m_currentSelector.Select();
            }
        }
        public void Close()
        {
            if(closeButton != null)
            {
                closeButton.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }
        public ButtonAndBrush GetSelectedBrush()
        {
            return m_currentSelector;
        }
    }

    [System.Serializable]
    public class ButtonAndBrush
    {
        /// <summary>
        /// Stays -1 until Initialize writes the entry's position in the selector array.
        /// </summary>
        public int index =-1;
        public Sprite sprite;
        public Image imageRenderer;
        public SVGImage svgImageRenderer;
        public SVGAsset svgAsset;
        public Button button;
        public LineRenderer lineRenderer;//Line renderer prefab to instantiate
        public SpriteRenderer objectToInstantiate;//Mesh and sprite renderer to instantiate
        private BrushSelectorMiniMenuController m_miniMenuController;
        public void Init(BrushSelectorMiniMenuController miniMenuController)
        {
            m_miniMenuController = miniMenuController;
            // A sprite icon wins when both the sprite and the SVG pairs are set. If neither pair
            // is complete, the icon is left as it is.
            if(sprite != null && imageRenderer != null)
            {
                imageRenderer.sprite = sprite;
            }
            else if(svgAsset != null && svgImageRenderer != null)
            {
                svgImageRenderer.vectorGraphics = svgAsset;
            }
            
            button.onClick.AddListener(Select);
        }

        public void Select()
        {
            m_miniMenuController.SetSelectedButtonAndBrush(this);
        }
    }
}
