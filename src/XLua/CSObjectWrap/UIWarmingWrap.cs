/*
 * Makes UIWarming constructible from Lua: __Register gives it no instance methods or properties
 * and a class table with only UnderlyingSystemType, whose constructor is __CreateInstance.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    public class UIWarmingWrap
    {
        public UIWarmingWrap()
        {
        }

        public static void __Register(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            // The four zero counts leave UIWarming instances with no Lua-visible methods, getters
            // or setters.
            Utils.BeginObjectRegister(typeof(UIWarming), L, objectTranslator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(UIWarming), L, objectTranslator, null, null, null, null, null);
            Utils.BeginClassRegister(typeof(UIWarming), L, UIWarmingWrap.__CreateInstance, 1, 0, 0);
            Utils.RegisterObject(L, objectTranslator, -4, "UnderlyingSystemType", typeof(UIWarming));
            Utils.EndClassRegister(typeof(UIWarming), L, objectTranslator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            try
            {
                // A single stack slot is the class table that Lua passes when it is called,
                // meaning no constructor arguments were given.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    UIWarming o = new UIWarming();
                    objectTranslator.Push(L, o);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            // Reached for any argument count other than none; luaL_error raises the error in Lua.
            return LuaAPI.luaL_error(L, "invalid arguments to UIWarming constructor!");
        }
    }

}
