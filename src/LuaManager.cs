using System.Text;
using LuaInterface;

/// <summary>
/// Holds the Lua state. Config packs are plain Lua source, run as they come.
/// </summary>
public class LuaManager
{
    private static LuaManager _instance;
    public static LuaManager getInstance()
    {
        if (_instance == null)
        {
            _instance = new LuaManager();
        }
        return _instance;
    }

    private LuaState lua = new LuaState();

    public void onDecompress(string name, byte[] bytes)
    {
        lua.DoString(Encoding.UTF8.GetString(bytes), name);
    }

    public LuaFunction getFuntion(string name)
    {
        return lua.GetFunction(name);
    }

    public LuaTable getTable(string name)
    {
        return lua.GetTable(name);
    }
}
