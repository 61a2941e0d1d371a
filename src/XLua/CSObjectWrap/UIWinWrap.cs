/*
 * Registers UIWin with xLua so Lua can create it: the class table carries only
 * UnderlyingSystemType and __CreateInstance serves as the constructor, while instances get no
 * members.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    public class UIWinWrap
    {
        public UIWinWrap()
        {
        }

        public static void __Register(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UIWin), L, objectTranslator, 0, 0, 0, 0, -1);
            Utils.EndObjectRegister(typeof(UIWin), L, objectTranslator, null, null, null, null, null);
            // The last three counts are one class field, the UnderlyingSystemType below, and no
            // static getters or setters.
            Utils.BeginClassRegister(typeof(UIWin), L, UIWinWrap.__CreateInstance, 1, 0, 0);
            Utils.RegisterObject(L, objectTranslator, -4, "UnderlyingSystemType", typeof(UIWin));
            Utils.EndClassRegister(typeof(UIWin), L, objectTranslator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator objectTranslator = ObjectTranslatorPool.Instance.Find(L);
            try
            {
                // Only a call with no arguments, where the stack holds just the called class
                // table, builds and pushes a new UIWin as the single return value.
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    UIWin o = new UIWin();
                    objectTranslator.Push(L, o);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return LuaAPI.luaL_error(L, "c# exception:" + e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to UIWin constructor!");
        }
    }

}
