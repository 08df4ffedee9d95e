// Stand-in for Unity's Animator, AnimatorCullingMode, ParticleSystem and ParticleSystemScalingMode (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class Animator : Behaviour
    {
        Dictionary<string, int> ints = new Dictionary<string, int>();
        public AnimatorCullingMode cullingMode;
        public bool applyRootMotion;

        /// <summary>
        /// This stub stores and returns any parameter name; Unity's Animator knows only its
        /// controller's parameters and warns on others.
        /// </summary>
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;

        internal override Component Clone()
        {
            Animator a = (Animator)base.Clone();
            a.ints = new Dictionary<string, int>(ints);
            return a;
        }
    }

    public class ParticleSystem : Component
    {
        bool loop = true;
        ParticleSystemScalingMode scaling = ParticleSystemScalingMode.Local;
        public bool isPlaying { get; private set; } = true;
        public MainModule main => new MainModule { ps = this };

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        // Like Unity's, a struct that writes through to its system.
        public struct MainModule
        {
            internal ParticleSystem ps;
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public ParticleSystemScalingMode scalingMode { get => ps.scaling; set => ps.scaling = value; }
        }
    }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }
}
