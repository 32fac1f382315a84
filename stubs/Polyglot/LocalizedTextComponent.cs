// Stand-in for Polyglot's LocalizedTextComponent base (the plug-in is not on this machine): on enable it registers with Localization and sets its component's text from its key.
using UnityEngine;

namespace Polyglot
{
    public abstract class LocalizedTextComponent<T> : MonoBehaviour, ILocalize where T : Component
    {
        [SerializeField] T text;
        [SerializeField] bool maintainTextAlignment;
        [SerializeField] string key;

        // The component is found on the object when unset, as the editor's Reset does.
        public void OnEnable()
        {
            if (text == null) text = GetComponent<T>();
            Localization.Instance.AddOnLocalizeEvent(this);
        }

        protected abstract void SetText(T component, string value);

        protected abstract void UpdateAlignment(T component, LanguageDirection direction);

        public void OnLocalize()
        {
            SetText(text, Localization.Get(key));
            if (text != null && !maintainTextAlignment) UpdateAlignment(text, Localization.Instance.SelectedLanguageDirection);
        }
    }
}
