/*
 * Downloads an image from a URL and shows it as a sprite on this object's SpriteRenderer and/or UI
 * Image. AssignTexture stores the URL and starts the download coroutine. On success, the coroutine
 * keeps the texture, builds a centred sprite, assigns it to whichever renderers exist and raises
 * AfterInfoFound. On failure, it only logs the error and the event is not raised.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace CR
{
    public class RetrieveTextureTest : MonoBehaviour
    {
        public SpriteRenderer spriterRenderer;
        
        public UnityEngine.UI.Image UIImage;
        
        public Texture2D texture;

        public Sprite sprite;

        public string wwwTexture = "https://images.example/studio/sample-image.jpg";

        public event Action AfterInfoFound;

        void Start()
        {
        }
        
        public void AssignTexture(string wwwTexture)
        {
            this.wwwTexture = wwwTexture;
            
            StartCoroutine(GetTexture());
        }

        /// <summary>
        /// Renderer references left empty are looked up on this GameObject. Either one may still be
        /// null afterwards and is then skipped.
        /// </summary>
        IEnumerator GetTexture() {
            if (spriterRenderer == null)
            {
                spriterRenderer = GetComponent<SpriteRenderer>();
            }

            if (UIImage == null)
            {
                UIImage = GetComponent<UnityEngine.UI.Image>();
            }

            UnityWebRequest www = UnityWebRequestTexture.GetTexture(wwwTexture);

            yield return www.SendWebRequest();

            // Network errors and HTTP error responses are both logged and skip the success path.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("retrieved texture");

                Texture2D myTexture = DownloadHandlerTexture.GetContent(www);

                texture = myTexture;

                // The rect spans the whole texture with a centre pivot; for example, a 256x128
                // texture gives Rect(0, 0, 256, 128) and pivot (0.5, 0.5).
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                if (spriterRenderer)
                {
                    spriterRenderer.sprite = sprite;
                }
                if (UIImage)
                {
                    UIImage.sprite = sprite;
                }

                // Raised only after both renderers have been given the sprite.
                if (AfterInfoFound != null)
                    AfterInfoFound();


            }
        }


    }
}
