// Stand-in for UnityEngine.SpriteRenderer (the Unity engine is not on this machine): keeps sprite, colour and size; bounds from the sprite and the transform.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        Sprite spriteValue;
        Color colorValue = Color.white;
        Vector2? sizeValue;

        public Sprite sprite { get => spriteValue; set => spriteValue = value; }
        public Color color { get => colorValue; set => colorValue = value; }

        // The drawn size in units: the sprite's own size unless one was set.
        public Vector2 size
        {
            get => sizeValue ?? (spriteValue != null ? (Vector2)spriteValue.bounds.size : Vector2.zero);
            set => sizeValue = value;
        }

        internal override string DefaultMaterialName => "Sprites-Default";

        internal override Bounds? LocalBounds()
        {
            if (spriteValue == null) return standInLocalBounds;
            Bounds b = spriteValue.bounds;
            if (sizeValue.HasValue) b.size = new Vector3(sizeValue.Value.x, sizeValue.Value.y, b.size.z);
            return b;
        }
    }
}
