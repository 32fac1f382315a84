/*
 * Applies a color to each listed slot of the attached SkeletonAnimation. In the editor this
 * happens on every Update; in play mode it happens once on enable and then every frame only while
 * update is true. Slot names not found in the skeleton are skipped.
 */
using UnityEngine;
using Spine.Unity;

[ExecuteInEditMode]
[RequireComponent(typeof(SkeletonAnimation))]
public class SkeletonSlotColorFilling : MonoBehaviour
{
    public bool update;
    SkeletonAnimation skeletonAnimation;

    [System.Serializable]
    public class SlotNameAndColor
    {
        public string slotName;
        public Color color = Color.white;
    }

    public SlotNameAndColor[] filledSlots;

    void OnEnable()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();

        if (Application.isPlaying)
        {
            UpdateSlotColors();
        }
    }

    void Update()
    {
        if (!Application.isPlaying || update)
        {
            UpdateSlotColors();
        }
    }

    public void UpdateSlotColors()
    {
        if (skeletonAnimation == null || skeletonAnimation.skeleton == null) { return; }
        if (filledSlots == null || filledSlots.Length <= 0) { return; }

        for (int i = 0; i < filledSlots.Length; i++)
        {
            // Colors are set on each pass rather than stored, so anything else that changes these
            // slot colors is overwritten on the next pass.
            if (skeletonAnimation.skeleton.FindSlot(filledSlots[i].slotName) != null)
            {
                skeletonAnimation.skeleton.FindSlot(filledSlots[i].slotName).SetColor(filledSlots[i].color);
            }
        }
    }
}
