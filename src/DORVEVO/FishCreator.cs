/*
 * Builds a fish from child transforms by choosing a body and a color pair from the inspector
 * arrays, plus fin, dorsal, tail and eye art, with each part drawn as a sprite or as SVG.
 * CreateRandomFish picks every index at random, and CreateFishWithValues takes the indices from a
 * caller. Both then follow the same path: the body first, then the four parts through the
 * SetRendererOptions overloads, and then SetColorToDetails. Each part is moved to the offset
 * stored with the chosen body entry. In play mode, Start runs the random build and then nulls
 * every option array.
 */
using UnityEngine;

namespace DORVEVO
{
    [ExecuteInEditMode]
    public class FishCreator : MonoBehaviour
    {

        #region inspector
        public Transform body;
        public Transform fin;
        public Transform dorsal;
        public Transform tail;
        public Transform eye;
        /// <summary>
        /// Tinted with detailsColor by SetColorToDetails. Null entries are skipped, and a
        /// SpriteRenderer is used before an SVGRenderer.
        /// </summary>
        public Transform[] coloredDetails;
        [Header("Fish Options")]
        public bool useBodySVG;
        /// <summary>
        /// Each entry pairs body art with the local positions for fin, tail, dorsal and eye, so the
        /// chosen body decides where every part sits.
        /// </summary>
        public BodyOptions[] bodyOptions;
        public ColorCombination[] colorOptions;
        /// <summary>
        /// These per-part flags choose both the renderer type and which pool the part index is
        /// drawn from.
        /// </summary>
        public bool fin_useSVG;
        public bool dorsal_useSVG;
        public bool tail_useSVG;
        public bool eye_useSVG;
        public Sprite[] finOptions;
        public Sprite[] dorsalOptions;
        public Sprite[] tailOptions;
        public Sprite[] eyeOptions;
        public SVGImporter.SVGAsset[] svg_finOptions;
        public SVGImporter.SVGAsset[] svg_dorsalOptions;
        public SVGImporter.SVGAsset[] svg_tailOptions;
        public SVGImporter.SVGAsset[] svg_eyeOptions;
        [Header("Editor Tools")]
        [SerializeField]
        bool createFish;
        /// <summary>
        /// These hold the choices of the last build and are overwritten by both build methods.
        /// </summary>
        public int bodyIndex;
        public int finIndex;
        public int dorsalIndex;
        public int tailIndex;
        public int eyeIndex;
        public int colorIndex;
        #endregion 

        [System.Serializable]
        public struct BodyOptions
        {
            public Sprite bodySprite;
            public SVGImporter.SVGAsset bodySVG;
            /// <summary>
            /// Assigned to the part's localPosition; converting Vector2 to Vector3 sets z to 0.
            /// </summary>
            public Vector2 finLocalPosition;
            public Vector2 tailLocalPosition;
            public Vector2 dorsalLocalPosition;
            public Vector2 eyeLocalPosition;
        }

        [System.Serializable]
        public struct ColorCombination
        {
            public Color bodyColor;
            public Color detailsColor;
        }

        [System.Serializable]
        public struct SpriteData
        {
            public bool useSVG;
            public Sprite sprite;
            public SVGImporter.SVGAsset svg;
        }

        // PRIVATE METHODS
        void Start()
        {
            // ExecuteInEditMode makes Start run in the editor too; this guard keeps the random
            // build and the clearing of the arrays to play mode.
            if (!Application.isPlaying)
                return;

            CreateRandomFish();
        }

