using UnityEngine;

public class WaveAlphaController : ShaderControllerBase
{
	public float alpha = 0.5f;

	internal override void UpdateShaderInternal(GameObject go)
	{
		// Written into every renderer's block, including the secondary renderers.
		mpb.SetFloat("_GlobalAlpha", alpha);
	}
}
