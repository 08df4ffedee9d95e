using UnityEngine;

/// <summary>A bar sprite over a background sprite.</summary>
public class ProgressBar : UIComponent
{
    private AtlasImage bg;
    private AtlasImage bar;
    private int width;
    private int height;

    public ProgressBar(GameObject parent, string bgAtlas, string bgSprite, string barAtlas, string barSprite, int width, int height) : base(parent)
    {
        buildShowItem();
        this.width = width;
        this.height = height;
        bg = UICreate.createUIAtlasImage(mainContent, bgAtlas, bgSprite, 0, 0, width, height);
        bar = UICreate.createUIAtlasImage(mainContent, barAtlas, barSprite, 0, 0, width, height);
    }

    /// <summary>The bar is that much narrower and lower than the background.</summary>
    public void setBarOffset(int offsetWidth, int offsetHeight)
    {
        bar.SetDimensions(width - offsetWidth, height - offsetHeight);
    }

    public int depth { set { bg.depth = value; bar.depth = value + 1; } }
}