        void Update()
        {
        }
        /// <summary>
        /// Method to be called from outside, and if desired be able to delete the references to the sprites!
        /// </summary>
        public void CreateRandomFish()
        {
            // Falls back to the first child, so a missing body reference needs at least one child.
            if (body == null)
                body = transform.GetChild(0);

            if (colorOptions.Length <= 0 || bodyOptions.Length <= 0)
            {
                Debug.LogError("please assign at least one color and body options combinations");
                return;
            }

            // The int overload of Random.Range excludes its maximum, so a pool of 3 gives 0, 1 or
            // 2.
            colorIndex = Random.Range(0, colorOptions.Length);
            bodyIndex = Random.Range(0, bodyOptions.Length);
            tailIndex = tail_useSVG ? Random.Range(0, svg_tailOptions.Length) : Random.Range(0, tailOptions.Length);
            eyeIndex = eye_useSVG ? Random.Range(0, svg_eyeOptions.Length) : Random.Range(0, eyeOptions.Length);
            dorsalIndex = dorsal_useSVG ? Random.Range(0, svg_dorsalOptions.Length) : Random.Range(0, dorsalOptions.Length);
            finIndex = fin_useSVG ? Random.Range(0, svg_finOptions.Length) : Random.Range(0, finOptions.Length);

            // These are scratch variables; each SetRendererOptions call overwrites them with that
            // part's own renderer, found or added.
            SpriteRenderer rend = null;
            SVGImporter.SVGRenderer rendSVG = null;

            // The body takes bodyColor, while fins, dorsal and tail take detailsColor.
            if (useBodySVG)
            {
                rendSVG = GetSVGRenderer(body);
                rendSVG.vectorGraphics = bodyOptions[bodyIndex].bodySVG;
                rendSVG.color = colorOptions[colorIndex].bodyColor;
            }
            else
            {
                rend = GetSpriteRenderer(body);
                rend.sprite = bodyOptions[bodyIndex].bodySprite;
                rend.color = colorOptions[colorIndex].bodyColor;
            }

            // The part's position comes from the chosen body entry, so the same fin art sits at
            // different offsets on different bodies.
            if (fin_useSVG)
                SetRendererOptions(ref rendSVG, fin, svg_finOptions, finIndex, true, bodyOptions[bodyIndex].finLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, fin, finOptions, finIndex, true, bodyOptions[bodyIndex].finLocalPosition, true, colorIndex);

            if (dorsal_useSVG)
                SetRendererOptions(ref rendSVG, dorsal, svg_dorsalOptions, dorsalIndex, true, bodyOptions[bodyIndex].dorsalLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, dorsal, dorsalOptions, dorsalIndex, true, bodyOptions[bodyIndex].dorsalLocalPosition, true, colorIndex);

            if (tail_useSVG)
                SetRendererOptions(ref rendSVG, tail, svg_tailOptions, tailIndex, true, bodyOptions[bodyIndex].tailLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, tail, tailOptions, tailIndex, true, bodyOptions[bodyIndex].tailLocalPosition, true, colorIndex);

            // The eye passes setColor false, so it keeps whatever color its renderer already has.
            if (eye_useSVG)
                SetRendererOptions(ref rendSVG, eye, svg_eyeOptions, eyeIndex, true, bodyOptions[bodyIndex].eyeLocalPosition, false);
            else
                SetRendererOptions(ref rend, eye, eyeOptions, eyeIndex, true, bodyOptions[bodyIndex].eyeLocalPosition, false);


            SetColorToDetails(colorIndex);

            // Only a play-mode build drops the arrays; an edit-mode build keeps them assigned in
            // the inspector.
            if (Application.isPlaying)
            {
                DeleteReferences();
            }
        }

        /// <summary>
        /// Only the detail color of the pair is used. An entry with neither renderer type is left
        /// unchanged, and no renderer is added here.
        /// </summary>
        void SetColorToDetails(int colorIndex)
        {
            if (coloredDetails != null && coloredDetails.Length > 0)
            {
                SpriteRenderer tempSpriteRenderer = null;
                for (int i = 0; i < coloredDetails.Length; i++)
                {
                    if (coloredDetails[i] == null)
                        continue;
                    tempSpriteRenderer = coloredDetails[i].GetComponent<SpriteRenderer>();
                    if (tempSpriteRenderer == null)
                    {
                        var SVGRenderer = coloredDetails[i].GetComponent<SVGImporter.SVGRenderer>();
                        if (SVGRenderer)
                            SVGRenderer.color = colorOptions[colorIndex].detailsColor;
                    }
                    else
                        tempSpriteRenderer.color = colorOptions[colorIndex].detailsColor;
                }
            }
        }
        /// <summary>
        /// Gets or adds a SpriteRenderer on the part. A null transform yields null, so nothing is
        /// set. An index past the end is clamped to the last element: with a pool of 3 and index 5,
        /// pool[2] is used.
        /// </summary>
        void SetRendererOptions(ref SpriteRenderer rend, Transform transform, Sprite[] pool, int index, bool setLocalPosition, Vector3 localPosition, bool setColor = false, int colorIndex = 0)
        {
            rend = GetSpriteRenderer(transform);
            if (rend)
            {
                if (pool.Length - 1 < index)
                    index = pool.Length - 1;
                rend.sprite = pool[index];
                if (setLocalPosition)
                    rend.transform.localPosition = localPosition;
                if (setColor)
                    rend.color = colorOptions[colorIndex].detailsColor;
            }
        }
        /// <summary>
        /// This is the SVG counterpart of the sprite overload, with the same clamping; a null
        /// transform returns before any renderer is looked up.
        /// </summary>
        void SetRendererOptions(ref SVGImporter.SVGRenderer rend, Transform transform, SVGImporter.SVGAsset[] pool, int index, bool setLocalPosition, Vector3 localPosition, bool setColor = false, int colorIndex = 0)
        {
            if (transform == null)
                return;

            rend = GetSVGRenderer(transform);
            if (rend)
            {
                if (pool.Length - 1 < index)
                    index = pool.Length - 1;
                rend.vectorGraphics = pool[index];
                if (setLocalPosition)
                    rend.transform.localPosition = localPosition;
                if (setColor)
                    rend.color = colorOptions[colorIndex].detailsColor;
            }
        }

