using UnityEngine;

/// <summary>A label.</summary>
public class TextField : SimpleComponent
{
    private UILabel label;

    public TextField(GameObject parent, string text, int fontSize) : base(parent)
    {
        buildShowItem();
        label = mainContent.AddComponent<UILabel>();
        label.text = text;
        label.fontSize = fontSize;
        // Makes the label the base widget, so depth, pivot, alpha, color and size act on it.
        widget = label;
    }

    public string text { get { return label.text; } set { label.text = value; } }
    public int fontSize { set { label.fontSize = value; } }
    public int spacingY { set { label.spacingY = value; } }
    public UILabel.Overflow overflowMethod { set { label.overflowMethod = value; } }
}
