using System.Collections.Generic;
using UnityEngine;

namespace CR.Managers
{
    /// <summary>
    /// The UI panels (offer, parents, popups) that hide the Roadworks world: while one of them shows,
    /// taps on the world are not acted on.
    /// </summary>
    public static class BlockingCanvasRoadworksManager
    {
        static readonly List<CanvasGroup> panels = new List<CanvasGroup>();

        public static void AddPanel(CanvasGroup panel)
        {
            if (panel != null && !panels.Contains(panel))
                panels.Add(panel);
        }

        public static void RemovePanel(CanvasGroup panel)
        {
            panels.Remove(panel);
        }

        /// <summary>
        /// False while any listed panel is active and visible.
        /// </summary>
        public static bool ColliderIsAllowed()
        {
            panels.RemoveAll(panel => panel == null);
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].gameObject.activeInHierarchy && panels[i].alpha > 0f)
                    return false;
            }
            return true;
        }
    }
}
