/*
 * Captures screenshots into the screenshot data folder, loads them back into one reused texture,
 * and rescales that texture and writes it as PNG under persistent data. Loading runs as a
 * coroutine. The callback given to LoadScreenshotFromLocal is kept in OnTextureLoaded and cleared
 * after one use, so a second load started before the first finishes replaces the first callback.
 * lastLoadedTexture is shared by the load, resize and save paths, which work on whatever was
 * loaded or passed in last.
 */
using System.IO;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TELSANIX
{
    public class ScreenshotController : MonoBehaviour
    {
        public Texture2D lastLoadedTexture;

        public const string screenshotPath = "Screenshot/";

        public UnityAction<Texture2D> OnTextureLoaded;

        public RawImage test;

        public bool testResize;

        private static UnityAction ut;

        /// <summary>
        /// testResize works as a one-shot inspector trigger: it resizes to 500 by 500, shows the
        /// result on the test RawImage, and the flag then clears.
        /// </summary>
        public void Update()
        {
            if (testResize)
            {
                ResizeTexture(500, 500);
            }
            testResize = false;
        }

        public void TakeSnapshotAndSaveToPath(string pathName, int superSize = 1)
        {
            if (!File.Exists(Constants.Data.ScreenshotDataPath))
            {
                string path = WWWUtility.CreateOrGetLocalDataPath("Data");
            }

            if (!File.Exists(Constants.Data.ScreenshotDataPath))
            {
                string path = WWWUtility.CreateOrGetLocalDataPath("Data/" + Constants.Data.ScreenshotFolderName);
            }

            string p = Constants.Data.ScreenshotDataPath + pathName;
            // CreateDirectory does nothing if the folder exists and creates any missing parent
            // folders.
            Directory.CreateDirectory(Constants.Data.ScreenshotDataPath);

            // superSize multiplies the capture resolution, e.g. 2 on a 1024 by 768 screen gives
            // 2048 by 1536.
            ScreenCapture.CaptureScreenshot(p, superSize);
            Debug.Log("screenshot taken. Path: " + p);
        }

        public void LoadScreenshotFromLocal(string pathName, UnityAction<Texture2D> onTextureLoaded)
        {
            string p = Constants.Data.ScreenshotDataPath + pathName;

            Debug.Log("started getting screenshot");
            OnTextureLoaded = onTextureLoaded;

            if (lastLoadedTexture == null)
            {
                // Created only once and then reused, so each load overwrites the same object,
                // including textures handed to earlier callbacks.
                lastLoadedTexture = new Texture2D(2048, 1536, TextureFormat.RGBAFloat, false);
            }

            Debug.Log("path: " + p);

            StartCoroutine(
                WWWUtility.RequestLocalFile(
                    p,
                    false,
                    (string resultPath, WWW www) =>
                    {
                        Debug.Log("found screenshot");
                        www.LoadImageIntoTexture(lastLoadedTexture);
                        Debug.Log("loaded screenshot");
                        // The callback is read from the field rather than captured, so it goes to
                        // whichever caller set it last; clearing it makes it fire at most once.
                        if (OnTextureLoaded != null)
                        {
                            OnTextureLoaded(lastLoadedTexture);
                            OnTextureLoaded = null;
                        }
                        www.Dispose();
                        www = null;
                        resultPath = null;
                    },
                    // OnError
                    () =>
                    {
                        Debug.Log("error getting file");
                    }));
        }

        public void ResizeTexture(int width, int height)
        {
            if (lastLoadedTexture)
            {
                // The texture is rescaled in place, and the same object is then shown on the test
                // image.
                TextureScale.Bilinear(lastLoadedTexture, width, height);
                test.texture = lastLoadedTexture;
            }
        }

        public void ResizeTextureAndSaveToPersistentData(string pathName, int width, int height, Texture2D texture = null)
        {
            if (texture != null)
            {
                lastLoadedTexture = texture;
            }

            TextureScale.Bilinear(lastLoadedTexture, width, height);

            // WriteAllBytes does not create folders, so the Screenshot folder under persistent
            // data must already exist.
            File.WriteAllBytes(Application.persistentDataPath + "/" + screenshotPath + "/" + pathName, lastLoadedTexture.EncodeToPNG());
        }

        public void ResizeTextureAndSaveToPersistentData(string pathName, string fromLocalTexture, int width, int height)
        {
            // Resizing and saving happen in the load callback, after this method has returned; if
            // the load fails, nothing is saved.
            LoadScreenshotFromLocal(fromLocalTexture, (Texture2D textureFinal) =>
            {
                if (textureFinal != null)
                {
                    lastLoadedTexture = textureFinal;
                }

                TextureScale.Bilinear(lastLoadedTexture, width, height);

                File.WriteAllBytes(Application.persistentDataPath + "/" + screenshotPath + "/" + pathName, lastLoadedTexture.EncodeToPNG());
            });
        }
    }
}
