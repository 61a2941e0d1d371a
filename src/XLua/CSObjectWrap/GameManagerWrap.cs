/*
 * Exposes GameManager to Lua through xLua. __Register fills the per-object method, getter and
 * setter tables and the class table, and each static callback below is what Lua runs when a script
 * touches one of those names. Every instance callback takes its C# target from Lua stack slot 1,
 * which is the self of a colon call such as gm:PlaceOneBlock(). It reads any further argument from
 * slot 2, calls the matching GameManager member, and returns how many values it left on the stack.
 * C# exceptions raised inside the try blocks become Lua errors whose message carries the exception
 * text.
 */
using System;
using XLua;

namespace XLua.CSObjectWrap
{
    using System;
    using XLua;
    using LuaAPI = XLua.LuaDLL.Lua;
    
    /// <summary>
    /// All members are static; the class holds no state of its own and only routes Lua stack values
    /// to and from GameManager instances.
    /// </summary>
    public class GameManagerWrap
    {
        public static void __Register(System.IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            // After this call the method table sits at stack slot -3, the getter table at -2 and
            // the setter table at -1, which is why the registrations below use those offsets. The
            // counts 0, 10, 2 and 2 are the metamethods, methods, getters and setters registered
            // below; keep them equal to the RegisterFunc calls when adding or removing a member.
            Utils.BeginObjectRegister(typeof(GameManager), L, _translator, 0, 10, 2, 2, -1);
            Utils.RegisterFunc(L, -3, "PlaceOneBlock", _m_PlaceOneBlock);
            Utils.RegisterFunc(L, -3, "RefreshData", _m_RefreshData);
            Utils.RegisterFunc(L, -3, "RegisterStartGameEvent", _m_RegisterStartGameEvent);
            Utils.RegisterFunc(L, -3, "RegisterClearGameEvent", _m_RegisterClearGameEvent);
            Utils.RegisterFunc(L, -3, "RegisterWinGameEvent", _m_RegisterWinGameEvent);
            Utils.RegisterFunc(L, -3, "RegisterRefreshSelectUIEvent", _m_RegisterRefreshSelectUIEvent);
            Utils.RegisterFunc(L, -3, "StartGameHandle", _m_StartGameHandle);
            Utils.RegisterFunc(L, -3, "WinGameHandle", _m_WinGameHandle);
            Utils.RegisterFunc(L, -3, "ClearGameHandle", _m_ClearGameHandle);
            Utils.RegisterFunc(L, -3, "RefreshSelectUIHandle", _m_RefreshSelectUIHandle);
            // Getter names are the keys Lua indexes with, exactly as spelled here, so scripts must
            // read obj.PlacedNmber with this spelling for the lookup to hit.
            Utils.RegisterFunc(L, -2, "CurrentLevelData", _g_get_CurrentLevelData);
            Utils.RegisterFunc(L, -2, "PlacedNmber", _g_get_PlacedNmber);
            
			
			
            // Setters use the same names as the getters, so an assignment such as
            // obj.CurrentLevelData = x from Lua lands in _s_set_CurrentLevelData.
            Utils.RegisterFunc(L, -1, "CurrentLevelData", _s_set_CurrentLevelData);
            Utils.RegisterFunc(L, -1, "PlacedNmber", _s_set_PlacedNmber);
            
			
            // The nulls supply no C# indexer, new-indexer, base type or array accessors to the
            // object metatable.
            Utils.EndObjectRegister(typeof(GameManager), L, _translator, null, null,
                null, null, null);

            // Lua calls to GameManager(...) are routed to __CreateInstance. The 7 is the number of
            // class fields placed at slot -4 below, and the two zeros mean no static getters or
            // setters.
            Utils.BeginClassRegister(typeof(GameManager), L, __CreateInstance, 7, 0, 0);
            // Lua reads the literal values written here, stored in the class table at registration
            // time; these entries are not looked up on GameManager when Lua reads them.
            Utils.RegisterObject(L, _translator, -4, "InitKey", @"kldsadkladllfhjhfjudiedaasflsdk");
            Utils.RegisterObject(L, _translator, -4, "PassLevelKey", @";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf");
            Utils.RegisterObject(L, _translator, -4, "CanPlayNumKey", @"klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol");
            Utils.RegisterObject(L, _translator, -4, "CanPlayNumValue", 2);
            Utils.RegisterObject(L, _translator, -4, "FirstPayCanPlay", 12);
            Utils.RegisterObject(L, _translator, -4, "SecondPayCanPlay", 100);
            // Lets a script get the System.Type of GameManager from the class table, for example
            // to pass to C# APIs that take a Type.
            Utils.RegisterObject(L, _translator, -4, "UnderlyingSystemType", typeof(GameManager));
            
			
			
            Utils.EndClassRegister(typeof(GameManager), L, _translator);
        }
		
