/*
 * A category tile in the puzzle menu. Initialize fills in missing references by child name or
 * component search, sets the sprite and wires the button. UpdateIsNewUI shows or hides the "new"
 * markers, and UpdateIsAvailableUI tints the tile gray when it is locked. OpenPuzzlesMenu opens
 * the category if it is free or the user is subscribed, loading it only when it differs from the
 * current one, and shows the full-version screen otherwise. Any tap clears the category's new flag
 * and saves it.
 */
using UnityEngine;
using UnityEngine.UI;

using static ELLEDEX.Constants;
using JALRITO.Managers;
using CCPUZZLES.Managers;

namespace CCPUZZLES
{
    public class PuzzlesCategorySelectorUI : MonoBehaviour
    {
        public Image categoryImage;
        public GameObject[] newDrawingSpecialGameObjects;

        public Button openCategoryButton;

        public Image boxImage;

        public CategoryPuzzlesData categoryData;
        public string categoryDataId = string.Empty;

        public void Initialize(CategoryPuzzlesData categoryData, Text text)
        {
            if (text)
            {
                text.text += "  --> Called INITIALIZE()";
            }

            this.categoryData = categoryData;

            if (categoryImage == null)
            {
                // Transform.Find with a plain name searches direct children only, so the image
                // must sit directly under this object.
                Transform spriteObject = transform.Find("Category_Sprite");
                if (spriteObject)
                {
                    categoryImage = spriteObject.GetComponent<Image>();
                }

            }

            if (boxImage == null)
            {
                Transform boxImageObject = transform.Find("Box_Image");
                if (boxImageObject)
                {
                    boxImage = boxImageObject.GetComponent<Image>();
                }

            }

            if (openCategoryButton == null)
            {
                // Looks on this object first, then in its children; the listener below assumes one
                // of the two found a button.
                openCategoryButton = GetComponent<Button>();
                if (openCategoryButton == null)
                {
                    openCategoryButton = GetComponentInChildren<Button>();

                }
            }

            if (categoryImage)
                categoryImage.sprite = categoryData.categorySprite;


            // Each Initialize call adds another listener, so repeated calls open the menu more
            // than once per click.
            openCategoryButton.onClick.AddListener(OpenPuzzlesMenu);

            if (text)
            {
                text.text += "  -->  finished to initialize!";
            }
        }

        public void UpdateIsNewUI()
        {
            if (newDrawingSpecialGameObjects != null)
            {
                for (int i = 0; i < newDrawingSpecialGameObjects.Length; i++)
                {
                    
                    ConsoleProDebug.LogToFilter("updating ui for element: " + categoryData.id + ". Is new: " + categoryData.isNew, "Player");
                    // Every marker mirrors categoryData.isNew; a null array leaves them unchanged.
                    newDrawingSpecialGameObjects[i].SetActive(categoryData.isNew);
                }
            }
        }

        public void UpdateIsAvailableUI(Text text)
        {
            // A tile is available when the user is subscribed or the category is free; a null
            // image or box is skipped.
            if (IAPEvraLioWorld.IsSubscribed || categoryData.isFree)
            {
                if (categoryImage)
                    categoryImage.color = Colors.White;

                if (boxImage)
                    boxImage.color = Colors.White;
            }
            else
            {
                if (categoryImage)
                    categoryImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;

                if (boxImage)
                    boxImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
            }
        }

        public void OpenPuzzlesMenu()
        {
            if (IAPEvraLioWorld.IsSubscribed || categoryData.isFree)
            {
                // Switching category unloads the current textures, makes this category current in
                // both controllers, then opens the menu with loading. Tapping the category that is
                // already current reopens the menu without reloading.
                if (categoryData.id != Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID)
                {
                    Singleton<PuzzleSelectionMenuController>.Instance.UnloadAddressableTextures();
                    Singleton<PuzzleSelectionMenuController>.Instance.CurrentCategory = categoryData;
                    Singleton<GameManagerAppPuzzles>.Instance.CurrentCategoryID = categoryData.id;
                    Singleton<PuzzleSelectionMenuController>.Instance.OpenSelectPuzzleMenuLoadingCategory();
                }
                else
                {
                    Singleton<PuzzleSelectionMenuController>.Instance.OpenSelectPuzzleMenuWithoutLoadingCategory();
                }
            }
            else
            {
                ELLEDEX.UIManager.GetFullVersionTools.Open(false, ELLEDEX.UIManager.CanvasTween.fromBottom);
            }

            // Runs whether or not the category is available, so even a locked tile loses its new
            // marker when tapped, and the change is saved to JSON.
            if (categoryData.isNew)
            {
                categoryData.isNew = false;
                UpdateIsNewUI();
                ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.SaveCategoriesToJson();
            }

           
        }
    }
}
