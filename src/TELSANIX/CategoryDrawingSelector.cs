/*
 * CategoryDrawingData holds one category's data and its drawings, and CategoryDrawingSelector is
 * the UI tile that shows it. Initialize binds the data, shows the SVG, names the GameObject, wires
 * the button and tints the paper by availability. A category is available when the player is
 * subscribed or it is free. Opening an available one makes it the game manager's current category
 * and opens the drawing menu. For a new category it also clears the new flag, refreshes the badges
 * and saves the categories. Opening an unavailable one shows the full-version panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

namespace TELSANIX
{
    [System.Serializable]
    public class CategoryDrawingData
    {
        public string id;
        public bool isFreeCategory;
        public bool isNew;
        public string categoryUISpriteAddress;
        public SVGAsset categorySVGAsset;
        public DrawingElementData[] drawings;
        public string[] GetDrawingIds()
        {
            string[] ids = new string[drawings.Length];
            for(int i=0;i<ids.Length;i++)
            {
                // Null or empty ids become string.Empty, so the array stays as long as drawings.
                // Ids "a" and null give ["a", ""].
                ids[i] = (!string.IsNullOrEmpty(drawings[i].id))?drawings[i].id:string.Empty;
            }
            return ids;
        }
    }
    public class CategoryDrawingSelector : MonoBehaviour
    {
        public SVGImage imageRenderer;
        public SVGImage paperImage;
        public GameObject[] newDrawingSpecialGameObjects;
        public Button button;
        public CategoryDrawingData data;
        public Color notAvailableColor= Color.gray;
        public void Initialize(CategoryDrawingData data)
        {
            this.data = data;
            imageRenderer.vectorGraphics = data.categorySVGAsset;
            gameObject.name = "category_"+data.id;
            button.onClick.AddListener(OpenCategory);
            UpdateIsAvailableUI();
        }

        public void UpdateIsNewUI()
        {
            if(newDrawingSpecialGameObjects != null)
            {
                for(int i=0;i<newDrawingSpecialGameObjects.Length;i++)
                {
                    // Logs once for each badge object, not once per call.
                    ConsoleProDebug.LogToFilter("updating ui for element: " + data.id + ". Is new: "+ data.isNew, "Player");
                    newDrawingSpecialGameObjects[i].SetActive(data.isNew);
                }
            }
        }

        public void UpdateIsAvailableUI()
        {
            // Availability is read when the method is called, so it must be called again after the
            // subscription state changes for the tint to update.
            bool isAvailable = (JALRITO.Managers.IAPEvraLioWorld.IsSubscribed||data.isFreeCategory);
            if(isAvailable)
            {
                if(paperImage)
                {
                    paperImage.color = ELLEDEX.Constants.Colors.White;
                }
            }
            else
            {
                if(paperImage)
                {
                    paperImage.color = notAvailableColor;
                }
            }
        }
        void OpenCategory()
        {
            bool isAvailable = (data.isFreeCategory||JALRITO.Managers.IAPEvraLioWorld.IsSubscribed);
            if(isAvailable)
            {
                Singleton<GameManagerAppDrawing>.Instance.CurrentCategory = data;

                Singleton<DrawingGameSelectorController>.Instance.OpenDrawingMenu();
                if(data.isNew)
                {
                    // The flag is cleared before saving, so the saved JSON records the category as
                    // seen.
                    data.isNew = false;
                    UpdateIsNewUI();
                    ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.SaveCategoriesToJson();
                }
            }
            else
            {
                ELLEDEX.UIManager.GetFullVersionTools.Open(useCalculator: false, ELLEDEX.UIManager.CanvasTween.fromBottom);
            }
        }
    }
}
