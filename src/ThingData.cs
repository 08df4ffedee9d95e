/// <summary>The data of a thing in the scene.</summary>
public class ThingData
{
    public long roleId;
    public int kind;
    public int volume;  // body radius, pixel units
    public bool isCollect;
    public int dir;     // degrees over x/z
    public int spd;     // pixel units a second
    public bool mustShow;
}
