/*
 * Hands a set of original-to-new color pairs to the SVGRenderer on the same object, at start when
 * changeColorsAtStart is set. ResetColors clears the substitution by passing null.
 */
using SVGImporter;
using UnityEngine;

[RequireComponent(typeof(SVGRenderer))]
public class SVGColorSubstitution : MonoBehaviour
{

	public TwoColors[] ColorsToChange;
	SVGRenderer rend;
	public bool changeColorsAtStart =true;

	void Start()
	{
		rend = GetComponent<SVGRenderer>();

		if (changeColorsAtStart)
		{
			UpdateColors();
		}
	}


	void Update()
	{
	}

	public void UpdateColors()
	{
		// Looks the renderer up here as well, in case UpdateColors is called before Start has
		// cached it.
		if (rend == null)
		{
			rend = GetComponent<SVGRenderer>();
		}

		if (rend)
		{
			rend.SetColorSubstitution(ColorsToChange);
		}
	}
	void ResetColors()
	{
		if (rend == null)
		{
			rend = GetComponent<SVGRenderer>();
		}
		if (rend)
		{
			rend.SetColorSubstitution(null);
		}
	}

	[System.Serializable]
	public struct TwoColors
	{
		public Color32 originalColor;
		public Color32 newColor;
	}
}
