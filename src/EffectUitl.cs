using System.Collections.Generic;
using UnityEngine;

/// <summary>Helpers for effect and model objects: layers, shaders, particles, materials.</summary>
public class EffectUitl
{
    public static void transLayer(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++) transLayer(go.transform.GetChild(i).gameObject, layer);
    }

    /// <summary>
    /// Swaps the shader of every material under root (particle renderers to particleShader when one
    /// is given), keeping the originals in shaderDic by material index; restore puts them back.
    /// n and arg are unused (the callers pass 0 and null).
    /// </summary>
    public static void setShader(Transform root, Dictionary<int, Shader> shaderDic, Shader shader, int n, object arg, bool restore, Shader particleShader = null)
    {
        int i = 0;
        foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
        {
            Shader s = particleShader != null && r is ParticleSystemRenderer ? particleShader : shader;
            foreach (Material m in r.materials)
            {
                if (restore)
                {
                    if (shaderDic.ContainsKey(i)) m.shader = shaderDic[i];
                }
                else
                {
                    if (!shaderDic.ContainsKey(i)) shaderDic[i] = m.shader;
                    m.shader = s;
                }
                i++;
            }
        }
        if (restore) shaderDic.Clear();
    }

    public static void setParticleState(GameObject go, bool on)
    {
        foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (on) ps.Play();
            else ps.Stop();
        }
    }

    /// <summary>With v the particles scale with the hierarchy (the UI's scale), else locally.</summary>
    public static void setParticleScaleMode(GameObject go, bool v)
    {
        foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule m = ps.main;
            m.scalingMode = v ? ParticleSystemScalingMode.Hierarchy : ParticleSystemScalingMode.Local;
        }
    }

    /// <summary>Looks every material's shader up again by name (shaders loaded with a bundle).</summary>
    public static void resetShader(Transform t)
    {
        foreach (Renderer r in t.GetComponentsInChildren<Renderer>(true))
            foreach (Material m in r.materials)
            {
                if (m.shader == null) continue;
                Shader s = Shader.Find(m.shader.name);
                if (s != null) m.shader = s;
            }
    }

    /// <summary>Frees the material instances under root before it is destroyed.</summary>
    public static void disposeMaterial(Transform root)
    {
        foreach (Renderer r in root.GetComponentsInChildren<Renderer>(true))
            foreach (Material m in r.materials) Object.Destroy(m);
    }
}
