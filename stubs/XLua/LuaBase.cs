// Stand-in for xLua's LuaBase (a C# handle on a Lua value kept in the registry, as the generated
// bridges such as InvokeLuaICalcBridge use it), with LuaTable and LuaFunction, the handles a
// Lua table or function becomes in C#. Written from the callers in src/.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using KeraLua;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public abstract class LuaBase : IDisposable
    {
        /// <summary>
        /// Registry reference of the Lua value.
        /// </summary>
        protected int luaReference;
        protected LuaEnv luaEnv;
        private bool disposed;

        public LuaBase(int reference, LuaEnv luaenv)
        {
            luaReference = reference;
            luaEnv = luaenv;
        }

        ~LuaBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
                if (luaEnv != null)
                {
                    luaEnv.EnqueueRelease(luaReference);
                }
            }
        }

        internal LuaEnv Env
        {
            get { return luaEnv; }
        }

        /// <summary>
        /// Pushes the Lua value onto the stack of L.
        /// </summary>
        internal void PushTo(IntPtr L)
        {
            LuaAPI.lua_getref(L, luaReference);
        }
    }

    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        /// <summary>
        /// The value under key, as T (a table as an interface with a generated bridge, a
        /// function as a delegate, ...).
        /// </summary>
        public T Get<T>(string key)
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int oldTop = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                LuaAPI.lua_pushstring(L, key);
                if (LuaAPI.xlua_pgettable(L, -2) != 0)
                {
                    luaEnv.ThrowExceptionFromError(oldTop);
                }
                try
                {
                    return (T)luaEnv.Translator.GetObject(L, -1, typeof(T));
                }
                finally
                {
                    LuaAPI.lua_settop(L, oldTop);
                }
            }
        }

        /// <summary>
        /// This table as T (an interface with a generated bridge, LuaTable, object).
        /// </summary>
        public T Cast<T>()
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int oldTop = LuaAPI.lua_gettop(L);
                LuaAPI.lua_getref(L, luaReference);
                try
                {
                    return (T)luaEnv.Translator.GetObject(L, -1, typeof(T));
                }
                finally
                {
                    LuaAPI.lua_settop(L, oldTop);
                }
            }
        }
    }

    public class LuaFunction : LuaBase
    {
        private static readonly ConcurrentDictionary<Type, Func<LuaFunction, Delegate>> delegateMakers =
            new ConcurrentDictionary<Type, Func<LuaFunction, Delegate>>();

        public LuaFunction(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        /// <summary>
        /// Calls the function and returns all its results.
        /// </summary>
        public object[] Call(params object[] args)
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int oldTop = LuaAPI.lua_gettop(L);
                int errFunc = PushCall(L, args);
                if (LuaAPI.lua_pcall(L, args == null ? 0 : args.Length, -1, errFunc) != 0)
                {
                    luaEnv.ThrowExceptionFromError(oldTop);
                }
                int count = LuaAPI.lua_gettop(L) - errFunc;
                object[] results = new object[count];
                for (int i = 0; i < count; i++)
                {
                    results[i] = luaEnv.Translator.GetObject(L, errFunc + 1 + i, typeof(object));
                }
                LuaAPI.lua_settop(L, oldTop);
                return results;
            }
        }

        /// <summary>
        /// This function as a delegate of type T.
        /// </summary>
        public T Cast<T>() where T : class
        {
            return (T)(object)ToDelegate(typeof(T));
        }

        /// <summary>
        /// What a delegate made by ToDelegate runs: calls the function with args and gives its
        /// first result as returnType (null for void).
        /// </summary>
        public object CallForDelegate(object[] args, Type returnType)
        {
            lock (luaEnv.luaEnvLock)
            {
                luaEnv.ThrowIfDisposed();
                IntPtr L = luaEnv.L;
                int oldTop = LuaAPI.lua_gettop(L);
                int errFunc = PushCall(L, args);
                bool hasResult = returnType != typeof(void);
                if (LuaAPI.lua_pcall(L, args.Length, hasResult ? 1 : 0, errFunc) != 0)
                {
                    luaEnv.ThrowExceptionFromError(oldTop);
                }
                object result = null;
                try
                {
                    if (hasResult)
                    {
                        result = luaEnv.Translator.GetObject(L, errFunc + 1, returnType);
                    }
                }
                finally
                {
                    LuaAPI.lua_settop(L, oldTop);
                }
                return result;
            }
        }

        internal Delegate ToDelegate(Type delegateType)
        {
            Func<LuaFunction, Delegate> maker = delegateMakers.GetOrAdd(delegateType, MakeDelegateMaker);
            return maker(this);
        }

        private int PushCall(IntPtr L, object[] args)
        {
            LuaAPI.State(L).CheckStack((args == null ? 0 : args.Length) + 4);
            int errFunc = LuaAPI.load_error_func(L, luaEnv.errorFuncRef);
            PushTo(L);
            if (args != null)
            {
                ObjectTranslator translator = luaEnv.Translator;
                for (int i = 0; i < args.Length; i++)
                {
                    translator.Push(L, args[i]);
                }
            }
            return errFunc;
        }

        /// <summary>
        /// Compiles, once per delegate type, f => (a, b, ...) => (R)f.CallForDelegate(new object[] { a, b, ... }, typeof(R)).
        /// </summary>
        private static Func<LuaFunction, Delegate> MakeDelegateMaker(Type delegateType)
        {
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            if (!typeof(Delegate).IsAssignableFrom(delegateType) || invoke == null)
            {
                throw new InvalidCastException(delegateType + " is not a delegate type");
            }
            ParameterExpression function = Expression.Parameter(typeof(LuaFunction), "function");
            ParameterExpression[] parameters = invoke.GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name))
                .ToArray();
            Expression args = Expression.NewArrayInit(typeof(object),
                parameters.Select(p => (Expression)Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(function, typeof(LuaFunction).GetMethod("CallForDelegate"),
                args, Expression.Constant(invoke.ReturnType, typeof(Type)));
            Expression body = invoke.ReturnType == typeof(void)
                ? call
                : Expression.Convert(call, invoke.ReturnType);
            LambdaExpression inner = Expression.Lambda(delegateType, body, parameters);
            Expression<Func<LuaFunction, Delegate>> outer =
                Expression.Lambda<Func<LuaFunction, Delegate>>(Expression.Convert(inner, typeof(Delegate)), function);
            return outer.Compile();
        }
    }
}
