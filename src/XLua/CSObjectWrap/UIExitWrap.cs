/*
 * Exposes UIExit to Lua with an empty set of instance members and a class table whose constructor
 * builds a UIExit when called with one stack value.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIExitWrap
    {
		public UIExitWrap()
		{
		}

		public static void __Register(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(UIExit), L, translator, 0, 0, 0, 0, -1);
			
			Utils.EndObjectRegister(typeof(UIExit), L, translator, null, null, null, null, null);
			// __CreateInstance is installed here as the class constructor; RegisterObject then
			// stores the UIExit Type under UnderlyingSystemType at index -4.
			Utils.BeginClassRegister(typeof(UIExit), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UIExit));
			Utils.EndClassRegister(typeof(UIExit), L, translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
				{
					UIExit gen_ret = new UIExit();
					// Returning 1 tells Lua that the one value Push placed on the stack is the
					// call's result.
					translator.Push(L, gen_ret);
                    
					return 1;
				}
                
			}
			catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
			return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UIExit constructor!");
            
        }
    }
}
