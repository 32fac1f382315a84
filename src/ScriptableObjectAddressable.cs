using System;
using ELLEDEX;
using UnityEngine;

/// <summary>
/// A data asset loaded once through Addressables and shared as a singleton, as Singleton&lt;T&gt; does for
/// scene managers.
/// </summary>
public abstract class ScriptableObjectAddressable<T> : ScriptableObject where T : ScriptableObjectAddressable<T>
{
    /// <summary>
    /// Set to null to force the next LoadInstance to load the asset again.
    /// </summary>
    public static T Instance { get; set; }

    /// <summary>
    /// Raised once after the next load, then cleared.
    /// </summary>
    public static Action<T, bool> OnScriptableObjectSingletonInitialized;

    /// <summary>
    /// Loads the asset (kept across scenes), sets Instance and calls OnInitialized, then the caller's
    /// callback, then the event. A failed load gives (null, false) to both.
    /// </summary>
    public static void LoadInstance(string address, Action<T, bool> onDone)
    {
        AddressablesManager.LoadAsset<T>(address, op =>
        {
            bool success = op.Status == UnityEngine.ResourceManagement.AsyncOperationStatus.Succeeded && op.Result != null;
            T instance = success ? op.Result : null;
            if (success)
            {
                Instance = instance;
                instance.OnInitialized();
            }

            if (onDone != null)
            {
                onDone(instance, success);
            }

            if (OnScriptableObjectSingletonInitialized != null)
            {
                Action<T, bool> initialized = OnScriptableObjectSingletonInitialized;
                OnScriptableObjectSingletonInitialized = null;
                initialized(instance, success);
            }
        }, true);
    }

    public virtual void OnInitialized()
    {
    }
}
