/*
 * Shader controller that writes its color into the _Color property of each controlled renderer.
 */
using UnityEngine;

public class SetColorRendererController : ShaderControllerBase
{
	public Color color = Color.white;

	internal override void UpdateShaderInternal(GameObject go)
	{
		mpb.SetVector("_Color", color);
	}
}
