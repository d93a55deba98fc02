// Stand-in for UnityEngine (engine): SpriteRenderer, the renderer of a Sprite (holds the sprite and its tint).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
