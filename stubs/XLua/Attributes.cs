// Stand-in for xLua's configuration attributes (LuaCallCSharp, CSharpCallLua, Hotfix and their
// flags) and its MonoPInvokeCallback attribute. They only mark code here: xLua's code generator and
// its [Hotfix] IL rewrite at build time are not rebuilt; Lua reaches any public member by reflection.
using System;

namespace XLua
{
    public enum GenFlag
    {
        No = 0,
    }

    public enum HotfixFlag
    {
        Stateless = 0,
    }

    /// <summary>
    /// Marks types (or a static list of types) that Lua calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface
        | AttributeTargets.Delegate | AttributeTargets.Property | AttributeTargets.Field)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; private set; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }

    /// <summary>
    /// Marks delegate and interface types (or a static list of them) that C# uses to call Lua.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface
        | AttributeTargets.Delegate | AttributeTargets.Property | AttributeTargets.Field)]
    public class CSharpCallLuaAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type whose methods a Lua hot-fix may replace. Only a mark here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field)]
    public class HotfixAttribute : Attribute
    {
        public HotfixFlag Flag { get; private set; }

        public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless)
        {
            Flag = flag;
        }
    }

    /// <summary>
    /// Marks a static method that native code calls back. Only a mark on .NET.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type DelegateType { get; private set; }

        public MonoPInvokeCallbackAttribute(Type delegateType)
        {
            DelegateType = delegateType;
        }
    }
}
