/*
 * Addressable data asset holding the categories, the dated featured puzzles and the frame colors.
 * GetPuzzleOfTheWeek picks a featured puzzle, with fallbacks to category puzzles.
 * CompareCategoriesSetNewAndSaveToLocalCR reads the last saved puzzles.json from the persistent
 * data path and flags categories that are absent or whose puzzle id list changed. It then notifies
 * a one-shot listener, overwrites the file through SaveCategoriesToJson and sets
 * comparedWithLocal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.UI;

namespace CCPUZZLES.Managers
{
    [CreateAssetMenu(fileName = "PuzzlesData.asset", menuName = "Custom/Puzzles Data", order = 1)]
    public class PuzzlesDataScriptableObject : ScriptableObjectAddressable<PuzzlesDataScriptableObject>
    {
        public CategoryPuzzlesData[] categories;
        public PuzzleOfTheWeekContainer[] puzzlesOfTheWeek;

        public Color availableFrameColor = Color.yellow;
        public Color unavailableAlphaColor = Color.white;
        public Color unavailableGrayColor = Color.white;

        const string puzzlesFileName = "puzzles.json";
        [Space]
        public Action OnCategoriesComparedWithLocal;
        /// <summary>
        /// Reset on each initialization; set true only at the end of the compare coroutine.
        /// </summary>
        public bool comparedWithLocal;

        public override void OnInitialized()
        {
            comparedWithLocal = false;
            base.OnInitialized();
        }

        /// <summary>
        /// Without featured entries, this scans categories from the end for a free one: with free
        /// flags [true,false,true] it uses index 2. If none is free it uses category 0, and with no
        /// categories it returns null. With featured entries, it returns the first one in date
        /// range, otherwise a random one.
        /// </summary>
        public PuzzleElementData GetPuzzleOfTheWeek(Text text)
        {
            if (text) text.text += "started getting puzzle of the week   -->   ";
            if (puzzlesOfTheWeek == null || puzzlesOfTheWeek.Length <= 0)
            {
                if (text) text.text += "puzle is null or empty   -->   ";
                if (categories != null && categories.Length > 0)
                {
                    for (int i = categories.Length - 1; i >= 0; i--)
                    {
                        if (categories[i].isFree)
                        {
                            if (text) text.text += "found random free puzzle   -->   ";
                            // The chosen category's puzzles array must be non-empty.
                            return categories[i].puzzles[DataManager.GetRandomRange(0, categories[i].puzzles.Length)];
                        }
                    }
                    if (text) text.text += "found random puzzle   -->   ";
                    return categories[0].puzzles[DataManager.GetRandomRange(0, categories[0].puzzles.Length)];

                }
                if (text) text.text += "no puzzle found   -->   ";
                return null;
            }

            for (int i = 0; i < puzzlesOfTheWeek.Length; i++)
            {
                if (puzzlesOfTheWeek[i].IsInRange())
                {
                    if (text) text.text += "found puzzle of the week in range!   -->   ";
                    return puzzlesOfTheWeek[i].data;
                }
            }

            if (text) text.text += "no puzzle found in range, returning puzzle of the week random   -->   ";
            return puzzlesOfTheWeek[DataManager.GetRandomRange(0, puzzlesOfTheWeek.Length)].data;
        }

        #region Saving and comparing

        /// <summary>
        /// One saved record: the category id and its puzzle ids in order.
        /// </summary>
        [Serializable]
        public class CategoryJsonContainer
        {
            public string categoryId = string.Empty;
            public string[] puzzleIds;

            public CategoryJsonContainer(string name, int numberOfPuzzles)
            {
                categoryId = name;
                puzzleIds = new string[numberOfPuzzles];
            }
        }

        /// <summary>
        /// JsonUtility serializes this wrapper object, with the array held in a field.
        /// </summary>
        [Serializable]
        class CategoriesJsonContainer
        {
            public CategoryJsonContainer[] categories;
        }

        public IEnumerator CompareCategoriesSetNewAndSaveToLocalCR(Text text)
        {
            var localPath = Constants.LocalUrls.PersistentDataPath + puzzlesFileName;

            // With no saved file, the isNew values stay as authored and are only logged.
            if (File.Exists(localPath))
            {
                using (WWW www = WWWUtility.GetFromLocalUrl(localPath))
                {
                    yield return www;
                    var json = www.text;

                    var localContainer = JsonUtility.FromJson<CategoriesJsonContainer>(json);

                    if (localContainer != null)
                    {
                        var oldCategories = localContainer.categories;
                        for (int i = 0; i < categories.Length; i++)
                        {
                            if (categories[i] != null)
                            {
                                bool found = false;
                                for (int j = 0; j < oldCategories.Length; j++)
                                {
                                    if (categories[i].id == oldCategories[j].categoryId)
                                    {
                                        var oldPuzzlesIds = oldCategories[j].puzzleIds;

                                        var currentPuzzlesIds = categories[i].GetPuzzlesIds();

                                        // The category is new when the saved ids differ from the
                                        // current ones in count, order or any value.
                                        categories[i].isNew = !oldPuzzlesIds.SequenceEqual(currentPuzzlesIds);

                                        found = true;
                                        break;
                                    }
                                }

                                // A category id missing from the saved file counts as new.
                                if (!found)
                                {
                                    categories[i].isNew = true;
                                }

                                ConsoleProDebug.LogToFilter("category " + categories[i].id + " is new: " + categories[i].isNew, "Player");

                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < categories.Length; i++)
                {
                    if (categories[i] != null)
                        ConsoleProDebug.LogToFilter("category " + categories[i] + " is new: " + categories[i].isNew, "Player");
                }
            }

            // Listeners see the updated isNew flags before the file is overwritten; the listener
            // fires once and is then cleared.
            if (OnCategoriesComparedWithLocal != null)
            {
                OnCategoriesComparedWithLocal();
                OnCategoriesComparedWithLocal = null;
            }

            // The file is overwritten with the current lists, so the next run compares against
            // this run; a category stops being new unless it changes again.
            SaveCategoriesToJson();

            comparedWithLocal = true;
        }

        /// <summary>
        /// Writes one record per category, keeping array positions. A null category becomes id
        /// "null" with no puzzles, and an empty puzzle id is saved as "null".
        /// </summary>
        public void SaveCategoriesToJson()
        {
            CategoriesJsonContainer container = new CategoriesJsonContainer();
            container.categories = new CategoryJsonContainer[this.categories.Length];

            for (int i = 0; i < container.categories.Length; i++)
            {
                if (categories[i] != null)
                {
                    container.categories[i] = new CategoryJsonContainer(this.categories[i].id, this.categories[i].puzzles.Length);

                    for (int j = 0; j < container.categories[i].puzzleIds.Length; j++)
                    {
                        if (!string.IsNullOrEmpty(this.categories[i].puzzles[j].id))
                        {
                            container.categories[i].puzzleIds[j] = this.categories[i].puzzles[j].id;
                        }
                        else
                        {
                            container.categories[i].puzzleIds[j] = "null";
                        }
                    }
                }
                else
                {
                    container.categories[i] = new CategoryJsonContainer("null", 0);
                }
            }

            var json = JsonUtility.ToJson(container);
            var path = Constants.LocalUrls.PersistentDataPath + puzzlesFileName;

            File.WriteAllText(path, json);
        }

        #endregion
    }
}
