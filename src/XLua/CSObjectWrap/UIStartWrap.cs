/*
 * Exposes UIStart to Lua: __Register sets up a class table holding only UnderlyingSystemType and
 * no instance members, with __CreateInstance as its constructor.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    public class UIStartWrap
    {
        public UIStartWrap()
        {
        }

        public static void __Register(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UIStart), L, objectTranslator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(UIStart), L, objectTranslator, null, null, null, null, null);
            // The class field count 1 matches the one RegisterObject call below.
            Utils.BeginClassRegister(typeof(UIStart), L, UIStartWrap.__CreateInstance, 1, 0, 0);
            Utils.RegisterObject(L, objectTranslator, -4, "UnderlyingSystemType", typeof(UIStart));
            Utils.EndClassRegister(typeof(UIStart), L, objectTranslator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            try
            {
                // Calling the class table passes the table itself first, so one stack slot means
                // no arguments were given; any other count reaches the error below.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    UIStart o = new UIStart();
                    objectTranslator.Push(L, o);
                    return 1;
                }
            }
            catch (Exception e)
            {
                // Turns a C# exception into a Lua error carrying its text.
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UIStart constructor!");
        }
    }

}