		/// <summary>
		/// Lua invokes the class table itself, so slot 1 holds that table and a call with no
		/// constructor arguments leaves exactly one value on the stack. For example, GameManager()
		/// gives a top of 1 and pushes a new instance, while GameManager(5) gives a top of 2, skips
		/// the branch and reaches the "invalid arguments" error.
		/// </summary>
		[MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int __CreateInstance(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
			
			try {
				if(LuaDLL.Lua.lua_gettop(L) == 1)
				{
					GameManager gen_ret = new GameManager();
					_translator.Push(L, gen_ret);
                    return 1;
				}
				
			}
			catch(System.Exception gen_e) {
				// luaL_error raises a Lua error and does not return normally; the return only
				// satisfies the int signature of a lua_CSFunction.
				return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
			}
            return LuaDLL.Lua.luaL_error(L, "invalid arguments to GameManager constructor!");
            
        }
        
        /// <summary>
        /// Lua calls gm:PlaceOneBlock() with no arguments besides self. The method returns nothing
        /// to Lua, so the callback pushes nothing and returns 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_PlaceOneBlock(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            // FastGetCSObj resolves the userdata in slot 1 back to the C# object it stands for.
            // The cast here sits before the try, so its failure is not turned into a Lua error by
            // the catch below.
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    gen_to_be_invoked.PlaceOneBlock(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Same shape as PlaceOneBlock: self in slot 1, no other argument, no result.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RefreshData(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    gen_to_be_invoked.RefreshData(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Expects gm:RegisterStartGameEvent(fn). The Lua function in slot 2 is handed to
        /// GameManager as a C# delegate.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RegisterStartGameEvent(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // GetDelegate converts the Lua function in slot 2 into an InitGame delegate,
                    // so GameManager can later invoke the Lua code from C#.
                    InitGame _event = _translator.GetDelegate<InitGame>(L, 2);
                    
                    gen_to_be_invoked.RegisterStartGameEvent( _event );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RegisterClearGameEvent(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // The clear, win and refresh-select registrations take a parameterless
                    // System.Action, unlike the start event, which takes the InitGame delegate
                    // type.
                    System.Action _event = _translator.GetDelegate<System.Action>(L, 2);
                    
                    gen_to_be_invoked.RegisterClearGameEvent( _event );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Identical to RegisterClearGameEvent except for the target method; slot 2 must hold a Lua
        /// function convertible to System.Action.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RegisterWinGameEvent(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    System.Action _event = _translator.GetDelegate<System.Action>(L, 2);
                    
                    gen_to_be_invoked.RegisterWinGameEvent( _event );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// Same conversion of slot 2 into a System.Action, passed to RegisterRefreshSelectUIEvent.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RegisterRefreshSelectUIEvent(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    System.Action _event = _translator.GetDelegate<System.Action>(L, 2);
                    
                    gen_to_be_invoked.RegisterRefreshSelectUIEvent( _event );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// The four *Handle callbacks take only self and push nothing back, so each returns 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_StartGameHandle(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    gen_to_be_invoked.StartGameHandle(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_WinGameHandle(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    // Runs GameManager.WinGameHandle on the instance in slot 1; any exception it
                    // throws reaches Lua as an error string.
                    gen_to_be_invoked.WinGameHandle(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_ClearGameHandle(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    gen_to_be_invoked.ClearGameHandle(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _m_RefreshSelectUIHandle(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
            
            
            try {
                
                {
                    gen_to_be_invoked.RefreshSelectUIHandle(  );
                    
                    
                    
                    return 0;
                }
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
        }
        
        /// <summary>
        /// A getter receives the object in slot 1, pushes exactly one value and therefore returns
        /// 1. Its cast runs inside the try, so a wrong self becomes a Lua error.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_CurrentLevelData(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
                // The translator converts the CurrentLevelData value into its Lua representation
                // before it is pushed.
                _translator.Push(L, gen_to_be_invoked.CurrentLevelData);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _g_get_PlacedNmber(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
                // PlacedNmber is an integer, so it is pushed straight as a Lua integer without
                // going through the translator.
                LuaDLL.Lua.xlua_pushinteger(L, gen_to_be_invoked.PlacedNmber);
                
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        
        /// <summary>
        /// A setter reads the object from slot 1 and the new value from slot 2, pushes nothing and
        /// returns 0.
        /// </summary>
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_CurrentLevelData(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
                // GetObject converts the Lua value in slot 2 toward LevelData, and the cast then
                // checks the result before it is stored.
                gen_to_be_invoked.CurrentLevelData = (LevelData)_translator.GetObject(L, 2, typeof(LevelData));
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(XLua.LuaDLL.lua_CSFunction))]
        static int _s_set_PlacedNmber(IntPtr L)
        {
            ObjectTranslator _translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                GameManager gen_to_be_invoked = (GameManager)_translator.FastGetCSObj(L, 1);
                // xlua_tointeger reads slot 2 as an int; for example, obj.PlacedNmber = 3 from Lua
                // stores 3.
                gen_to_be_invoked.PlacedNmber = LuaAPI.xlua_tointeger(L, 2);
            } catch(System.Exception gen_e) {
                return LuaDLL.Lua.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
		
		
		
		
    }
}
