// Stands in for NGUI's UISprite: names the atlas and sprite it shows.
public class UISprite : UIWidget
{
    public string atlasName;
    public string spriteName;
}
