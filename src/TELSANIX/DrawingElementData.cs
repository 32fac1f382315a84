/*
 * Describes one drawing by id, SVG address and free flag, keeps a saved painting texture and
 * sprite, and loads its SVG asset through AddressablesManager. LoadSVGAssetFromAddressables queues
 * the caller's callback and reuses an object from AddressablesManager's loaded list when its name
 * matches the address. Otherwise it starts a load whose completion goes to OnTextureLoaded. Either
 * path stores the asset in svgAsset, calls the queued callbacks once and then clears them.
 */
using System;
using System.Collections;
using ELLEDEX;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement;

namespace TELSANIX {
    [Serializable]
    public class DrawingElementData {
        public string id;
        public string svgAssetAddress;
        public SVGAsset svgAsset;
        public bool isFree;
        public bool scaleIsVertical;
        //data for painting saves
        [HideInInspector]
        public Texture2D savedDrawingTexture2D;
        [HideInInspector]
        public Sprite savedDrawingSprite;

        /// <summary>
        /// Callbacks queued by LoadSVGAssetFromAddressables; several calls made before a load
        /// finishes all get the same asset, then the field is reset to null.
        /// </summary>
        UnityAction<SVGAsset> m_onTextureLoaded;

        public DrawingElementData(string id, SVGAsset svgAsset, bool isFree) {
            this.id = id;
            this.svgAsset = svgAsset;
            this.isFree = isFree;
        }

        public void SetId(string id) { this.id = id; }
        public void SetIsFree(bool isFree) { this.isFree = isFree; }
        /// <summary>
        /// Empty id gives an empty name; otherwise the id plus .png, so id "cat01" gives
        /// "cat01.png".
        /// </summary>
        public string SavedFilename {
            get {
                if (string.IsNullOrEmpty(id)) {
                    return string.Empty;
                } else {
                    return id + ".png";
                }
            }
        }
        public IEnumerator LoadSVGAssetFromAddressables(UnityAction<SVGAsset> onLoaded) {
            if (onLoaded != null) {
                m_onTextureLoaded += onLoaded;
            }

            // An unset address falls back to the id and is stored, so later calls use the same
            // key.
            if (string.IsNullOrEmpty(svgAssetAddress)) {
                svgAssetAddress = id;
            }
            string path = svgAssetAddress;
            ConsoleProDebug.LogToFilter("Add maybe unload textures when closing a category, to avoid having multiple textures loaded", "NotImplemented");
            int index = -1;
            int count = AddressablesManager.Instance.loadedObjects.Count;
            for (int i = 0; i < count; i++) {
                if (AddressablesManager.Instance.loadedObjects[i].name.Equals(path)) {
                    index = i;
                    break;
                }
            }
            if (index < 0) {
                yield return AddressablesManager.LoadAsset<UnityEngine.Object>(path, OnTextureLoaded, false);
            } else {
                SVGAsset svgAssetLoaded = (SVGAsset)AddressablesManager.Instance.loadedObjects[index].addressable;
                // A cached object is only used when there is a callback to call; with none queued
                // the asset is loaded again.
                if (svgAssetLoaded != null && m_onTextureLoaded != null) {
                    svgAsset = svgAssetLoaded;
                    m_onTextureLoaded(svgAssetLoaded);
                    m_onTextureLoaded = null;
                } else {
                    yield return AddressablesManager.LoadAsset<UnityEngine.Object>(path, OnTextureLoaded, false);
                }
            }
        }
        void OnTextureLoaded(UnityEngine.ResourceManagement.IAsyncOperation<UnityEngine.Object> op) {
            if (op.Status == AsyncOperationStatus.Succeeded) {
                if (m_onTextureLoaded != null) {
                    svgAsset = (SVGAsset)op.Result;
                    m_onTextureLoaded(svgAsset);
                    m_onTextureLoaded = null;
                } else {
                    Debug.LogError("texture is null");
                }

            } else {
                Debug.LogError("Drawing NOT FOUND");
            }
        }
    }
}
