/*
 * Walks a path of keys through a global Lua table and converts the value it ends on.
 */
using System;
using LuaInterface;

/// <summary>
/// Reads table[key][p1][p2]... from the global Lua config tables (Lua indices from 1).
/// </summary>
public class LuaConfigUtil
{
    private static object getValue(string table, string key, object[] path)
    {
        LuaTable lt = LuaManager.getInstance().getTable(table);
        if (lt == null)
        {
            return null;
        }
        // The key is tried as a string first and then, if it parses as an int, as an array index,
        // so "5" reaches lt["5"] or lt[5].
        object o = lt[key];
        int num;
        if (o == null && int.TryParse(key, out num))
        {
            o = lt[num];
        }
        for (int i = 0; i < path.Length; i++)
        {
            // Any step whose value is not a table ends the walk with null.
            lt = o as LuaTable;
            if (lt == null)
            {
                return null;
            }
            // String steps index by name and all others by integer, as in "walls", 2, "x1".
            o = path[i] is string ? lt[(string)path[i]] : lt[Convert.ToInt32(path[i])];
        }
        return o;
    }

    public static int getConfigInt(string table, string key, params object[] path)
    {
        object o = getValue(table, key, path);
        // A missing value reads as 0, so callers cannot tell it from a stored 0.
        return o == null ? 0 : Convert.ToInt32(o);
    }

    public static string getConfigString(string table, string key, params object[] path)
    {
        object o = getValue(table, key, path);
        return o == null ? null : o.ToString();
    }

    public static int getConfigLen(string table, string key, params object[] path)
    {
        LuaTable lt = getValue(table, key, path) as LuaTable;
        // Missing or non-table values give length 0, so loops over 1..length run no times.
        return lt == null ? 0 : lt.Length;
    }
}
