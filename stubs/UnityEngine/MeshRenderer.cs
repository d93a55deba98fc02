// Stand-in for UnityEngine (engine): MeshRenderer, the renderer of a MeshFilter's mesh (nothing is drawn).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
