// Stands in for xLua's XLua.LuaDLL: lua_CSFunction and the Lua functions the generated wraps and bridges call, over KeraLua's native Lua 5.4.
using System;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace XLua.LuaDLL
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);

    public static class Lua
    {
        // luaL_error leaves the message on the stack and returns this; the trampoline
        // (ObjectTranslator.Trampoline) then has Lua raise it, so no longjmp crosses managed frames.
        internal const int ErrorReturn = -0x4C554145;

        internal static KeraLua.Lua State(IntPtr L) => KeraLua.Lua.FromIntPtr(L);

        public static int luaL_error(IntPtr L, string message)
        {
            lua_pushstring(L, message);
            return ErrorReturn;
        }

        public static int lua_gettop(IntPtr L) => State(L).GetTop();
        public static void lua_settop(IntPtr L, int top) => State(L).SetTop(top);
        public static void lua_pop(IntPtr L, int count) => State(L).Pop(count);
        public static void lua_getref(IntPtr L, int reference) => State(L).RawGetInteger(LuaRegistry.Index, reference);
        public static void lua_pushvalue(IntPtr L, int index) => State(L).PushCopy(index);
        public static void lua_remove(IntPtr L, int index) => State(L).Remove(index);
        public static int lua_pcall(IntPtr L, int nArgs, int nResults, int errorFunc) => (int)State(L).PCall(nArgs, nResults, errorFunc);
        public static bool lua_isfunction(IntPtr L, int index) => State(L).IsFunction(index);
        public static double lua_tonumber(IntPtr L, int index) => State(L).ToNumberX(index) ?? 0;
        public static long lua_toint64(IntPtr L, int index) => State(L).IsInteger(index) ? State(L).ToInteger(index) : (long)lua_tonumber(L, index);
        public static int xlua_tointeger(IntPtr L, int index) => (int)lua_toint64(L, index);
        public static void xlua_pushinteger(IntPtr L, int value) => State(L).PushInteger(value);
        public static void xlua_pushasciistring(IntPtr L, string value) => lua_pushstring(L, value);

        // Strings cross as UTF-8; a number reads as its text.
        public static void lua_pushstring(IntPtr L, string value)
        {
            if (value == null)
            {
                State(L).PushNil();
            }
            else
            {
                State(L).PushBuffer(Encoding.UTF8.GetBytes(value));
            }
        }

        public static string lua_tostring(IntPtr L, int index)
        {
            LuaType type = State(L).Type(index);
            return type == LuaType.String || type == LuaType.Number ? Encoding.UTF8.GetString(State(L).ToBuffer(index, false)) : null;
        }

        // Pushes the error handler and returns its stack index.
        public static int load_error_func(IntPtr L, int reference)
        {
            lua_getref(L, reference);
            return lua_gettop(L);
        }

        // t[k] with t at index and k on top, protected: k is replaced by the value or the error.
        public static int xlua_pgettable(IntPtr L, int index) => ProtectedCall(L, index, ObjectTranslatorPool.Instance.Find(L).pgetRef, 1);

        // t[k] = v with t at index and k, v on top, protected: both popped, or replaced by the error.
        public static int xlua_psettable(IntPtr L, int index) => ProtectedCall(L, index, ObjectTranslatorPool.Instance.Find(L).psetRef, 2);

        private static int ProtectedCall(IntPtr L, int index, int function, int count)
        {
            KeraLua.Lua s = State(L);
            int table = s.AbsIndex(index);
            lua_getref(L, function);
            s.PushCopy(table);
            for (int i = 0; i < count; i++)
            {
                s.PushCopy(-count - 2);
            }
            int status = (int)s.PCall(count + 1, 2 - count, 0);
            if (status != 0 || count == 1)
            {
                s.Rotate(-count - 1, 1);
            }
            s.Pop(count);
            return status;
        }
    }
}
