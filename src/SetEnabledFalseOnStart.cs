/*
 * Deactivates its own GameObject in Start, after Awake and OnEnable have run.
 */
using UnityEngine;

public class SetEnabledFalseOnStart : MonoBehaviour
{
    void Start()
    {
        this.gameObject.SetActive(false);
    }
}
