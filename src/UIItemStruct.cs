/// <summary>One entry of a skin list (UIBaseSkin).</summary>
public class UIItemStruct
{
    public int type;
    public string name;
    public string parent;
    public int x, y, z, width, height, depth, pivot, fontsize;
    public string atlas, spriteName, txt, style;
    public string bgAtals, bgSpriteName, barAtals, barSpriteName;
    public int offsetWidth, offsetHeight;
}
