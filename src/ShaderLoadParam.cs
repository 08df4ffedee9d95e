using UnityEngine;

/// <summary>A loaded shader bundle.</summary>
public class ShaderLoadParam : U3dLoadParam
{
    public ShaderLoadParam(AssetBundle bundle) : base(bundle) { }

    public Shader getShader(string name)
    {
        // Null when the bundle has no shader of that name.
        return bundle.LoadAsset(name, typeof(Shader)) as Shader;
    }
}