        /// <summary>
        /// method to be called from outside and keep consistency with the colors when this comes from a parent object
        /// </summary>
        /// <param name="bodyIndex"></param>
        /// <param name="colorIndex"></param>
        /// <param name="finIndex"></param>
        /// <param name="dorsalIndex"></param>
        /// <param name="tailIndex"></param>
        /// <param name="eyesIndex"></param>
        public void CreateFishWithValues(int bodyIndex, int colorIndex, int finIndex, int dorsalIndex, int tailIndex, int eyesIndex)
        {
            if (body == null)
                body = transform.GetChild(0);

            if (colorOptions.Length <= 0 || bodyOptions.Length <= 0)
            {
                Debug.LogError("please assign at least one color and body options combinations");
                return;
            }

            // Pass in the new parameters into teh private ones

            this.bodyIndex = bodyIndex;
            // The caller's indices are stored as given. Body and color indices index their arrays
            // directly, and part indices are clamped only from above, in SetRendererOptions.
            this.colorIndex = colorIndex;
            this.finIndex = finIndex;
            this.dorsalIndex = dorsalIndex;
            this.tailIndex = tailIndex;
            this.eyeIndex = eyesIndex;

            SpriteRenderer rend = null;
            SVGImporter.SVGRenderer rendSVG = null;

            if (useBodySVG)
            {
                rendSVG = GetSVGRenderer(body);
                rendSVG.vectorGraphics = bodyOptions[bodyIndex].bodySVG;
                rendSVG.color = colorOptions[colorIndex].bodyColor;
            }
            else
            {
                rend = GetSpriteRenderer(body);
                rend.sprite = bodyOptions[bodyIndex].bodySprite;
                rend.color = colorOptions[colorIndex].bodyColor;
            }

            if (fin_useSVG)
                SetRendererOptions(ref rendSVG, fin, svg_finOptions, finIndex, true, bodyOptions[bodyIndex].finLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, fin, finOptions, finIndex, true, bodyOptions[bodyIndex].finLocalPosition, true, colorIndex);

            if (dorsal_useSVG)
                SetRendererOptions(ref rendSVG, dorsal, svg_dorsalOptions, dorsalIndex, true, bodyOptions[bodyIndex].dorsalLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, dorsal, dorsalOptions, dorsalIndex, true, bodyOptions[bodyIndex].dorsalLocalPosition, true, colorIndex);

            if (tail_useSVG)
                SetRendererOptions(ref rendSVG, tail, svg_tailOptions, tailIndex, true, bodyOptions[bodyIndex].tailLocalPosition, true, colorIndex);
            else
                SetRendererOptions(ref rend, tail, tailOptions, tailIndex, true, bodyOptions[bodyIndex].tailLocalPosition, true, colorIndex);

            if (eye_useSVG)
                SetRendererOptions(ref rendSVG, eye, svg_eyeOptions, eyeIndex, true, bodyOptions[bodyIndex].eyeLocalPosition, false);
            else
                SetRendererOptions(ref rend, eye, eyeOptions, eyeIndex, true, bodyOptions[bodyIndex].eyeLocalPosition, false);


            // Unlike the random build, this does not clear the option arrays afterwards.
            SetColorToDetails(colorIndex);
        }

        #region Helper Methods


        /// <summary>
        /// Returns the existing SpriteRenderer or adds one, so callers get a renderer whenever the
        /// transform is non-null.
        /// </summary>
        SpriteRenderer GetSpriteRenderer(Transform transform)
        {
            if (transform == null)
                return null;

            var SpriteRenderer = transform.GetComponent<SpriteRenderer>();
            if (SpriteRenderer == null)
                SpriteRenderer = transform.gameObject.AddComponent<SpriteRenderer>();
            return SpriteRenderer;
        }

        SVGImporter.SVGRenderer GetSVGRenderer(Transform transform)
        {
            if (transform == null)
                return null;

            var SVGRenderer = transform.GetComponent<SVGImporter.SVGRenderer>();
            if (SVGRenderer == null)
                SVGRenderer = transform.gameObject.AddComponent<SVGImporter.SVGRenderer>();
            return SVGRenderer;
        }

        /// <summary>
        /// Nulls every option pool, so this component stops referencing the art. The index fields
        /// and the renderers already set keep their values.
        /// </summary>
        void DeleteReferences()
        {
            bodyOptions = null;
            colorOptions = null;
            finOptions = null;
            dorsalOptions = null;
            tailOptions = null;
            eyeOptions = null;
            svg_finOptions = null;
            svg_dorsalOptions = null;
            svg_tailOptions = null;
            svg_eyeOptions = null;
        }
        #endregion
    }
}
