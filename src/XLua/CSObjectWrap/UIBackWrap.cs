/*
 * Exposes UIBack to Lua with no instance members. __Register sets up empty object tables plus a
 * class table whose constructor callback builds a UIBack and pushes it back to Lua.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIBackWrap
    {
		public UIBackWrap()
		{
		}

		public static void __Register(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UIBack), L, translator, 0, 0, 0, 0, -1);
			
			Utils.EndObjectRegister(typeof(UIBack), L, translator, null, null, null, null, null);
			Utils.BeginClassRegister(typeof(UIBack), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UIBack));
			Utils.EndClassRegister(typeof(UIBack), L, translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				// Any stack count other than one skips construction and reaches the argument error
				// below, while a thrown exception is reported with its full text instead.
				if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
				{
					UIBack gen_ret = new UIBack();
					translator.Push(L, gen_ret);
                    
					return 1;
				}
                
			}
			catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
			return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UIBack constructor!");
            
        }
    }
}
