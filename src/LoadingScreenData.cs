/// <summary>
/// What the loading screen shows: current out of total, a tip, and how long it stays after closing.
/// </summary>
public class LoadingScreenData
{
    public const int CLOSE_TIME_3 = 3;

    public int total;
    public int current;
    public string tip;
    public int closeTime;

    public static LoadingScreenData getData(int total, int current, string tip, int closeTime)
    {
        LoadingScreenData data = new LoadingScreenData();
        data.total = total;
        data.current = current;
        data.tip = tip;
        data.closeTime = closeTime;
        return data;
    }
}
