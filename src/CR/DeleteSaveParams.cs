/*
 * Declares a component whose Start is empty, so it does nothing.
 */
using CR.Managers;
using ELLEDEX;
using ELLEDEX.Functions;
using UnityEngine;
using UnityEngine.UI;

namespace CR
{
	public class DeleteSaveParams : MonoBehaviour
	{
		void Start()
		{
		
		}
	}
}
