// Stands in for ToLua's NoToLuaAttribute (marks members ToLua does not export; nothing reads it here).
using System;

namespace LuaInterface
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class NoToLuaAttribute : Attribute { }
}
