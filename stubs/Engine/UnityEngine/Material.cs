// Stand-in for Unity's Material, Shader, Texture and RenderTexture (engine not available here).
namespace UnityEngine
{
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; name = shader?.name; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            renderQueue = source.renderQueue;
            name = source.name;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Returns a new Shader for any name; Unity gives null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }
}
