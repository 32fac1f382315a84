// Stand-in for Spine-Unity's inspector attributes (the Spine runtime is not on this machine): they only mark fields; nothing reads them here.
using System;

namespace Spine.Unity
{
    /// <summary>
    /// Derives straight from Attribute here, whereas Spine-Unity's base class derives from Unity's
    /// PropertyAttribute, so no inspector drawer is tied to these fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public abstract class SpineAttributeBase : Attribute
    {
        public string dataField = "";
        public string startsWith = "";
        public bool includeNone = true;
        public bool fallbackToTextField = false;
    }

    public class SpineAnimation : SpineAttributeBase
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineSkin : SpineAttributeBase
    {
        public bool defaultAsEmptyString = false;
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false, bool defaultAsEmptyString = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField; this.defaultAsEmptyString = defaultAsEmptyString;
        }
    }

    public class SpineSlot : SpineAttributeBase
    {
        public bool containsBoundingBox = false;
        public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBox = false, bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.containsBoundingBox = containsBoundingBox; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineBone : SpineAttributeBase
    {
        public SpineBone(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.startsWith = startsWith; this.dataField = dataField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
        }
    }

    public class SpineAttachment : SpineAttributeBase
    {
        public bool returnAttachmentPath = false;
        public bool currentSkinOnly = false;
        public bool placeholdersOnly = false;
        public string skinField = "";
        public string slotField = "";

        public SpineAttachment(bool currentSkinOnly = true, bool returnAttachmentPath = false, bool placeholdersOnly = false, string slotField = "", string dataField = "", string skinField = "", bool includeNone = true, bool fallbackToTextField = false)
        {
            this.currentSkinOnly = currentSkinOnly; this.returnAttachmentPath = returnAttachmentPath; this.placeholdersOnly = placeholdersOnly;
            this.slotField = slotField; this.dataField = dataField; this.skinField = skinField; this.includeNone = includeNone; this.fallbackToTextField = fallbackToTextField;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAtlasRegion : Attribute
    {
        public string atlasAssetField;
        public SpineAtlasRegion(string atlasAssetField = "") { this.atlasAssetField = atlasAssetField; }
    }
}
