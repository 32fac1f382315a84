/*
 * Declares an empty component that requires a Text component on its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class RetrieveLocalizedPrice : MonoBehaviour
{
}
