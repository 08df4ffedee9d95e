// Stands in for ToLua's LuaBaseRef: a reference to a Lua value (nothing to release over MoonSharp).
using System;

namespace LuaInterface
{
    public class LuaBaseRef : IDisposable
    {
        public virtual void Dispose() { }
    }
}
