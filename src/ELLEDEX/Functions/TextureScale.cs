using UnityEngine;

namespace ELLEDEX.Functions
{
    /// <summary>
    /// Resizes a readable texture in place.
    /// </summary>
    public static class TextureScale
    {
        /// <summary>
        /// Each new pixel is the bilinear blend of the four source pixels around its position.
        /// </summary>
        public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
        {
            // Needs a readable texture. Pixels are read before Resize because Resize drops the old
            // content.
            Color[] source = tex.GetPixels();
            int width = tex.width;
            int height = tex.height;
            Color[] result = new Color[newWidth * newHeight];
            for (int y = 0; y < newHeight; y++)
            {
                // Maps ends to ends, so the first and last new rows land on the first and last
                // source rows. From 4 rows to 7, y=3 gives v=1.5, an even blend of rows 1 and 2. A
                // one-row target samples row 0.
                float v = newHeight > 1 ? (float)y / (newHeight - 1) * (height - 1) : 0f;
                int y0 = Mathf.Min((int)v, height - 1);
                // Clamped so the last row blends with itself at weight 0 instead of reading past
                // the end.
                int y1 = Mathf.Min(y0 + 1, height - 1);
                for (int x = 0; x < newWidth; x++)
                {
                    float u = newWidth > 1 ? (float)x / (newWidth - 1) * (width - 1) : 0f;
                    int x0 = Mathf.Min((int)u, width - 1);
                    int x1 = Mathf.Min(x0 + 1, width - 1);
                    Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], u - x0);
                    Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], u - x0);
                    result[y * newWidth + x] = Color.Lerp(bottom, top, v - y0);
                }
            }
            tex.Resize(newWidth, newHeight);
            tex.SetPixels(result);
            tex.Apply();
        }
    }
}
