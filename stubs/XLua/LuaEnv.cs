// Stands in for xLua's LuaEnv, LuaException, LuaBase and LuaTable: one KeraLua state with CS, typeof and require from Resources; Lua functions as C# delegates.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using KeraLua;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public class LuaEnv : IDisposable
    {
        public readonly object luaEnvLock = new object();
        public int errorFuncRef = -1;
        internal readonly ObjectTranslator Translator;
        internal readonly ConcurrentQueue<int> Released = new ConcurrentQueue<int>();
        private readonly KeraLua.Lua state = new KeraLua.Lua(true);
        private bool disposed;

        public LuaEnv()
        {
            Translator = new ObjectTranslator(this, state.Handle);
            errorFuncRef = Translator.errorFuncRef;
        }

        public IntPtr L => disposed ? IntPtr.Zero : state.Handle;

        public LuaTable Global
        {
            // Each read takes a new registry reference and returns a new table object, unlike
            // xLua, which returns one table made when the environment starts.
            get
            {
                lock (luaEnvLock)
                {
                    ThrowIfDisposed();
                    state.PushGlobalTable();
                    return new LuaTable(state.Ref(LuaRegistry.Index), this);
                }
            }
        }

        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            lock (luaEnvLock)
            {
                ThrowIfDisposed();
                Tick();
                int top = state.GetTop();
                int errFunc = LuaAPI.load_error_func(state.Handle, errorFuncRef);
                if (state.LoadBuffer(Encoding.UTF8.GetBytes(chunk.TrimStart('\uFEFF')), chunkName) != LuaStatus.OK
                    || state.PCall(0, -1, errFunc) != LuaStatus.OK)
                {
                    ThrowExceptionFromError(top);
                }
                object[] results = Enumerable.Range(errFunc + 1, state.GetTop() - errFunc)
                    .Select(i => Translator.GetObject(state.Handle, i, typeof(object))).ToArray();
                state.SetTop(top);
                return results;
            }
        }

        // Gives back the Lua values C# let go of and steps the collector.
        public void Tick()
        {
            lock (luaEnvLock)
            {
                if (!disposed)
                {
                    while (Released.TryDequeue(out int reference))
                    {
                        state.Unref(LuaRegistry.Index, reference);
                    }
                    state.GarbageCollector(LuaGC.Step, 0);
                }
            }
        }

        /// <summary>
        /// Closes the state even while C# delegates still wrap Lua functions, unlike xLua, whose
        /// Dispose throws while any such delegate is alive.
        /// </summary>
        public void Dispose()
        {
            lock (luaEnvLock)
            {
                if (!disposed)
                {
                    state.Close();
                    ObjectTranslatorPool.Instance.Remove(state.Handle);
                    disposed = true;
                }
            }
        }

        // Throws the error on top of the stack as a LuaException, the stack reset to oldTop.
        public void ThrowExceptionFromError(int oldTop)
        {
            // A C# exception raised inside Lua arrives here as a LuaException holding only text,
            // unlike xLua, which rethrows the original exception object; an error value that is
            // neither string nor number gives a message naming its Lua type.
            string message = LuaAPI.lua_tostring(state.Handle, -1) ?? "(error object is a " + state.TypeName(-1) + " value)";
            state.SetTop(oldTop);
            throw new LuaException(message);
        }

        internal void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("LuaEnv");
            }
        }
    }

    // A Lua value C# holds through a registry reference.
    public abstract class LuaBase
    {
        protected int luaReference;
        protected LuaEnv luaEnv;

        public LuaBase(int reference, LuaEnv luaenv)
        {
            luaReference = reference;
            luaEnv = luaenv;
        }

        ~LuaBase()
        {
            luaEnv.Released.Enqueue(luaReference);
        }

        internal int Reference => luaReference;
    }

    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        public T Get<T>(string key)
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int top = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.lua_pushstring(L, key);
                if (LuaAPI.xlua_pgettable(L, -2) != 0)
                {
                    luaEnv.ThrowExceptionFromError(top);
                }
                try
                {
                    return (T)luaEnv.Translator.GetObject(L, -1, typeof(T));
                }
                finally
                {
                    LuaAPI.lua_settop(L, top);
                }
            }
        }
    }

    // A Lua function behind a C# delegate.
    internal class LuaDelegate : LuaBase
    {
        private static readonly ConcurrentDictionary<Type, Func<LuaDelegate, Delegate>> makers = new ConcurrentDictionary<Type, Func<LuaDelegate, Delegate>>();

        public LuaDelegate(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        public object Call(object[] args, Type returnType)
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int top = LuaAPI.lua_gettop(L);
                LuaAPI.State(L).CheckStack(args.Length + 3);
                int errFunc = LuaAPI.load_error_func(L, luaEnv.errorFuncRef);
                LuaAPI.lua_getref(L, luaReference);
                foreach (object arg in args)
                {
                    luaEnv.Translator.Push(L, arg);
                }
                // Only the first Lua result is kept and ref or out parameters are never written
                // back, unlike xLua's delegate bridges, which map further results to them.
                if (LuaAPI.lua_pcall(L, args.Length, 1, errFunc) != 0)
                {
                    luaEnv.ThrowExceptionFromError(top);
                }
                try
                {
                    return returnType == typeof(void) ? null : luaEnv.Translator.GetObject(L, -1, returnType);
                }
                finally
                {
                    LuaAPI.lua_settop(L, top);
                }
            }
        }

        // Per delegate type, compiles f => (a, b, ...) => (R)f.Call(new object[] { a, b, ... }, typeof(R)).
        internal static Delegate Make(LuaDelegate function, Type type) => makers.GetOrAdd(type, t =>
        {
            MethodInfo invoke = t.GetMethod("Invoke");
            ParameterExpression self = Expression.Parameter(typeof(LuaDelegate));
            ParameterExpression[] ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            Expression call = Expression.Call(self, typeof(LuaDelegate).GetMethod("Call"),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))), Expression.Constant(invoke.ReturnType));
            if (invoke.ReturnType != typeof(void))
            {
                call = Expression.Convert(call, invoke.ReturnType);
            }
            return Expression.Lambda<Func<LuaDelegate, Delegate>>(Expression.Lambda(t, call, ps), self).Compile();
        })(function);
    }
}
