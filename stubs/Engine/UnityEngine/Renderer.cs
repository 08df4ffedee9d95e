// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer (engine not available here).
namespace UnityEngine
{
    // Each renderer owns its materials (what Unity's .material/.materials instancing gives the callers).
    public class Renderer : Component
    {
        Material[] mats = { new Material((Shader)null) };
        public Material material { get => mats[0]; set => mats = new[] { value }; }
        public Material[] materials { get => mats; set => mats = value; }

        internal override Component Clone()
        {
            Renderer r = (Renderer)base.Clone();
            r.mats = new Material[mats.Length];
            for (int i = 0; i < mats.Length; i++) r.mats[i] = new Material(mats[i]);
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
