/// <summary>Window actions for WinParam (WinParam.ACTION_OPEN / ACTION_CLOSE).</summary>
public class BaseWinShowVo
{
    public const int SHOW = 1;
    public const int HIDE = 2;
}
