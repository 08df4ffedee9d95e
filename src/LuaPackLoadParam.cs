using UnityEngine;

/// <summary>
/// A Lua pack (load type 4): the raw bytes of a file, or the text assets of a bundle.
/// </summary>
public class LuaPackLoadParam : LoadParam
{
    public byte[] bytes;
    public string fileName;
    public AssetBundleRequest abr;
}
