/// <summary>Global game flags.</summary>
public class GlobalVar
{
    public static bool isActing;     // a cutscene plays
    public static bool hooking;      // auto-battle is on
    public static bool isMapLoading;

    // The local player's id.
    public static long roleId
    {
        get { return PlayerData.getInstance().data.roleId; }
    }
}
