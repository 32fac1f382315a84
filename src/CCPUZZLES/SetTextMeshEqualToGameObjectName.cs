/*
 * Shows the target object's name, or its own if no target is set, on its `TextMesh`, with
 * underscores turned into spaces and "(Clone)" removed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CCPUZZLES
{
	[RequireComponent(typeof(TextMesh))]
	public class SetTextMeshEqualToGameObjectName : MonoBehaviour
	{
		public GameObject gameObjectToSetNameOf;

		void Start()
		{
			string name = gameObjectToSetNameOf != null ? (gameObjectToSetNameOf.name) : gameObject.name;
			name = name.Replace("_", " ");
			name = name.Replace("(Clone)", string.Empty);
			GetComponent<TextMesh>().text = name;
		}
	}
}
