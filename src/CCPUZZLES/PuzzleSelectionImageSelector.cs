/*
 * A puzzle thumbnail in the selection menu. Initialize stores the data, hooks up the click, tints
 * the thumbnail by availability, then waits while the texture loads from Addressables; the load
 * calls SetPuzzleTexture. A click opens game mode selection with that texture when the puzzle is
 * free or the user is subscribed, and opens the full-version screen otherwise. OnDestroy releases
 * the loaded texture.
 */
using UnityEngine;
using UnityEngine.UI;

using CCPUZZLES.Managers;

using static ELLEDEX.UIManager;
using System.Collections;
using static ELLEDEX.Constants;

namespace CCPUZZLES
{
    public class PuzzleSelectionImageSelector : MonoBehaviour
    {
        public bool isPuzzleOfTheWeek;

        public Button button;
        public RawImage image;
        public Image frameImage;

        public Texture puzzleTexture;

        public PuzzleElementData puzzleData;

        /// <summary>
        /// The load step only advances when this is run as a coroutine. When text is given, each
        /// step appends a progress marker to it.
        /// </summary>
        public IEnumerator Initialize(PuzzleElementData puzzleData, Text text = null)
        {
            if (text)
            {
                text.text += "initializing puzzle data  -->  ";
            }

            this.puzzleData = puzzleData;

            if (text)
            {
                text.text += "copied data data  -->  ";
            }

            if (button == null)
            {
                // Falls back to a Button on the same object; if there is none, no click is wired.
                button = GetComponent<Button>();
            }

            if (button)
            {
                // Each call adds a listener, so initialising twice makes a click run
                // OnPuzzleClicked twice.
                button.onClick.AddListener(OnPuzzleClicked);
            }

            if (text)
            {
                text.text += "copied data data  -->  ";
            }

            SetProductIsAvailable(text);

            // Suspends until the load finishes; SetPuzzleTexture receives the texture as a
            // callback.
            yield return puzzleData.LoadTextureFromAddressables(SetPuzzleTexture, text);

            if (text)
            {
                text.text += "puzzle selection image selector initialized  -->  ";
            }
        }


        private void OnDestroy()
        {
            if(puzzleData != null && puzzleData.texture != null)
            {
                // The texture is released and the reference on the shared data is cleared, so
                // later checks treat it as not loaded.
                ELLEDEX.AddressablesManager.ReleaseAsset<Texture2D>(puzzleData.texture);
                puzzleData.texture = null;
            }
        }


        private void SetProductIsAvailable(Text text = null)
        {
            if (text)
            {
                text.text += "setting data available  -->  ";
            }

            if (text)
            {
                text.text += "in jalrito  -->  ";
            }

            // Uses the same availability rule as OnPuzzleClicked, so the tint matches what a click
            // will do.
            if (JALRITO.Managers.IAPEvraLioWorld.IsSubscribed || puzzleData.isFree)
            {
                if (text)
                {
                    text.text += "available  -->  ";
                }

                if (frameImage)
                    frameImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.availableFrameColor;

                image.color = Colors.White;
            }
            else
            {

                if (text)
                {
                    text.text += "not available  -->  ";
                }

                if (frameImage)
                    frameImage.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;

                // frameImage is optional here, but image is expected to be assigned.
                image.color = ScriptableObjectAddressable<PuzzlesDataScriptableObject>.Instance.unavailableGrayColor;
            }

            if (text)
            {
                text.text += "finished  -->  ";
            }

        }

        private void OnPuzzleClicked()
        {
            if (puzzleData.isFree || JALRITO.Managers.IAPEvraLioWorld.IsSubscribed)
            {
                // puzzleTexture remains null until the Addressables load has called back.
                Singleton<GameManagerAppPuzzles>.Instance.SelectedPuzzleTexture = puzzleTexture;
                Singleton<PuzzleSelectionMenuController>.Instance.OpenSelectGameModeMenu();
            }
            else
            {
                GetFullVersionTools.Open(false, CanvasTween.fromBottom);
            }

            // Runs in both branches, so a puzzle of the week clears the current category even when
            // it is locked.
            if (isPuzzleOfTheWeek)
            {
                Singleton<PuzzleSelectionMenuController>.Instance.CurrentCategory = null;
            }

        }

        private void SetPuzzleTexture(Texture2D texture)
        {

            puzzleTexture = texture;
            // The texture is kept even without an image, for use on click.
            if (image != null)
            {
                image.texture = puzzleTexture;
            }
        }
    }
}
