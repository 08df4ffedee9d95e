/// <summary>
/// Texts from the language table (Lua config "language", keyed by id). Before the first configs have
/// loaded it, the shipped language file is run here.
/// </summary>
public class LanUtil
{
    public static string getValue(int id)
    {
        if (LuaManager.getInstance().getTable("language") == null)
        {
            LuaManager.getInstance().onDecompress("language.lua", System.IO.File.ReadAllBytes(new System.Uri(UrlManager.GetConfigPath("language.lua")).LocalPath));
        }
        return LuaConfigUtil.getConfigString("language", id.ToString()) ?? "";
    }

    public static string StringProfile(string[] arr)
    {
        return string.Concat(arr);
    }

    public static string formateStr(string[] arr)
    {
        object[] args = new object[arr.Length - 1];
        System.Array.Copy(arr, 1, args, 0, args.Length);
        return string.Format(arr[0], args);
    }
}
