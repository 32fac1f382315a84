/*
 * Serializable description of one selectable game. It holds identifiers for loading it, free and
 * local flags, world, title and icon sprites, planet size and offset, and Spine skeleton,
 * animation and skin names set in the Unity inspector. The copy constructor and CopyFromThis
 * duplicate the same seven fields: bundle name, world, title and icon sprites, planet size and
 * offset, and the free flag. Every other field keeps its default.
 */
using MM.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace JALRITO
{
    [System.Serializable]
    public class GameSelectionCellDto
    {
        [Header("App Data")]
        public Apps.CurrentAppName AppName;
        public string         AppBundleName;
        public string         SceneToLoadAddress;
        public string         ExtraAssetFromOtherAddressable;
        public int            AssetBundleId;
        
        public bool           IsFreeGame;
        public bool           IsLocalGame;
        
        public Sprite         WorldImage;
        public Sprite         TitleSprite;
        public Sprite         IconGameSprite;
        
        [HideInInspector]
        public int            Index;
        public bool AutoFadeOutSceneOnceLoaded = true;

        [Header("Animations")]
        public Spine.Unity.SkeletonDataAsset SkeletonDataAsset;
        public Spine.Unity.SkeletonGraphic skeleton;

        public Vector2 PlanetSize                       = new Vector2(1080, 1080);
        public Vector2 PlanetOffset                     = new Vector2(0, 0);

        /// <summary>
        /// The dataField argument names the skeleton field that the Spine attribute reads animation
        /// names from for the inspector picker.
        /// </summary>
        [Spine.Unity.SpineAnimation(dataField: "skeleton")] public string idleAnimation                     = "idle";
        [Spine.Unity.SpineAnimation(dataField: "skeleton")] public string selectedAnimation                 = "action";
        [Spine.Unity.SpineAnimation(dataField: "skeleton")] public string selectedIdleAnimation             = "idle_end";

        public float delayAnimationTimeWhenClicked = 0.5f;
        [Spine.Unity.SpineSkin(dataField: "skeleton")] public string skinName                       = "default";

        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so this keeps new
        /// GameSelectionCellDto() available, as CopyFromThis uses it.
        /// </summary>
        public GameSelectionCellDto()
        { }

        public GameSelectionCellDto(GameSelectionCellDto copyFrom)
        {
            AppBundleName = copyFrom.AppBundleName;

            // Sprites are copied as references, so both objects share the same assets; the Vector2
            // size and offset are copied by value.
            WorldImage    = copyFrom.WorldImage;
            TitleSprite   = copyFrom.TitleSprite;
            PlanetSize    = copyFrom.PlanetSize;
            PlanetOffset = copyFrom.PlanetOffset;
            IconGameSprite = copyFrom.IconGameSprite;
            IsFreeGame = copyFrom.IsFreeGame;
        }

        public GameSelectionCellDto CopyFromThis()
        {
            var newObj       = new GameSelectionCellDto();
            newObj.AppBundleName = AppBundleName;
            newObj.PlanetOffset = PlanetOffset;
            newObj.WorldImage   = WorldImage;
            newObj.PlanetSize = PlanetSize;
            newObj.TitleSprite = TitleSprite;
            newObj.IconGameSprite = IconGameSprite;
            newObj.IsFreeGame = IsFreeGame;
            return newObj;
        }
    }
}
