/*
 * Implements InvokeLua.ICalc on top of a Lua table held by reference, so C# callers of Add and
 * Mult are served by that table's Add function and Mult field. Each member takes the environment's
 * lock, pushes the table, looks up the field by name and restores the Lua stack to its earlier
 * height before returning or throwing.
 */
using System;
using XLua;
using InvokeLua;

namespace XLua.CSObjectWrap
{
    using System;
    using XLua;
    using LuaAPI = XLua.LuaDLL.Lua;
    
    public class InvokeLuaICalcBridge : LuaBase, InvokeLua.ICalc
    {
        public InvokeLuaICalcBridge(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        public static LuaBase __Create(int reference, LuaEnv luaenv)
        {
            return new InvokeLuaICalcBridge(reference, luaenv);
        }
        
        public int Add(int a, int b)
        {
            // The lock serializes use of the single Lua state that every bridge on this LuaEnv
            // shares.
            lock (luaEnv.luaEnvLock)
            {
                IntPtr L = luaEnv.L;
                // load_error_func pushes the error handler and returns its slot. Because of that,
                // __gen_error - 1 is the stack top from before this call, and every error path
                // unwinds to it.
                int __gen_error = LuaAPI.load_error_func(L, luaEnv.errorFuncRef);
                LuaAPI.lua_getref(L, luaReference);
				LuaAPI.xlua_pushasciistring(L, "Add");
                if (0 != LuaAPI.xlua_pgettable(L, -2))
                {
                    luaEnv.ThrowExceptionFromError(__gen_error - 1);
                }
                
                
                
                if (!LuaAPI.lua_isfunction(L, -1))
                {
                    LuaAPI.xlua_pushasciistring(L, "no such function Add");
                    luaEnv.ThrowExceptionFromError(__gen_error - 1);
                }
                // The table is copied above the function and the original removed, leaving
                // handler, function, self. With a and b that makes 3 arguments, so the Lua side is
                // called as tbl:Add(a, b).
                LuaAPI.lua_pushvalue(L, -2);
                LuaAPI.lua_remove(L, -3);
				LuaAPI.xlua_pushinteger(L, a);
				LuaAPI.xlua_pushinteger(L, b);
				
                int __gen_ret = LuaAPI.lua_pcall(L, 3, 1, __gen_error);
                if (__gen_ret != 0)
                    luaEnv.ThrowExceptionFromError(__gen_error - 1);
                
                // The single result sits just above the handler. Example: with the handler in slot
                // 6, the result is in slot 7, and settop(5) then clears both.
                int __gen_result = LuaAPI.xlua_tointeger(L, __gen_error + 1);
                LuaAPI.lua_settop(L, __gen_error - 1);
                return __gen_result;
            }
        }
        
        
        public int Mult
        {
            get
            {
                lock (luaEnv.luaEnvLock)
                {
                    IntPtr L = luaEnv.L;
                    int __gen_top = LuaAPI.lua_gettop(L);
                    LuaAPI.lua_getref(L, luaReference);
					LuaAPI.xlua_pushasciistring(L, "Mult");
                    if (0 != LuaAPI.xlua_pgettable(L, -2))
                    {
                        luaEnv.ThrowExceptionFromError(__gen_top);
                    }
                    
                    
                    int __gen_ret = LuaAPI.xlua_tointeger(L, -1);
                    // Pops the Mult value and the table beneath it, returning the stack to
                    // __gen_top.
                    LuaAPI.lua_pop(L, 2);
                    return __gen_ret;
                }
            }
            set
            {
                lock (luaEnv.luaEnvLock)
                {
                    IntPtr L = luaEnv.L;
                    int __gen_top = LuaAPI.lua_gettop(L);
                    LuaAPI.lua_getref(L, luaReference);
					LuaAPI.xlua_pushasciistring(L, "Mult");
					LuaAPI.xlua_pushinteger(L, value);
                    
                    // psettable consumes the key and value, leaving only the table, which the
                    // following pop removes.
                    if (0 != LuaAPI.xlua_psettable(L, -3))
                    {
                        luaEnv.ThrowExceptionFromError(__gen_top);
                    }
                    LuaAPI.lua_pop(L, 1);
                }
            }
        }
        
		
    }
}
