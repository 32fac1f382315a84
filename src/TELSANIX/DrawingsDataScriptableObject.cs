/*
 * Holds the drawing categories and a schedule of drawings of the week, picks the current drawing
 * of the week, and marks categories as new by comparing their drawing ids with a JSON snapshot in
 * persistent data. CompareCategoriesSetNewAndSaveToLocalCR reads the snapshot and sets isNew for
 * each category. It then calls OnCategoriesComparedWithLocal once and overwrites the snapshot
 * through SaveCategoriesToJson, so the next comparison sees the current lists.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.Networking;

namespace TELSANIX {
    [CreateAssetMenu(fileName = "DrawingsData.asset", menuName = "Custom/Drawings Data", order = 1)]
    public class DrawingsDataScriptableObject : ScriptableObjectAddressable<DrawingsDataScriptableObject> {

        /// <summary>
        /// Snapshot of one category: its id and its drawing ids in order, with the array sized to
        /// the drawing count.
        /// </summary>
        [Serializable]
        public class CategoryJsonContainer {
            public string[] drawingIds;
            public string categoryId = string.Empty;
            public CategoryJsonContainer(string name, int numberOfDrawings) {
                categoryId = name;
                drawingIds = new string[numberOfDrawings];
            }
        }

        /// <summary>
        /// Wrapper object for the category array, since JsonUtility serializes objects rather than
        /// bare arrays.
        /// </summary>
        [Serializable]
        class CategoriesJsonContainer {
            public CategoryJsonContainer[] categories;
        }

        const string drawingsFileName = "drawings.json";

        public Color blockedElementColor = Color.white;
        public CategoryDrawingData[] categories;
        public DrawingOfTheWeekContainer[] drawingsOfTheWeek;
        /// <summary>
        /// One-shot callback: the comparison invokes it and then sets it to null.
        /// </summary>
        public System.Action OnCategoriesComparedWithLocal;
        /// <summary>
        /// False while a comparison is running and true once the snapshot has been saved.
        /// </summary>
        public bool comparedWithLocal = false;

        public DrawingElementData GetDrawingOfTheWeek() {
            // With no schedule, a random drawing of the last free category is chosen, or of the
            // first category if none is free; null is returned only when there are no categories.
            if (drawingsOfTheWeek == null || drawingsOfTheWeek.Length <= 0) {
                //look for the last free category
                if (categories != null && categories.Length > 0) {
                    for (int c = categories.Length - 1; c >= 0; c--) {
                        if (categories[c].isFreeCategory) {
                            return categories[c].drawings[DataManager.GetRandomRange(0, categories[c].drawings.Length)];
                        }
                    }
                    //if none was found, search from the start
                    return categories[0].drawings[DataManager.GetRandomRange(0, categories[0].drawings.Length)];
                } else {
                    return null;
                }
            }
            // The first scheduled entry whose dates include today wins, in array order; if none
            // does, a random entry is returned.
            for (int c = 0; c < drawingsOfTheWeek.Length; c++) {
                if (drawingsOfTheWeek[c].IsInRange()) {
                    return drawingsOfTheWeek[c].data;
                }
            }
            return drawingsOfTheWeek[DataManager.GetRandomRange(0, drawingsOfTheWeek.Length)].data;
        }

        public IEnumerator CompareCategoriesSetNewAndSaveToLocalCR() {
            string path = Constants.LocalUrls.PersistentDataPath + drawingsFileName;
            comparedWithLocal = false;
            // Without a snapshot, the isNew flags keep their current values and are only logged.
            if (System.IO.File.Exists(path)) {
                using (WWW www = WWWUtility.GetFromLocalUrl(path)) {
                    yield return www;

                    string json = www.text.ToString();
                    CategoriesJsonContainer container = JsonUtility.FromJson<CategoriesJsonContainer>(json);
                    if (container != null) {
                        CategoryJsonContainer[] categoryContainers = container.categories;
                        if (categoryContainers != null) {
                            for (int c = 0; c < categories.Length; c++) {
                                if (categories[c] != null) {
                                    bool found = false;
                                    for (int c2 = 0; c2 < categoryContainers.Length; c2++) {
                                        // Categories match by id; isNew is set when the drawing id
                                        // lists differ in length, content or order, so a saved [a,
                                        // b] against a current [b, a] counts as new.
                                        if (categories[c].id == categoryContainers[c2].categoryId) {
                                            string[] localDrawingIds = categoryContainers[c2].drawingIds;
                                            string[] fileDrawingIds = categories[c].GetDrawingIds();
                                            categories[c].isNew = !localDrawingIds.SequenceEqual(fileDrawingIds);
                                            found = true;
                                            break;
                                        }
                                    }
                                    // A category absent from the snapshot is new.
                                    if (!found) {
                                        categories[c].isNew = true;
                                    }
                                    ConsoleProDebug.LogToFilter("category " + categories[c].id + " is new: " + categories[c].isNew, "Player");
                                }
                            }
                        }
                    }
                }
            } else {
                for (int c = 0; c < categories.Length; c++) {
                    if (categories[c] != null)
                        ConsoleProDebug.LogToFilter("category " + categories[c] + " is new: " + categories[c].isNew, "Player");
                }
            }
            // The callback runs before the snapshot is rewritten.
            if (OnCategoriesComparedWithLocal != null) {
                OnCategoriesComparedWithLocal();
                OnCategoriesComparedWithLocal = null;
            }
            SaveCategoriesToJson();
            comparedWithLocal = true;
        }
        public void SaveCategoriesToJson() {
            CategoriesJsonContainer container = new CategoriesJsonContainer();
            // One entry per category slot, so array positions match; a null slot is written as id
            // "null" with no drawings, and a drawing with an empty id is written as "null".
            container.categories = new CategoryJsonContainer[this.categories.Length];
            for (int c = 0; c < container.categories.Length; c++) {
                if (this.categories[c] != null) {
                    container.categories[c] = new CategoryJsonContainer(this.categories[c].id, this.categories[c].drawings.Length);
                    for (int j = 0; j < container.categories[c].drawingIds.Length; j++) {
                        if (!string.IsNullOrEmpty(this.categories[c].drawings[j].id)) {
                            container.categories[c].drawingIds[j] = this.categories[c].drawings[j].id;
                        } else {
                            container.categories[c].drawingIds[j] = "null";
                        }
                    }
                } else {
                    container.categories[c] = new CategoryJsonContainer("null", 0);
                }
            }
            string json = JsonUtility.ToJson(container);
            string path = Constants.LocalUrls.PersistentDataPath + drawingsFileName;
            // Overwrites any previous snapshot at the same path that the comparison reads.
            File.WriteAllText(path, json);
        }
    }
}
