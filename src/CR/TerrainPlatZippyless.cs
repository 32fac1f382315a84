/*
 * Empty component with an explicit parameterless constructor and no behaviour.
 */
using UnityEngine;

namespace CR
{
	public class TerrainPlatZippyless : MonoBehaviour
	{
		public TerrainPlatZippyless()
		{}
	}
}
