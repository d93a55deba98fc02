// Stand-in for UnityEngine (engine): Shader, a named placeholder (nothing is drawn).
namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>Any name is found: a shader of that name.</summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
