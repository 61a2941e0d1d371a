/*
 * Exposes GameStart to Lua with the same xLua layout: __Register fills the instance method, getter
 * and setter tables and a class table, and each static callback moves values between the Lua stack
 * and a GameStart instance. Two of the three methods return a System.Collections.IEnumerator,
 * which is pushed to Lua as a C# object without being stepped here, while ShowProgress takes two
 * 64-bit integers and returns nothing. Lua can read and assign four fields: three UnityEngine.UI
 * components and a string. Exceptions raised inside the try blocks reach Lua as errors carrying
 * the exception text.
 */
using System;
using System.Collections.Generic;
using XLua;

namespace XLua.CSObjectWrap
{
    using System;
    using System.Collections.Generic;
    using XLua;
    using LuaAPI = XLua.LuaDLL.Lua;
    
    public class GameStartWrap
    {
        public static void __Register(System.IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            // The counts 0, 3, 4 and 4 are the metamethods, methods, getters and setters
            // registered below. The methods go into the table at slot -3, the getters at -2 and
            // the setters at -1.
            Utils.BeginObjectRegister(typeof(GameStart), L, _translator, 0, 3, 4, 4, -1);
            Utils.RegisterFunc(L, -3, "FixBug", _m_FixBug);
            Utils.RegisterFunc(L, -3, "WriteABToPhone", _m_WriteABToPhone);
            Utils.RegisterFunc(L, -3, "ShowProgress", _m_ShowProgress);
            Utils.RegisterFunc(L, -2, "txtStr", _g_get_txtStr);
            Utils.RegisterFunc(L, -2, "img", _g_get_img);
            Utils.RegisterFunc(L, -2, "slider", _g_get_slider);
            Utils.RegisterFunc(L, -2, "testImgName", _g_get_testImgName);
            
			
			
            // Each setter is keyed by the same name as its getter, so a field both read and
            // assigned from Lua needs an entry in both tables.
            Utils.RegisterFunc(L, -1, "txtStr", _s_set_txtStr);
            Utils.RegisterFunc(L, -1, "img", _s_set_img);
            Utils.RegisterFunc(L, -1, "slider", _s_set_slider);
            Utils.RegisterFunc(L, -1, "testImgName", _s_set_testImgName);
            
			
            // The nulls supply no C# indexer, new-indexer, base type or array accessors.
            Utils.EndObjectRegister(typeof(GameStart), L, _translator, null, null,
                null, null, null);

            // The 1 is the single class field registered below, UnderlyingSystemType; there are no
            // static getters or setters.
            Utils.BeginClassRegister(typeof(GameStart), L, __CreateInstance, 1, 0, 0);
            Utils.RegisterObject(L, _translator, -4, "UnderlyingSystemType", typeof(GameStart));
            
			
			
            Utils.EndClassRegister(typeof(GameStart), L, _translator);
        }
		
		/// <summary>
		/// Only an argument-free GameStart() call succeeds. The class table occupies slot 1, so any
		/// extra argument makes the top exceed 1 and ends in the "invalid arguments" error.
		/// </summary>
		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
			
			try {
				if(LuaDLL.Lua.lua_gettop(L) == 1)
				{
					GameStart gen_ret = new GameStart();
					_translator.Push(L, gen_ret);
                    return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to GameStart constructor!");
            
        }
        
        /// <summary>
        /// Returns one value, the IEnumerator from FixBug. It is handed to Lua as an object
        /// reference; nothing in this callback advances it, so the script must drive it or pass it
        /// to something that does.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_FixBug(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // Calling FixBug only obtains the enumerator; with an iterator method, its
                    // body does not start until MoveNext is first called.
                    System.Collections.IEnumerator gen_ret = gen_to_be_invoked.FixBug(  );
                    _translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_WriteABToPhone(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // lua_tostring reads slot 2 as the name; a Lua number there comes through in
                    // its string form.
                    string name = LuaAPI.lua_tostring(L, 2);
                    
                    // Like FixBug, this yields an enumerator that Lua receives as its single
                    // result, hence the return 1.
                    System.Collections.IEnumerator gen_ret = gen_to_be_invoked.WriteABToPhone( name );
                    _translator.Push(L, gen_ret);
                    
                    
                    
                    return 1;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_ShowProgress(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // Both arguments are read as 64-bit integers. For example, go:ShowProgress(3,
                    // 10) from Lua passes value 3 and max 10.
                    long value = LuaAPI.lua_toint64(L, 2);
                    long max = LuaAPI.lua_toint64(L, 3);
                    
                    gen_to_be_invoked.ShowProgress( value, max );
                    
                    
                    
                    // ShowProgress returns void, so nothing is pushed and the count is 0.
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_txtStr(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // The Text component is pushed through the translator, so Lua gets a reference to
                // the same C# object rather than its text.
                _translator.Push(L, gen_to_be_invoked.txtStr);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_img(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // Pushes the Image component held by the instance; Lua can then call its members
                // through that object's own wrapper.
                _translator.Push(L, gen_to_be_invoked.img);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_slider(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // Pushes the Slider component held by the instance.
                _translator.Push(L, gen_to_be_invoked.slider);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_testImgName(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // testImgName is a string, so it is pushed straight as a Lua string without going
                // through the translator.
                LuaAPI.lua_pushstring(L, gen_to_be_invoked.testImgName);
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_txtStr(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // GetObject converts slot 2 toward UnityEngine.UI.Text and the cast checks it, so
                // assigning from Lua replaces the component reference held by this GameStart.
                gen_to_be_invoked.txtStr = (UnityEngine.UI.Text)_translator.GetObject(L, 2, typeof(UnityEngine.UI.Text));
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_img(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // Same pattern for the Image field: slot 2 is converted, cast and stored.
                gen_to_be_invoked.img = (UnityEngine.UI.Image)_translator.GetObject(L, 2, typeof(UnityEngine.UI.Image));
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_slider(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // Same pattern for the Slider field.
                gen_to_be_invoked.slider = (UnityEngine.UI.Slider)_translator.GetObject(L, 2, typeof(UnityEngine.UI.Slider));
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_testImgName(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameStart gen_to_be_invoked = (GameStart)_translator.FastGetCSObj(L, 1);
                // The string in slot 2 replaces testImgName; as with the getter, no translator is
                // involved.
                gen_to_be_invoked.testImgName = LuaAPI.lua_tostring(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
		
		
		
		
    }
}
