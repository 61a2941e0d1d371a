/*
 * Exposes UIEnter to Lua as a constructible type with no registered instance members. __Register
 * runs the object Begin/End pair before the class Begin/End pair, each End closing the tables its
 * Begin opened.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIEnterWrap
    {
		public UIEnterWrap()
		{
		}

		public static void __Register(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UIEnter), L, translator, 0, 0, 0, 0, -1);
			
			Utils.EndObjectRegister(typeof(UIEnter), L, translator, null, null, null, null, null);
			Utils.BeginClassRegister(typeof(UIEnter), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UIEnter));
			Utils.EndClassRegister(typeof(UIEnter), L, translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
				{
					UIEnter gen_ret = new UIEnter();
					translator.Push(L, gen_ret);
                    
					return 1;
				}
                
			}
			catch(System.Exception gen_e) {
				// luaL_error raises a Lua error and does not return normally, so returning its
				// value only satisfies the int signature.
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
			return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UIEnter constructor!");
            
        }
    }
}
