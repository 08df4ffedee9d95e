// Stands in for NGUI's UITexture: a widget showing a stored texture.
using UnityEngine;

public class UITexture : UIWidget
{
    Texture tex;
    public override Texture mainTexture { get { return tex; } set { tex = value; } }
}
