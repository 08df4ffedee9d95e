// Stands in for ToLua's LuaTable over a MoonSharp table (reads go through metatables).
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaTable : LuaBaseRef
    {
        LuaState L;
        internal Table table;

        internal LuaTable(LuaState l, Table t) { L = l; table = t; }

        public object this[string key]
        {
            get { return L.Get(table, DynValue.NewString(key)); }
            set { table.Set(key, L.ToLua(value)); }
        }

        /// <summary>
        /// Integer keys can only be read in this stub, while ToLua's LuaTable can also set them.
        /// </summary>
        public object this[int key] { get { return L.Get(table, DynValue.NewNumber(key)); } }

        public int Length { get { return table.Length; } }

        public LuaFunction GetLuaFunction(string name) { return this[name] as LuaFunction; }
    }
}
