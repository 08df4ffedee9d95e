// Stands in for ToLua's LuaFunction over a MoonSharp closure.
using System;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaFunction : LuaBaseRef
    {
        LuaState L;
        internal Closure fn;

        internal LuaFunction(LuaState l, Closure f) { L = l; fn = f; }

        DynValue call(object[] args)
        {
            DynValue[] a = new DynValue[args.Length];
            for (int i = 0; i < args.Length; i++) a[i] = L.ToLua(args[i]);
            return fn.Call(a);
        }

        public object[] Call(params object[] args)
        {
            DynValue r = call(args);
            if (r.Type != DataType.Tuple) return new object[] { L.ToCs(r) };
            object[] o = new object[r.Tuple.Length];
            for (int i = 0; i < o.Length; i++) o[i] = L.ToCs(r.Tuple[i]);
            return o;
        }

        public R Invoke<T1, T2, R>(T1 a1, T2 a2)
        {
            object o = L.ToCs(call(new object[] { a1, a2 }));
            if (o == null) return default(R);
            return o is R ? (R)o : (R)Convert.ChangeType(o, typeof(R));
        }
    }
}
