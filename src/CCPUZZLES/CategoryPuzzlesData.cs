/*
 * Serializable records for puzzle categories, single puzzles and dated featured puzzles, plus the
 * texture loading for a single puzzle. PuzzleElementData first searches AddressablesManager's list
 * of already loaded objects for an entry named after its path and reuses it. If there is no usable
 * entry, it requests the asset and receives the result in OnTextureLoaded. Callers queue callbacks
 * in a shared delegate, and the delegate is cleared after one delivery. PuzzleOfTheWeekContainer
 * decides whether the current local time falls between two date strings.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ELLEDEX;
using UnityEngine.ResourceManagement;

namespace CCPUZZLES
{
    [System.Serializable]
    public class CategoryPuzzlesData
    {
        public string id;
        public bool isFree;
        public bool isNew;
        public Sprite categorySprite;
        public PuzzleElementData[] puzzles;

        /// <summary>
        /// Returns ids in the same order as puzzles, turning null or empty ids into string.Empty so
        /// the result holds no nulls. The puzzles array and each of its entries must be non-null,
        /// or this throws. PuzzlesDataScriptableObject compares this list with the saved one.
        /// </summary>
        public string[] GetPuzzlesIds()
        {
            string[] puzzlesIds = new string[puzzles.Length];

            for (int i = 0; i < puzzlesIds.Length; i++)
            {
                puzzlesIds[i] = !string.IsNullOrEmpty(puzzles[i].id) ? puzzles[i].id : string.Empty;
            }

            return puzzlesIds;
        }
    }

    [System.Serializable]
    public class PuzzleElementData
    {
        public string id;
        public bool isFree;
        public string resourcePath;
        public Texture2D texture;

        /// <summary>
        /// Gathers the callbacks of every LoadTextureFromAddressables call until a texture is
        /// delivered. It is then set to null, so each callback fires at most once.
        /// </summary>
        private UnityAction<Texture2D> m_onTextureLoaded;

        public PuzzleElementData(string id, string resourcePath)
        {
            this.id = id;
            this.resourcePath = resourcePath;
        }

        public void SetId(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Must be run as a coroutine. When textDebug is given, each step appends a trace to its
        /// text.
        /// </summary>
        public IEnumerator LoadTextureFromAddressables(UnityAction<Texture2D> onLoaded, Text textDebug = null)
        {

            if (textDebug) textDebug.text += "loading texture from addressable  -->  ";

            if (onLoaded != null) m_onTextureLoaded += onLoaded;

            // An empty path falls back to the id and is written back to the field, so later calls
            // use the id as the path directly.
            if (string.IsNullOrEmpty(resourcePath))
            {
                resourcePath = id;
            }

            var path = resourcePath;

            if (textDebug) textDebug.text += "path is" + path + "  -->  ";

            ConsoleProDebug.LogToFilter("Add maybe unload textures when closing a category, to avoid having multiple textures loaded", "NotImplemented");

            // Linear search by object name; index stays -1 when no loaded object has exactly this
            // name.
            int index = -1;
            var count = AddressablesManager.Instance.loadedObjects.Count;
            for (int i = 0; i < count; i++)
            {
                if (AddressablesManager.Instance.loadedObjects[i].name.Equals(path))
                {
                    if (textDebug) textDebug.text += "found in local  -->  ";
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                if (textDebug) textDebug.text += "not found in local. loading asset in path: " + path + "  -->  ";
                // Waits for the load request; the texture and the callbacks are handled in
                // OnTextureLoaded.
                yield return AddressablesManager.LoadAsset<Texture2D>(path, OnTextureLoaded);

                if (textDebug) textDebug.text += "finished loading addressable  -->  ";
            }
            else
            {
                if (textDebug) textDebug.text += "getting texture form locals  -->  ";
                var tempTextur = (Texture2D)AddressablesManager.Instance.loadedObjects[index].addressable;
                // The cached entry is used only if it casts to a texture and someone is waiting
                // for it. Otherwise the asset is requested again.
                if (tempTextur != null && m_onTextureLoaded != null)
                {
                    if (textDebug) textDebug.text += "calling callbacks  -->  ";
                    texture = tempTextur;
                    m_onTextureLoaded(tempTextur);
                    m_onTextureLoaded = null;
                }
                else
                {
                    if (textDebug) textDebug.text += "trying last time to load texture  -->  ";
                    yield return AddressablesManager.LoadAsset<Texture2D>(path, OnTextureLoaded);
                }

                if (textDebug) textDebug.text += "finished loading texture addressable  -->  ";
            }
        }

        /// <summary>
        /// On success, stores the texture and fires the queued callbacks once. If no callback is
        /// queued, the result is not stored and an error is logged. Any other status only logs an
        /// error.
        /// </summary>
        private void OnTextureLoaded(IAsyncOperation<Texture2D> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                if (m_onTextureLoaded != null)
                {
                    texture = op.Result;
                    m_onTextureLoaded(op.Result);
                    m_onTextureLoaded = null;
                }
                else
                {
                    Debug.LogError("texture is null");
                }
            }
            else
            {
                Debug.LogError("PUZZLE NOT FOUND");
            }
        }
    }

    [System.Serializable]
    public class PuzzleOfTheWeekContainer
    {
        public PuzzleElementData data;
        [Tooltip("format is dd-MM-yy. Example 14-02-18 for 14th february 2018")]
        public string startingDate = "dd-MM-yy";
        [Tooltip("format is dd-MM-yy. Example 14-02-18 for 14th february 2018")]
        public string endingDate = "dd-MM-yy";

        /// <summary>
        /// The dates are parsed as dd-MM-yy when written with a two-digit year, as the tooltip shows,
        /// and as dd-MM-yyyy otherwise; whether both range ends count depends on DateIsBetweenRange.
        /// </summary>
        public bool IsInRange()
        {
            var from = ELLEDEX.Functions.Date.ToDateTime(startingDate, startingDate != null && startingDate.Length == 8 ? "dd-MM-yy" : "dd-MM-yyyy");
            var to = ELLEDEX.Functions.Date.ToDateTime(endingDate, endingDate != null && endingDate.Length == 8 ? "dd-MM-yy" : "dd-MM-yyyy");
            // Compared against local time, not UTC.
            var date = System.DateTime.Now;

            return ELLEDEX.Functions.Date.DateIsBetweenRange(date, from, to);
        }
    }
}
