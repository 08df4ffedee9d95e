using UnityEngine;

/// <summary>A button: a background sprite with a label over it; the style is the sprite name.</summary>
public class Button : UIComponent
{
    protected AtlasImage bg;
    protected TextField label;

    public Button(GameObject parent, string text, int width, int height) : base(parent)
    {
        buildShowItem();
        bg = UICreate.createUIAtlasImage(mainContent, "common", null, 0, 0, width, height);
        label = UICreate.createLabel(mainContent, text, 0, 0, width, height, 20);
    }

    public int depth { set { bg.depth = value; label.depth = value + 1; } }

    public void setStyle(string style)
    {
        ((UISprite)bg.widget).spriteName = style;
    }
}
