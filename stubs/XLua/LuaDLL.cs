// Stand-in for xLua's XLua.LuaDLL (the P/Invoke layer over the native xlua library): the
// lua_CSFunction delegate and the Lua functions the generated wraps call, handed to the native
// Lua 5.4 of the NuGet package KeraLua. Written from the callers in src/.
using System;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace XLua.LuaDLL
{
    /// <summary>
    /// A C# function Lua can call. It reads its arguments from the stack of L, pushes its results
    /// and returns how many it pushed (or what luaL_error returns).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        /// <summary>
        /// What luaL_error returns. A lua_CSFunction hands it back to the trampoline it runs under
        /// (ObjectTranslator.CallCSFunction), which turns the message left on top of the stack into
        /// a Lua error raised on the Lua side. A longjmp through managed frames is never made.
        /// </summary>
        internal const int ErrorReturn = -0x4C554145;

        internal static KeraLua.Lua State(IntPtr L)
        {
            return KeraLua.Lua.FromIntPtr(L);
        }

        /// <summary>
        /// Leaves the message on top of the stack and returns ErrorReturn; the C# function returns
        /// that, and its trampoline raises the error in Lua.
        /// </summary>
        public static int luaL_error(IntPtr L, string message)
        {
            lua_pushstring(L, message);
            return ErrorReturn;
        }

        public static int lua_gettop(IntPtr L)
        {
            return State(L).GetTop();
        }

        public static void lua_settop(IntPtr L, int top)
        {
            State(L).SetTop(top);
        }

        public static void lua_pop(IntPtr L, int count)
        {
            State(L).Pop(count);
        }

        public static void lua_getref(IntPtr L, int reference)
        {
            State(L).RawGetInteger(LuaRegistry.Index, reference);
        }

        public static void lua_pushvalue(IntPtr L, int index)
        {
            State(L).PushCopy(index);
        }

        public static void lua_remove(IntPtr L, int index)
        {
            State(L).Remove(index);
        }

        public static int lua_pcall(IntPtr L, int nArgs, int nResults, int errorFunc)
        {
            return (int)State(L).PCall(nArgs, nResults, errorFunc);
        }

        public static bool lua_isfunction(IntPtr L, int index)
        {
            return State(L).IsFunction(index);
        }

        /// <summary>
        /// A string, or a number as its text; null for any other Lua type.
        /// </summary>
        public static string lua_tostring(IntPtr L, int index)
        {
            return ToUtf8String(State(L), index);
        }

        public static double lua_tonumber(IntPtr L, int index)
        {
            double? value = State(L).ToNumberX(index);
            return value ?? 0;
        }

        /// <summary>
        /// Integers as they are, other numbers truncated, anything else 0.
        /// </summary>
        public static long lua_toint64(IntPtr L, int index)
        {
            KeraLua.Lua state = State(L);
            if (state.IsInteger(index))
            {
                return state.ToInteger(index);
            }
            double? value = state.ToNumberX(index);
            return value.HasValue ? (long)value.Value : 0;
        }

        public static int xlua_tointeger(IntPtr L, int index)
        {
            return (int)lua_toint64(L, index);
        }

        public static void lua_pushstring(IntPtr L, string value)
        {
            PushUtf8String(State(L), value);
        }

        public static void xlua_pushasciistring(IntPtr L, string value)
        {
            PushUtf8String(State(L), value);
        }

        public static void xlua_pushinteger(IntPtr L, int value)
        {
            State(L).PushInteger(value);
        }

        /// <summary>
        /// Pushes the error handler kept under reference and returns its stack index.
        /// </summary>
        public static int load_error_func(IntPtr L, int reference)
        {
            KeraLua.Lua state = State(L);
            state.RawGetInteger(LuaRegistry.Index, reference);
            return state.GetTop();
        }

        /// <summary>
        /// Protected t[k]: t at index, k on top. On success the value replaces k and 0 is
        /// returned; on an error the message replaces k and the status is returned.
        /// </summary>
        public static int xlua_pgettable(IntPtr L, int index)
        {
            KeraLua.Lua state = State(L);
            int table = state.AbsIndex(index);
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            state.RawGetInteger(LuaRegistry.Index, translator.pgettableRef);
            state.PushCopy(table);
            state.PushCopy(-3);
            int status = (int)state.PCall(2, 1, 0);
            state.Remove(-2);
            return status;
        }

        /// <summary>
        /// Protected t[k] = v: t at index, k and v on top. Both are popped; on an error the
        /// message is left on top and the status returned.
        /// </summary>
        public static int xlua_psettable(IntPtr L, int index)
        {
            KeraLua.Lua state = State(L);
            int table = state.AbsIndex(index);
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            state.RawGetInteger(LuaRegistry.Index, translator.psettableRef);
            state.PushCopy(table);
            state.PushCopy(-4);
            state.PushCopy(-4);
            int status = (int)state.PCall(3, 0, 0);
            if (status == 0)
            {
                state.Pop(2);
            }
            else
            {
                state.Remove(-2);
                state.Remove(-2);
            }
            return status;
        }

        internal static void PushUtf8String(KeraLua.Lua state, string value)
        {
            if (value == null)
            {
                state.PushNil();
                return;
            }
            state.PushBuffer(Encoding.UTF8.GetBytes(value));
        }

        internal static string ToUtf8String(KeraLua.Lua state, int index)
        {
            LuaType type = state.Type(index);
            if (type != LuaType.String && type != LuaType.Number)
            {
                return null;
            }
            byte[] bytes = state.ToBuffer(index, false);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }
    }
}
