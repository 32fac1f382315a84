/*
 * Drives the drawing selection scene, switching between a category menu and a drawing menu with
 * staggered scale and fade tweens. Start waits for the DrawingsDataScriptableObject instance,
 * whose comparison with local data then calls CheckScriptableObjectAndOpenProperMenu. That method
 * reloads the data if it is empty; otherwise it opens the drawing menu when GameManagerAppDrawing
 * has a current category, and the category menu when it does not. The two menus share
 * m_categoryInitialized and m_lastCategoryId so tiles are built only when needed, and a
 * subscription event resets both so the next opening rebuilds them. Leaving a category releases
 * its drawings' SVG assets except the drawing of the week.
 */
using System.Collections;
using JALRITO.Managers;
using DG.Tweening;
using ELLEDEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TELSANIX {
    /// <summary>
    /// DEPENDENCIES:
    /// GameManagerAppDrawing.cs (Requirement)
    /// AddressableManager.cs (requirement)
    /// </summary>
    public class DrawingGameSelectorController : Singleton<DrawingGameSelectorController>
    {
        [Header("Categories Menu")]
        public CanvasGroup categorySelectorCanvas;
        public GameObject categoryBackground;
        public UIScrollLooper categorySelectorScroller;
        public CategoryDrawingSelector categorySelectorElementPrefab;
        public DrawingSelectPaintingAndLoadGameScene drawingOfTheWeekUIElement;

        [Header("Drawings Menu")]
        public RectTransform drawingSelectorCanvas;
        public GameObject drawingBackground;
        public UIScrollLooper drawingSelectorScroller;
        public DrawingSelectPaintingAndLoadGameScene drawingSelectorElementPrefab;

        [Header("Buttons")]
        public Button mainMenuButton;
        public Button goBackButton;

        /// <summary>
        /// Set once the category tiles are built; reset only by UpdateUIToSubscribed.
        /// </summary>
        bool m_categoryInitialized = false;
        /// <summary>
        /// Renderer arrays gathered in Start, inactive children included, and faded when the menus
        /// change.
        /// </summary>
        SpriteRenderer[] m_categoryMenuBackSprites;
        SpriteRenderer[] m_drawingsMenuBackSprites;
        SVGImporter.SVGRenderer[] m_drawingsMenuBackSVGs;

        void Start() {
            mainMenuButton.gameObject.SetActive(true);
            goBackButton.gameObject.SetActive(false);
            // The back button always returns to the category menu.
            goBackButton.onClick.AddListener(OpenCategoryMenu);
            // If the data asset already exists it is used at once; otherwise a handler waits for
            // its initialization and loads the JALRITO_Game_Selection scene if that fails.
            if (ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance != null) {
                OnDrawingsDataInitialized();
            } else {
                ScriptableObjectAddressable<DrawingsDataScriptableObject>.OnScriptableObjectSingletonInitialized += (instance, success) => {
                    if (success) {
                        OnDrawingsDataInitialized();
                    } else {
                        ScenesManager.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
                    }
                };
            }
            m_categoryMenuBackSprites = categoryBackground.GetComponentsInChildren<SpriteRenderer>(true);
            m_drawingsMenuBackSprites = drawingBackground.GetComponentsInChildren<SpriteRenderer>(true);
            m_drawingsMenuBackSVGs = drawingBackground.GetComponentsInChildren<SVGImporter.SVGRenderer>(true);

            // Subscribed here and removed in OnDestroy, so the static event stops calling this
            // controller once it is destroyed.
            JALRITO.Managers.IAPEvraLioWorld.OnSubscribed += UpdateUIToSubscribed;
        }

        private void OnDestroy() {
            if (JALRITO.Managers.IAPEvraLioWorld.OnSubscribed != null) {
                JALRITO.Managers.IAPEvraLioWorld.OnSubscribed -= UpdateUIToSubscribed;
            }
        }
        void OnDrawingsDataInitialized() {
            // The callback is assigned, not added, and CompareCategoriesSetNewAndSaveToLocalCR
            // calls it once and then clears it, so each call here leads to a single
            // CheckScriptableObjectAndOpenProperMenu call.
            ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.OnCategoriesComparedWithLocal = CheckScriptableObjectAndOpenProperMenu;
            StartCoroutine(ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.CompareCategoriesSetNewAndSaveToLocalCR());
        }

        string m_lastCategoryId = "null";
        void UpdateUIToSubscribed(string productId) {
            // Clearing both markers makes the next category and drawing menus rebuild their tiles;
            // an empty id would still match a category whose id is empty.
            m_lastCategoryId = string.Empty;
            m_categoryInitialized = false;
            OpenProperMenu();
        }
        void CheckScriptableObjectAndOpenProperMenu() {
            //the drawings data is corrupted or empty, reinitialize
            if (ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories == null || ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories.Length <= 0 || ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories[0].categorySVGAsset == null) {
                //releasing the current drawingdataScObj to reload it from the start
                ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance = null;
                // The asset is reloaded by address and, when it has categories, the comparison
                // runs again and calls back into this method; a failed load or an empty category
                // list loads the game selection scene.
                ScriptableObjectAddressable<DrawingsDataScriptableObject>.LoadInstance("DrawingsData", (result, success) => {
                    if (success) {
                        GameManagerAppDrawing.DrawingData = result;
                        if (ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories == null || ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories.Length <= 0) {
                            ScenesManager.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
                        } else {
                            OnDrawingsDataInitialized();
                        }
                    } else {
                        ScenesManager.Instance.FadeAndLoadSceneAddressable("JALRITO_Game_Selection");
                    }
                });
            } else {
                OpenProperMenu();
            }
        }

        void OpenProperMenu() {
            if (GameManagerAppDrawing.Instance.CurrentCategory != null) {
                OpenDrawingMenu();
            } else {
                OpenCategoryMenu();
            }
        }
        public void OpenCategoryMenu() {
            StartCoroutine(OpenCategoryMenuCR());
        }
        IEnumerator OpenCategoryMenuCR() {
            // Releases each drawing of the category being left, except those sharing the drawing
            // of the week's address, which is left loaded; with no drawing of the week nothing is
            // released.
            if (GameManagerAppDrawing.Instance.CurrentCategory != null) {
                DrawingElementData[] drawings = GameManagerAppDrawing.Instance.CurrentCategory.drawings;
                DrawingElementData drawingOfTheWeek = ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.GetDrawingOfTheWeek();
                for (int d = 0; d < drawings.Length; d++) {
                    if (drawingOfTheWeek != null && drawings[d].svgAssetAddress != drawingOfTheWeek.svgAssetAddress) {
                        drawings[d].svgAsset = null;
                        AddressablesManager.ReleaseAsset(drawings[d].svgAssetAddress);
                    }
                }
                // Forces the drawing menu to rebuild its tiles on the next visit, since their SVG
                // assets were just released.
                m_lastCategoryId = string.Empty;
            }
            float delay = 0;
            if (drawingSelectorCanvas.gameObject.activeInHierarchy) {
                Transform drawParent = drawingSelectorScroller.scrollRect.content;
                delay = 0;
                // Each tile shrinks over 0.25 s, starting 0.125 s after the previous one; the wait
                // is the summed delay, so four tiles wait 0.5 s.
                for (int c = 0; c < drawParent.childCount; c++) {
                    drawParent.GetChild(c).DOScale(Constants.Vectors.Zero, 0.25f).SetEase(Ease.InOutSine).SetDelay(delay);
                    delay += 0.125f;
                }
                yield return new WaitForSeconds(delay);
            }
            categorySelectorCanvas.gameObject.SetActive(true);
            // The canvas is active but transparent while its tiles are built, and is only shown
            // when alpha is set back to 1 below.
            categorySelectorCanvas.alpha = 0;
            //init first time only!
            if (!m_categoryInitialized) {
                yield return InitCategorySelectors();
                m_categoryInitialized = true;
            }
            // Prepares the scroller whenever it reports itself unprepared, even if the tiles were
            // built on an earlier visit.
            if (!categorySelectorScroller.scrollerPrepared) {
                yield return categorySelectorScroller.InitScrollerCR(null);
            }
            // Fades the drawing menu's background sprites and SVGs out over 0.25 s before that
            // menu is hidden.
            if (drawingSelectorCanvas.gameObject.activeInHierarchy) {
                for (int c = 0; c < m_drawingsMenuBackSprites.Length; c++) {
                    m_drawingsMenuBackSprites[c].DOFade(0, 0.25f).SetEase(Ease.InOutSine);
                }
                for (int c = 0; c < m_drawingsMenuBackSVGs.Length; c++) {
                    m_drawingsMenuBackSVGs[c].DOFade(0, 0.25f).SetEase(Ease.InOutSine);
                }
                yield return new WaitForSeconds(0.25f);
            }
            goBackButton.gameObject.SetActive(false);
            drawingBackground.SetActive(false);
            drawingSelectorCanvas.gameObject.SetActive(false);
            // Category background sprites start from alpha 0 so the 0.25 s fade in plays every
            // time the menu opens.
            for (int c = 0; c < m_categoryMenuBackSprites.Length; c++) {
                Color col = m_categoryMenuBackSprites[c].color;
                col.a = 0;
                m_categoryMenuBackSprites[c].color = col;
                m_categoryMenuBackSprites[c].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
            }
            Transform parent = categorySelectorScroller.scrollRect.content;
            delay = 0;
            // Category tiles grow from zero to full size with the same 0.125 s stagger used for
            // shrinking.
            for (int c = 0; c < parent.childCount; c++) {
                parent.GetChild(c).localScale = Constants.Vectors.Zero;
                parent.GetChild(c).DOScale(Constants.Vectors.One, 0.25f).SetEase(Ease.InOutSine).SetDelay(delay);
                delay += 0.125f;
            }
            categorySelectorCanvas.alpha = 1;
            categoryBackground.SetActive(true);
            mainMenuButton.gameObject.SetActive(true);
            ScenesManager.Instance.FadeOut();
        }

        public void OpenDrawingMenu() {
            StartCoroutine(OpenDrawingMenuCR());
        }
        IEnumerator OpenDrawingMenuCR() {
            // When the category menu is showing, its background fades and its tiles shrink with a
            // 0.125 s stagger before the swap.
            if (categorySelectorScroller.gameObject.activeInHierarchy) {
                for (int c = 0; c < m_categoryMenuBackSprites.Length; c++) {
                    m_categoryMenuBackSprites[c].DOFade(0, 0.25f).SetEase(Ease.InOutSine);
                }

                Transform catParent = categorySelectorScroller.scrollRect.content;
                float delay = 0;
                for (int c = 0; c < catParent.childCount; c++) {
                    catParent.GetChild(c).DOScale(Constants.Vectors.Zero, 0.25f).SetEase(Ease.InOutSine).SetDelay(delay);
                    delay += 0.125f;
                }
                yield return new WaitForSeconds(delay);
            }
            // With no category chosen, the first category is opened.
            if (GameManagerAppDrawing.Instance.CurrentCategory == null) {
                GameManagerAppDrawing.Instance.CurrentCategory = ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories[0];
            }

            // m_lastCategoryId starts as the text "null" and is cleared when the category menu
            // releases the drawings, so the first visit and each return build the tiles.
            if (m_lastCategoryId != GameManagerAppDrawing.Instance.CurrentCategory.id) {
                yield return InitDrawingSelectors();
                m_lastCategoryId = GameManagerAppDrawing.Instance.CurrentCategory.id;
            }

            Transform parent = drawingSelectorScroller.scrollRect.content;
            // Tiles are zeroed before the canvas is activated, so they do not appear at full size
            // before their scale tweens start.
            for (int c = 0; c < parent.childCount; c++) {
                parent.GetChild(c).localScale = Constants.Vectors.Zero;
            }
            // Background sprites and SVG renderers are set to alpha 0 and then faded to 1 over
            // 0.25 s.
            for (int c = 0; c < m_drawingsMenuBackSprites.Length; c++) {
                Color col = m_drawingsMenuBackSprites[c].color;
                col.a = 0;
                m_drawingsMenuBackSprites[c].color = col;
                m_drawingsMenuBackSprites[c].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
            }
            for (int c = 0; c < m_drawingsMenuBackSVGs.Length; c++) {
                Color col = m_drawingsMenuBackSVGs[c].color;
                col.a = 0;
                m_drawingsMenuBackSVGs[c].color = col;
                m_drawingsMenuBackSVGs[c].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
            }
            // The swap happens after the tiles are built, so the drawing canvas is only shown once
            // InitDrawingSelectors has finished.
            categorySelectorCanvas.gameObject.SetActive(false);
            categoryBackground.SetActive(false);
            mainMenuButton.gameObject.SetActive(false);
            goBackButton.gameObject.SetActive(true);
            drawingBackground.SetActive(true);
            drawingSelectorCanvas.gameObject.SetActive(true);
            float delay2 = 0;
            for (int c = 0; c < parent.childCount; c++) {
                parent.GetChild(c).DOScale(Constants.Vectors.One, 0.25f).SetEase(Ease.InOutSine).SetDelay(delay2);
                delay2 += 0.125f;
            }
            ScenesManager.Instance.FadeOut();
        }


        IEnumerator InitCategorySelectors() {
            Transform content = categorySelectorScroller.scrollRect.content;
            // Removes every tile except the drawing-of-the-week element, walking from the last
            // child; Destroy removes them at the end of the frame.
            for (int c = content.childCount - 1; c >= 0; c--) {
                if (content.GetChild(c).gameObject != drawingOfTheWeekUIElement.gameObject) {
                    Destroy(content.GetChild(c).gameObject);
                }
            }
            DrawingElementData drawingWeekData = ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.GetDrawingOfTheWeek();
            // Without a drawing of the week its element is destroyed; otherwise it is filled and
            // its saved painting is loaded in a separate coroutine that this one does not wait
            // for.
            if (drawingWeekData == null) {
                Destroy(drawingOfTheWeekUIElement.gameObject);
            } else {
                drawingOfTheWeekUIElement.Initialize(drawingWeekData);
                drawingOfTheWeekUIElement.name = drawingWeekData.id;
                StartCoroutine(drawingOfTheWeekUIElement.AssignSavedDrawings());
            }
            CategoryDrawingSelector element = null;
            // One tile per category in data order, each appended after the existing children and
            // marked with its isNew state.
            for (int c = 0; c < ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories.Length; c++) {
                element = Instantiate(categorySelectorElementPrefab);
                element.transform.SetParent(content);
                element.transform.localScale = Constants.Vectors.One;
                element.transform.localPosition = Constants.Vectors.Zero;
                element.Initialize(ScriptableObjectAddressable<DrawingsDataScriptableObject>.Instance.categories[c]);
                element.UpdateIsNewUI();
                element.transform.SetAsLastSibling();
            }

            yield return categorySelectorScroller.InitScrollerCR(null);
        }
        IEnumerator InitDrawingSelectors() {
            Transform content = drawingSelectorScroller.scrollRect.content;
            // Every drawing tile is removed, since the list is rebuilt for the current category.
            for (int c = content.childCount - 1; c >= 0; c--) {
                Destroy(content.GetChild(c).gameObject);
            }
            DrawingSelectPaintingAndLoadGameScene element = null;
            if (GameManagerAppDrawing.Instance.CurrentCategory != null) {
                // One tile per drawing of the current category; each tile's saved painting is
                // loaded before the next tile is made.
                for (int c = 0; c < GameManagerAppDrawing.Instance.CurrentCategory.drawings.Length; c++) {
                    element = Instantiate(drawingSelectorElementPrefab);
                    element.Initialize(GameManagerAppDrawing.Instance.CurrentCategory.drawings[c]);
                    element.transform.SetParent(content);
                    element.transform.localScale = Constants.Vectors.One;
                    element.transform.localPosition = Constants.Vectors.Zero;
                    yield return element.AssignSavedDrawings();
                }
            }
            // The scroller is initialized only after all tiles exist.
            yield return drawingSelectorScroller.InitScrollerCR(null);
        }
    }
}
