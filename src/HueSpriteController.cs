/*
 * Pushes hue, saturation and value-correction numbers into a sprite's per-renderer property block,
 * leaving the shared material untouched. The value overloads of SetShaderValues and CopyFrom store
 * into the fields and then call the bool overload, which finds the SpriteRenderer when needed and
 * writes all three properties.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class HueSpriteController : MonoBehaviour
{
	#region params

	[Header("Shader Values")]
    [Range(0,1)]public float hue;
	[Range(0,2)]public float saturation = 1;

	[Range(-1,1)]public float valueCorrection;

	public bool setShaderValuesOnStart;

	#endregion


	#region references

	private MaterialPropertyBlock mpb;
	private SpriteRenderer rend;

	#endregion


	#region init

	void Start()
	{
        // In edit mode Start exits before applying, so values reach the sprite only through
        // explicit SetShaderValues calls.
        if(!Application.isPlaying)
        {
            return;
        }
		rend = GetComponent<SpriteRenderer>();
		

		if(setShaderValuesOnStart)
			SetShaderValues();

	}

	void OnEnable()
	{
		if (rend == null)
			rend = GetComponent<SpriteRenderer>();
	}

	#endregion


	#region functions

	public void CopyFrom(HueSpriteController hueController, bool update)
	{
		hue = hueController.hue;
		saturation = hueController.saturation;
		valueCorrection = hueController.valueCorrection;

		if(update)
			SetShaderValues();
	}

	public void SetShaderValues(float hue, float saturation, float valueCorrection, bool setPropertyBlockNull = true)
	{
		this.hue = hue;
		this.valueCorrection = valueCorrection;
		this.saturation = saturation;

		SetShaderValues(setPropertyBlockNull);
	}

	public void SetShaderValues(Vector3 values, bool setPropertyBlockNull = true)
	{
		// Vector3 layout: x is hue, y is saturation, z is value correction.
		this.hue = values.x;
		this.saturation = values.y;
		this.valueCorrection = values.z;

		SetShaderValues(setPropertyBlockNull);
	}

	public void SetShaderValues(bool setPropertyBlockNull = true)
	{
		if (rend == null)
			rend = GetComponent<SpriteRenderer>();

		if (rend == null)
			return;
	

		if (mpb == null)
			mpb = new MaterialPropertyBlock ();

		// Reads the renderer's current block first so other properties already set on it survive
		// the write-back.
		rend.GetPropertyBlock(mpb);

		mpb.SetFloat("_Hue", hue);
		mpb.SetFloat("_Value", valueCorrection);
		mpb.SetFloat("_Saturation", saturation);

		rend.SetPropertyBlock(mpb);

		// Dropping the block makes the next call allocate a fresh one; pass false to reuse it
		// across frequent calls.
		if(setPropertyBlockNull)
			mpb = null;

	}

	#endregion
}
