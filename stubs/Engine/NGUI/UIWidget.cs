// Stands in for NGUI's UIWidget: stores its values, draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public int depth;
    public int width;
    public int height;
    public Pivot pivot = Pivot.Center;
    public Color color = Color.white;

    public float alpha { get { return color.a; } set { color.a = value; } }

    // Every widget is drawn in a draw call whose queue is 3000 + depth.
    public UIDrawCall drawCall { get { return new UIDrawCall { finalRenderQueue = 3000 + depth }; } }

    public virtual Texture mainTexture { get { return null; } set { } }

    public void SetDimensions(int w, int h) { width = w; height = h; }
}
