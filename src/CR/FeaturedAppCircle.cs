/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using ELLEDEX;
using UnityEngine;

namespace CR
{
public class FeaturedAppCircle : MonoBehaviour
{
}
}
