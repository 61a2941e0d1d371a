#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CsFunction;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using System;
using XLua;

namespace XLua.CSObjectWrap
{
    public class UITipWrap 
    {
		public UITipWrap()
		{
		}

		public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			Utils.BeginObjectRegister(typeof(UITip), L, translator, 0, 5, 0, 0, -1);
			Utils.RegisterFunc(L, -3, "MoveUp", _m_MoveUp);
			Utils.RegisterFunc(L, -3, "MoveRight", _m_MoveRight);
			Utils.RegisterFunc(L, -3, "MoveDown", _m_MoveDown);
			Utils.RegisterFunc(L, -3, "MoveLeft", _m_MoveLeft);
			Utils.RegisterFunc(L, -3, "Cancel", _m_Cancel);

			Utils.EndObjectRegister(typeof(UITip), L, translator, null, null, null, null, null);

			Utils.BeginClassRegister(typeof(UITip), L, __CreateInstance, 2, 0, 0);
            Utils.RegisterObject(L, translator, -4, "CHANNGETIME", 2f);
			Utils.RegisterObject(L, translator, -4, "UnderlyingSystemType", typeof(UITip));
            
            
			Utils.EndClassRegister(typeof(UITip), L, translator);
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            
			try {
				if(LuaAPI.lua_gettop(L) == 1)
				{
					
					UITip gen_ret = new UITip();
					translator.Push(L, gen_ret);
					return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaAPI.luaL_error(L, "invalid arguments to UITip constructor!");
            
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_MoveUp(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UITip gen_to_be_invoked = (UITip)translator.FastGetCSObj(L, 1);
		    try {
                gen_to_be_invoked.MoveUp(  );
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_MoveRight(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UITip gen_to_be_invoked = (UITip)translator.FastGetCSObj(L, 1);
		    try {
                gen_to_be_invoked.MoveRight(  );
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_MoveDown(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UITip gen_to_be_invoked = (UITip)translator.FastGetCSObj(L, 1);
		    try {
                gen_to_be_invoked.MoveDown(  );
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_MoveLeft(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UITip gen_to_be_invoked = (UITip)translator.FastGetCSObj(L, 1);
		    try {
                gen_to_be_invoked.MoveLeft(  );
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _m_Cancel(RealStatePtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            UITip gen_to_be_invoked = (UITip)translator.FastGetCSObj(L, 1);
		    try {
                gen_to_be_invoked.Cancel(  );
                
                return 0;
            } catch(System.Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
        }
	}
}
