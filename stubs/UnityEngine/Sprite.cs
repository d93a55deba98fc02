// Stand-in for UnityEngine (engine): Sprite, a rectangle of a texture with its pixels-per-unit scale.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }
}
