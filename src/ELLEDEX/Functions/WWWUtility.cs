/*
 * Loads files through WWW from local paths or URLs, keeps a local .data copy of downloads, and
 * checks connectivity with a web request whose outcome is written to DataManager.IsOnline and
 * reported through optional callbacks. Local storage goes through CreateOrGetLocalDataPath, which
 * picks the Assets folder in the editor and persistent data on device. The coroutines need a
 * MonoBehaviour to run them, and GetOnlineConnection uses DataManager.Instance for that.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using ELLEDEX.Functions;
using System;
using UnityEngine.Events;
using System.IO;

namespace ELLEDEX.Functions
{
    public static class WWWUtility
    {
        public static WWW GetFromLocalUrl(string url){
            return new WWW("file://" + url);
        }

        /// <summary>
        /// Returns at once; the result arrives later through the callbacks and
        /// DataManager.IsOnline.
        /// </summary>
        public static void GetOnlineConnection(bool openNoInternetPanel, UnityAction callbackIfOnline = null,UnityAction callbackIfNoInternet = null){
            ConsoleProDebug.LogToFilter("Checking online connection", "Network");
            DataManager.Instance.StartCoroutine(GetIfIsOnlineCoroutine(openNoInternetPanel, callbackIfOnline, callbackIfNoInternet));
        }

        public static IEnumerator GetIfIsOnlineCoroutine(bool openNoInternetPanel, UnityAction callbackIfOnline = null, UnityAction callbackIfNoInternet=null){
            // In editor offline mode, no request is sent and the no-internet path runs at once.
            if (DataManager.Instance && DataManager.Instance.EditorOfflineMode)
            {
                DataManager.IsOnline = false;

                if (openNoInternetPanel)
                {
                    UIManager.PopupTools.OpenNoInternetPanel();
                }
                if (callbackIfNoInternet != null)
                {
                    callbackIfNoInternet();
                }
            } else {
                // The using block disposes the request once the coroutine leaves it.
                using(UnityWebRequest www = UnityWebRequest.Get("https://www.google.com")){

                    if (DebugManager.logInternet) { Debug.Log("sending"); DebugManager.LogCanvas("sending internet request"); }
                    yield return www.SendWebRequest();
                    if (DebugManager.logInternet) { Debug.Log("sent"); DebugManager.LogCanvas("finished internet request"); }

                    // Only transport failures count as offline; a response with an HTTP error
                    // status such as 404 still takes the online branch.
                    if (www.isNetworkError){
                        ConsoleProDebug.LogToFilter(www.error, "Network");
                        DebugManager.LogCanvas(www.error);
                        if (openNoInternetPanel)
                        {
                            UIManager.PopupTools.OpenNoInternetPanel();
                        }
                        if (callbackIfNoInternet != null)
                        {
                            // callbackIfNoInternet runs before IsOnline is set to false below,
                            // while in the online branch IsOnline is set before callbackIfOnline
                            // runs.
                            callbackIfNoInternet();
                        }
                        DataManager.IsOnline = false;
                    }
                    else {
                        DebugManager.LogCanvas("we are online!");
                        ConsoleProDebug.LogToFilter("we are online!", "Network");

                        DataManager.IsOnline = true;
                        if (callbackIfOnline != null)
                        {
                            callbackIfOnline();
                        }
                    }
                }
            }
        }

        public static string FilenameFromURL(string url){
            if (string.IsNullOrEmpty(url))
            {
                Debug.Log("url is null or empty");
                return string.Empty;
            }

            try
            {
                string[] tokens = url.Split('/');
                // Returns the text after the last slash: "a/b/c.png" gives "c.png", and a trailing
                // slash gives an empty string.
                return tokens[tokens.Length - 1];
            }
            catch (Exception e)
            {
                Debug.LogError("some error getting name from url. Returning input string. " + e);
                return url;
            }
        }

        public static IEnumerator RequestFileAndDownloadIfNotInLocal(string url, string filename, string folderName, string extension, bool wait = false, UnityAction<string, WWW> onSucceed = null,UnityAction onError = null, bool forceDownload = false){
            if (wait)
            {
                // The optional 0.2 s wait delays the start, before any file access.
                yield return new WaitForSeconds(0.2f);
            }
            string path = CreateOrGetLocalDataPath(folderName);
            // The file is always stored as filename plus .data inside folderName; extension does
            // not change the name and only selects how the bytes are written.
            string filePath = path + filename + ".data";

            if (!forceDownload && File.Exists(filePath))
            {

                WWW www = GetFromLocalUrl(filePath);
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("ERRORRL: " + www.error);
                }

                if (onSucceed != null)
                {
                    onSucceed(filePath, www);
                }
            }
            else
            {
                // An empty url or the literal "false" means there is no remote source, which leads
                // to the onError branch below.
                if (!string.IsNullOrEmpty(url) && !url.Equals("false"))
                {

                    WWW www = new WWW(url);
                    yield return www;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        try
                        {
                            if (extension.Contains("jpg") || extension.Contains("jpeg"))
                            {
                                File.Delete(filePath);
                                // JPG-like extensions are decoded to a texture and re-encoded as
                                // JPG; any other extension stores the downloaded bytes unchanged.
                                byte[] bytes = www.texture.EncodeToJPG();
                                FileStream file = File.Create(filePath);
                                BinaryWriter writer = new BinaryWriter(file);
                                writer.Write(bytes);
                                file.Close();
                            }
                            else
                            {
                                File.WriteAllBytes(filePath, www.bytes);
                            }

                            if (onSucceed != null)
                            {
                                // onSucceed receives the local file path together with the network
                                // WWW, not a reload of the saved file.
                                onSucceed(filePath, www);
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures while encoding or writing, including exceptions thrown by
                            // onSucceed itself, end up here and call onError.
                            GAManager.LogException("File Request: Error transforming file to jpg. Url: " + url + ". Exception: " + e.Message);
                            Debug.LogError("some error while getting file: " + e.Message);
                            if (onError != null)
                            {
                                onError();
                            }
                        }
                    }
                    else
                    {
                        GAManager.LogException("File Request: Error downloading file from url: " + url + ". Exception: " + www.error);
                        Debug.LogError("some error while getting file: " + www.error);
                        if (onError != null)
                        {
                            onError();
                        }
                    }
                }
                else
                {
                    GAManager.LogException("File Request: Trying to get file not in local nor remote: " + filePath);
                    Debug.Log("no local or remote found for " + filePath);
                    if (onError != null)
                    {
                        onError();
                    }
                }
            }
        }

        public static IEnumerator RequestLocalFile(string path, bool fromPersistenData, UnityAction<string, WWW> onSucceed, UnityAction onFailed = null){
            
            // No separator is inserted, so with fromPersistenData the path needs a leading slash,
            // e.g. "/cfg.json".
            string localPath = fromPersistenData ? Application.persistentDataPath + path : path;

            Debug.Log("local path: " + localPath);
            if (File.Exists(localPath))
            {
                Debug.Log("file exists!");
                WWW www = GetFromLocalUrl(localPath);
                yield return www;

                if (onSucceed != null)
                {
                    onSucceed(localPath, www);
                }
            }
            else
            {
                if (onFailed != null)
                {
                    // A missing file is logged only when onFailed is given.
                    Debug.Log("file doesnt exist");
                    onFailed();
                }
            }
        }

        /// <summary>
        /// In the editor this returns Assets/&lt;folder&gt;/. On device it returns
        /// persistentDataPath/&lt;folder&gt;/. Missing folders are created.
        /// </summary>
        public static string CreateOrGetLocalDataPath(string folderName = ""){
            string folderChar = string.IsNullOrEmpty(folderName) ? string.Empty : "/";
            string localFolder = Application.isEditor ? Application.dataPath + "/" : Application.persistentDataPath + "/";
            // Example: folder "img" on device gives persistentDataPath + "/img/", while an empty
            // folder gives just the root with one trailing slash. CreateDirectory also builds any
            // missing parent folders.
            string path = localFolder + folderName + folderChar;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

    }
}
