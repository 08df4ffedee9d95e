using UnityEngine;

/// <summary>A component made of one NGUI widget on its mainContent.</summary>
public class SimpleComponent : UIComponent
{
    /// <summary>
    /// A subclass must assign widget in its constructor, or the setters below throw.
    /// </summary>
    public UIWidget widget;
    public UIWidget uiwidget { get { return widget; } }

    public SimpleComponent(GameObject parent) : base(parent) { }

    public int depth { set { widget.depth = value; } }
    public UIWidget.Pivot pivot { set { widget.pivot = value; } }
    public float alpha { set { widget.alpha = value; } }
    public Color color { set { widget.color = value; } }

    public void setDepth(int d)
    {
        widget.depth = d;
    }

    public void SetDimensions(int w, int h)
    {
        widget.SetDimensions(w, h);
    }

    public void setLocation(float x, float y, float z = 0)
    {
        // Moves mainContent, not the widget; the position is local to the parent.
        mainContent.transform.localPosition = new Vector3(x, y, z);
    }
}
