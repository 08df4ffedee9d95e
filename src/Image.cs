using UnityEngine;

/// <summary>A texture image (NGUI UITexture).</summary>
public class Image : SimpleComponent
{
    public Image(GameObject parent, string url) : base(parent)
    {
        buildShowItem();
        widget = mainContent.AddComponent<UITexture>();
    }
}
