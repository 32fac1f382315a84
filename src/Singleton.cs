/*
 * Gives each MonoBehaviour subclass T one static Instance, kept separately per closed generic
 * type. Awake keeps the first instance, destroys the GameObject of any later one, runs OnAwake for
 * subclass setup, then fires and clears OnInitializedSingleton. Init can also find or create the
 * instance on demand, optionally reparenting and renaming it.
 */
using System;
using UnityEngine;

/// <summary>
/// Generic Singleton class for mono behaviours.
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
  
    public static event Action OnInitializedSingleton;

    public static T Instance { get; private set; }

    public static void Init(Transform parent = null)
    {


        if (Instance == null) {
			Instance = FindObjectOfType (typeof(T)) as T;
		}
		if (Instance == null)
		{
			var go = new GameObject(typeof(T).Name);
			Instance = go.AddComponent(typeof(T)) as T;
		}

		if (Instance != null)
		{
			if (parent != null) {
				Instance.gameObject.transform.SetParent (parent, false);
			}
			Instance.gameObject.name = typeof (T).Name;
		}
    }

    protected Singleton() {}

    protected virtual void Awake()
    {
        if (!Application.isPlaying)
            return;

        if (Instance != null && Instance != this)
        {
            if(Instance.name != "SceneManagerLoader")
            {
                Debug.Log("Already an Instance of Singleton: " + Instance.name + ", removing new instance");
            }

            Destroy(gameObject);
        }
        else
        {
            Init();

            OnAwake();

            if(OnInitializedSingleton != null)
            {
                OnInitializedSingleton();
                // Handlers are removed after running, so each subscription fires at most once.
                OnInitializedSingleton = null;
            }
        }
    }

    protected virtual void OnAwake()
    {

    }

}
