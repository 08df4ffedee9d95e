// Stands in for NGUI's UILabel: stores its text and layout values.
public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public string text = "";
    public int fontSize = 16;
    public Overflow overflowMethod;
    public int spacingY;
}
