/*
 * Ties a UI button to a drawing color and its darker and brighter variants: Init stores the
 * DrawingController and registers the click, and each click passes this selector to the controller
 * before calling its OnColorChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TELSANIX {
    [Serializable]
    public class DrawingColorSelector {
        public string name;
        public Color color = Color.white;
        public Color darkerColor = Color.white;
        public Color brighterColor = Color.white;
        public Button button;
        public bool assignColorFromImageColor;
        DrawingController m_selector;
        public void Init(DrawingController selector) {
            m_selector = selector;
            if (button) {
                button.onClick.AddListener(SelectColor);
            }
            // Copies the button's Image color over color; a missing button or Image is caught and
            // only logged.
            if (assignColorFromImageColor) {
                try {
                    color = button.GetComponent<Image>().color;
                } catch {
                    Debug.LogError("could not find color component auto assignation");
                }
            }
        }
        public void SelectColor() {
            if (m_selector) {
                m_selector.SetColorSelector(this);
                m_selector.OnColorChanged();
            }
        }
    }
}
