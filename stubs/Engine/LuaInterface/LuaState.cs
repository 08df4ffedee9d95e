// Stands in for ToLua's LuaState: a MoonSharp script with Lua's core modules.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;

namespace LuaInterface
{
    // C# -> Lua: numbers, strings, bools, null, LuaTable/LuaFunction (their Lua values), other objects as userdata.
    // Lua -> C#: numbers as double, strings, bools, nil as null, tables -> LuaTable, functions -> LuaFunction,
    // userdata -> the C# object.
    public class LuaState : IDisposable
    {
        internal Script script;
        DynValue index; // function(t, k) return t[k] end: reads through metatables (__index)

        static LuaState()
        {
            // MoonSharp takes our UnityEngine namespace for Unity and prints an error when it finds no Unity
            // Resources to load scripts from: mute its start-up.
            TextWriter o = Console.Out;
            Console.SetOut(TextWriter.Null);
            try { RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); }
            finally { Console.SetOut(o); }
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
        }

        public LuaState()
        {
            script = new Script(CoreModules.Preset_Complete);
            script.Options.DebugPrint = s => Console.WriteLine(s);
            index = script.LoadString("local t, k = ... return t[k]");
        }

        public void DoString(string chunk, string chunkName = "chunk") { script.DoString(chunk, null, chunkName); }
        public LuaFunction GetFunction(string name) { return this[name] as LuaFunction; }
        public LuaTable GetTable(string name) { return this[name] as LuaTable; }

        public object this[string name]
        {
            get { return ToCs(script.Globals.Get(name)); }
            set { script.Globals.Set(name, ToLua(value)); }
        }

        public void Dispose() { }

        internal object Get(Table t, DynValue key) { return ToCs(script.Call(index, DynValue.NewTable(t), key)); }

        internal DynValue ToLua(object o)
        {
            if (o is LuaTable) return DynValue.NewTable(((LuaTable)o).table);
            if (o is LuaFunction) return DynValue.NewClosure(((LuaFunction)o).fn);
            return DynValue.FromObject(script, o);
        }

        internal object ToCs(DynValue v)
        {
            switch (v.Type)
            {
                case DataType.Nil: case DataType.Void: return null;
                case DataType.Table: return new LuaTable(this, v.Table);
                case DataType.Function: return new LuaFunction(this, v.Function);
                case DataType.UserData: return v.UserData.Object;
                case DataType.Tuple: return v.Tuple.Length > 0 ? ToCs(v.Tuple[0]) : null;
                default: return v.ToObject();
            }
        }
    }
}
