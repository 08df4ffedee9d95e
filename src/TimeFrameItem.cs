/// <summary>
/// One callback of the frame timer.
/// </summary>
public class TimeFrameItem
{
    public delegate void OnTick0(float deltaTime);

    public string name;
    public float interval;
    public OnTick0 callBack;
    public int count;
    public object param;
    public float lastTime;

    /// <summary>
    /// Stores each argument in its field as given, with no checks, so a null callBack or a zero
    /// interval is kept as it is.
    /// </summary>
    public TimeFrameItem(string name, float interval, OnTick0 callBack, int count, object param, float lastTime)
    {
        this.name = name;
        this.interval = interval;
        this.callBack = callBack;
        this.count = count;
        this.param = param;
        this.lastTime = lastTime;
    }
}
