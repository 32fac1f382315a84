// Stand-in for UnityEngine.Sprite and UnityEngine.U2D.SpriteAtlas (the Unity engine is not on this machine): a rectangle of a texture with pivot and pixels per unit.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D textureValue;
        Rect rectValue;
        Vector2 pivotPixels;
        float pixelsPerUnitValue = 100f;

        Sprite() { }

        // pivot is normalized (0..1 over the rectangle), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null"); return null; }
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitValue = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
            };
        }

        // A blank sprite over a 64x64 white texture, 100 pixels per unit, pivot at the centre.
        internal static Object StandInPlaceholder()
        {
            var texture = (Texture2D)Texture2D.StandInPlaceholder();
            return Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
        }

        public Texture2D texture => textureValue;
        public Rect rect => rectValue;
        public Rect textureRect => rectValue;   // sprites are not packed here
        public Vector2 pivot => pivotPixels;    // in pixels from the rectangle's bottom-left corner
        public float pixelsPerUnit => pixelsPerUnitValue;

        // Local bounds in units around the pivot.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0.2f);
                var center = new Vector3((rectValue.width / 2f - pivotPixels.x) / pixelsPerUnitValue, (rectValue.height / 2f - pivotPixels.y) / pixelsPerUnitValue, 0f);
                return new Bounds(center, size);
            }
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        // The atlas's art is not here: each asked name gives a blank placeholder sprite of that name (a new copy each call, as Unity clones).
        public Sprite GetSprite(string name)
        {
            var sprite = (Sprite)Sprite.StandInPlaceholder();
            sprite.name = name;
            return sprite;
        }
    }
}
