/*
 * Exposes UIAbout to Lua. __Register builds the instance and class tables for the type. One
 * callback serves as the Lua-side constructor and the other as the OnBtnWeiBoClick method. Each
 * callback finds the translator for the Lua state, reads the Lua stack and reports any C#
 * exception as a Lua error.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIAboutWrap
    {
		public UIAboutWrap()
		{
		}

		public static void __Register(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The method count of 1 matches the single RegisterFunc below, which uses index -3 to
            // reach the method table this call leaves on the stack until EndObjectRegister.
            Utils.BeginObjectRegister(typeof(UIAbout), L, translator, 0, 1, 0, 0, -1);
			
			Utils.RegisterFunc(L, -3, "OnBtnWeiBoClick", _m_OnBtnWeiBoClick);
			
			Utils.EndObjectRegister(typeof(UIAbout), L, translator, null, null, null, null, null);
			Utils.BeginClassRegister(typeof(UIAbout), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UIAbout));
			Utils.EndClassRegister(typeof(UIAbout), L, translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				// Only a stack of exactly one value is accepted, matching the parameterless
				// constructor; any other count falls through to the argument error.
				if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
				{
					UIAbout gen_ret = new UIAbout();
					translator.Push(L, gen_ret);
                    
					return 1;
				}
                
			}
			catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
			return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UIAbout constructor!");
            
        }
        
		
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _m_OnBtnWeiBoClick(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UIAbout gen_to_be_invoked = (UIAbout)translator.FastGetCSObj(L, 1);
            try {
                
			    gen_to_be_invoked.OnBtnWeiBoClick(  );
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Returning 0 tells Lua that the call pushed no results.
            return 0;
        }
    }
}
