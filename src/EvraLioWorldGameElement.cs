/*
 * Holds a game identifier string; its Start and Update do nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EvraLioWorldGameElement : MonoBehaviour
{
    public string gameId = string.Empty;

    private void Start()
    {

    }

    private void Update()
    {

    }
}
