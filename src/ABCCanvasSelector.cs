/*
 * Switches a two-tab menu between a letters panel and a numbers panel. Start applies the initial
 * selectedLetters state and wires each button to SelectMenu. SelectMenu shows one panel and hides
 * the other, brings the chosen button to the front and enlarges it, and prepares that panel's
 * scroller. The first time a panel is shown its scroller gets InitScroller; later visits call
 * ResetStartPositionValues instead.
 */
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

public class ABCCanvasSelector : MonoBehaviour {

    public Button lettersButton, numbersButton;

    public GameObject lettersMenuParent, numbersMenuParent;

    public UIScrollLooper lettersScroller, numbersScroller;

    public float selectedTargetScale = 1.25f;

    public bool selectedLetters = true;

    private void Start() {
        SelectMenu(selectedLetters);
        numbersButton.onClick.AddListener(SelectNumbers);
        lettersButton.onClick.AddListener(SelectLetters);
    }

    private void SelectLetters() {
        SelectMenu(true);
    }

    private void SelectNumbers() {
        SelectMenu(false);
    }

    private void SelectMenu(bool selectLetters) {
        selectedLetters = selectLetters;
        lettersMenuParent.gameObject.SetActive(selectedLetters);
        numbersMenuParent.gameObject.SetActive(!selectedLetters);
        if (selectLetters) {
            // Moving the button to the last sibling draws it over the other button, because later
            // UI siblings render on top.
            lettersButton.transform.SetAsLastSibling();
            if (!lettersScroller.scrollerPrepared) {
                lettersScroller.InitScroller();
            } else {
                lettersScroller.ResetStartPositionValues();
            }
            // With the default selectedTargetScale of 1.25, the chosen button becomes Vectors.One
            // times 1.25, while the other button goes back to Vectors.One.
            lettersButton.transform.localScale = Vectors.One * selectedTargetScale;
            numbersButton.transform.localScale = Vectors.One;
        } else {
            numbersButton.transform.SetAsLastSibling();
            if (!numbersScroller.scrollerPrepared) {
                numbersScroller.InitScroller();
            } else {
                numbersScroller.ResetStartPositionValues();
            }
            lettersButton.transform.localScale = Vectors.One;
            numbersButton.transform.localScale = Vectors.One * selectedTargetScale;
        }
    }
}
