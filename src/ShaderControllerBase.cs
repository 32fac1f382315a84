/*
 * Base for controllers that write per-renderer shader values through one MaterialPropertyBlock.
 * UpdateShader loads each renderer's block, lets the overridden UpdateShaderInternal set values on
 * mpb, and writes it back, first for rend and then for each non-null secondary renderer.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShaderControllerBase : MonoBehaviour
{
	#region params

	[Header("Params and References")]
	public Renderer rend;
	public bool applyValuesOnStart;
	public bool nullifyPropertyBlock;

	public Renderer[] secondaryRenderers;

	#endregion


	#region references

	internal MaterialPropertyBlock mpb;

	#endregion


	#region init

	void Start()
	{

		if(rend == null)
		{
			rend = GetComponent<Renderer>();
		}

		// The renderer lookup above also runs in edit mode, but logging and applyValuesOnStart
		// only run while playing.
		if (!Application.isPlaying) {
			return;
		}

		if(rend == null)
		{
			Debug.Log("renderer not found for shader controller: " + name, gameObject);
		}
		if(applyValuesOnStart)
			UpdateShader();
	}
	
	void Update()
	{
	}

	#endregion


	#region functions

	/// <summary>
	/// Updates the shader.
	/// </summary>
	public void UpdateShader()
	{
		UpdateShader(nullifyPropertyBlock);
	}

	public void UpdateShader(bool nullifyPropertyBlock)
	{
		if(mpb == null)
			mpb = new MaterialPropertyBlock();

		if (rend == null)
		{
			rend = GetComponent<Renderer>();
		}
		if (rend == null)
		{
			Debug.LogError("ERROR! renderer not found for shader controller: " + name, gameObject);
			return;
		}


		// Loading the renderer's current block keeps properties that UpdateShaderInternal does not
		// touch.
		rend.GetPropertyBlock(mpb);

		UpdateShaderInternal(rend.gameObject);

		rend.SetPropertyBlock(mpb);

		if(secondaryRenderers != null)
		{
			for (int i = 0; i < secondaryRenderers.Length; i++)
			{
				if(secondaryRenderers[i] == null)
				{
					continue;
				}

				secondaryRenderers[i].GetPropertyBlock(mpb);

				UpdateShaderInternal(secondaryRenderers[i].gameObject);

				secondaryRenderers[i].SetPropertyBlock(mpb);
			}
		}

		//nullifies shader property to prevent not updating a specific shader when the property values is the same
		if(nullifyPropertyBlock)
			mpb = null;
	}

	/// <summary>
	/// Overrides receive the GameObject of the renderer being processed; base.gameObject is used
	/// here because the parameter hides it.
	/// </summary>
	internal virtual void UpdateShaderInternal(GameObject gameObject)
	{
		Debug.Log("shader is empty", base.gameObject);
	}


	#endregion
}
