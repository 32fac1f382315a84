/*
 * Static helpers that turn textures, Resources assets and finished WWW downloads into Sprites or
 * Textures, strip null entries from lists, and search a GameObject's own, child and parent
 * components in that order. The download helpers return a caller-supplied fallback when the
 * response has no bytes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SVGImporter;
using System;

namespace ELLEDEX.Functions
{
    public static class ComponentUtility
    {
        public static Sprite CreateSpriteFromTexture(Texture2D texture){
            // The sprite covers the whole texture, with its pivot at the center (0.5, 0.5).
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one*0.5f);
        }

        public static Sprite GetSpriteFromResources(string path){
            Sprite sprite = null;
            try
            {
                // Resources.Load resolves the path relative to a Resources folder; the result may
                // be null, so callers must check it.
                sprite = Resources.Load<Sprite>(path);
            }
            catch
            {
                Debug.LogError("path " + path + " is not correct while finding texture, returning null");
            }
            return sprite;
        }

		public static Texture GetTextureFromResources(string path){
			Texture sprite = null;
			try
			{
				sprite = Resources.Load<Texture>(path);
			}
			catch
			{
				Debug.LogError("path " + path + " is not correct while finding texture, returning null");
			}
			return sprite;
		}

        public static Sprite CreateSpriteFromWWW(WWW www, Sprite fallbackSprite, string filepath = ""){
            if (www.bytes.Length > 0)
            {
                // The 256x256 size is only a starting allocation; LoadImageIntoTexture resizes the
                // texture to match the downloaded image.
                Texture2D texture = new Texture2D(256, 256, TextureFormat.ARGB32, false);

                Debug.Log("Done loading image from :" + filepath);
                www.LoadImageIntoTexture(texture);

                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                Debug.Log("texture recuperation failed: " + filepath);
                return fallbackSprite;
            }
        }

        public static Texture CreateTextureFromWWW(WWW www, Texture fallbackTexture, string filepath = "", int width = 256, int height = 256)
        {
            if (www.bytes.Length > 0)
            {
                try
                {
                    return www.texture;
                }
                catch
                {
                    Debug.Log("first method didnt work");
                    Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);

                    Debug.Log("Done loading image from :" + filepath);
                    www.LoadImageIntoTexture(texture);

                    return texture;
                }
            }
            else
            {
                Debug.Log("texture recuperation failed: " + filepath);
                return fallbackTexture;
            }
        }

        public static List<T> CleanEmptyElementsFromList<T>(List<T> listToClean){
            for (int i = 0; i < listToClean.Count; i++)
            {
                // After a null at index i is removed, i-- makes the next pass check the same index
                // again, which now holds the following element; for [a, null, null, b] both nulls
                // go and [a, b] is left. The list is changed in place, and the same instance is
                // returned.
                if (listToClean[i] == null)
                {
                    listToClean.Remove(listToClean[i]);
                    i--;
                }
            }

            return listToClean;
        }

        public static T GetComponentInAll<T>(this Transform transform) where T : UnityEngine.Object, new()
        {
            // The search order is self, then children, then parents; GetComponentInChildren and
            // GetComponentInParent both check this object too, and null is returned only if none
            // of the three finds T.
            T component = transform.GetComponent<T>();

            if (component == null)
            {
                component = transform.GetComponentInChildren<T>();
            }

            if (component == null)
            {
                component = transform.GetComponentInParent<T>();
            }

            return component;
        }

        public static T GetComponentInAll<T>(this GameObject go) where T : UnityEngine.Object, new()
        {
            T component = go.GetComponent<T>();

            if (component == null)
            {
                component = go.GetComponentInChildren<T>();
            }

            if (component == null)
            {
                component = go.GetComponentInParent<T>();
            }

            return component;
        }
    }

}
