/*
 * Lets Lua create UIDownload objects and assign their TxtTip and SliderProgress members.
 * __Register fills the setter table with the two assignment callbacks and the class table with the
 * constructor. Each setter reads the target object from stack slot 1 and the new value from slot
 * 2, and reports any C# exception as a Lua error.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UIDownloadWrap
    {
		public UIDownloadWrap()
		{
		}

		public static void __Register(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The setter count of 2 matches the two RegisterFunc calls at index -1, and the getter
            // count is 0, so this registration adds no getters for these members.
            Utils.BeginObjectRegister(typeof(UIDownload), L, translator, 0, 0, 0, 2, -1);
			
			Utils.RegisterFunc(L, -1, "TxtTip", _s_set_TxtTip);
			Utils.RegisterFunc(L, -1, "SliderProgress", _s_set_SliderProgress);
			
			Utils.EndObjectRegister(typeof(UIDownload), L, translator, null, null, null, null, null);
			Utils.BeginClassRegister(typeof(UIDownload), L, __CreateInstance, 1, 0, 0);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UIDownload));
			Utils.EndClassRegister(typeof(UIDownload), L, translator);
        }

		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
		private static int __CreateInstance(IntPtr L)
		{
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				if(XLua.LuaDLL.Lua.lua_gettop(L) == 1)
				{
					UIDownload gen_ret = new UIDownload();
					translator.Push(L, gen_ret);
                    
					return 1;
				}
                
			}
			catch(System.Exception gen_e) {
				return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
			return XLua.LuaDLL.Lua.luaL_error(L, "invalid arguments to UIDownload constructor!");
            
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_TxtTip(IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            try {
                UIDownload gen_to_be_invoked = (UIDownload)translator.FastGetCSObj(L, 1);
                gen_to_be_invoked.TxtTip = XLua.LuaDLL.Lua.lua_tostring(L, 2);
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        private static int _s_set_SliderProgress(IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
            try {
                UIDownload gen_to_be_invoked = (UIDownload)translator.FastGetCSObj(L, 1);
                // lua_tonumber yields 0 for a value Lua cannot turn into a number, and the double
                // is narrowed to float, so assigning "abc" stores 0 and 0.1 is stored as the
                // nearest float.
                gen_to_be_invoked.SliderProgress = (float)XLua.LuaDLL.Lua.lua_tonumber(L, 2);
            } catch(System.Exception gen_e) {
                return XLua.LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            // Returning 0 pushes no results back to Lua.
            return 0;
        }
    }
}
