// Stand-in for xLua's LuaEnv: one Lua state (native Lua 5.4 from the NuGet package KeraLua) with
// the CS table, typeof, require from Resources, DoString, Tick and Dispose, and LuaException for
// errors that come back from Lua. Written from the callers in src/.
using System;
using System.Collections.Concurrent;
using System.Text;
using KeraLua;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    /// <summary>
    /// An error raised in Lua, brought back to C#. The message is Lua's, with its traceback.
    /// </summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public class LuaEnv : IDisposable
    {
        /// <summary>
        /// Every use of the state takes this lock, so calls from several threads take turns.
        /// </summary>
        public readonly object luaEnvLock = new object();

        /// <summary>
        /// Registry reference of the message handler that DoString and the bridges pass to
        /// lua_pcall: it turns the error into text with a traceback.
        /// </summary>
        public int errorFuncRef = -1;

        private KeraLua.Lua state;
        private IntPtr mainState;
        private ObjectTranslator translator;
        private readonly ConcurrentQueue<int> refsToRelease = new ConcurrentQueue<int>();
        private bool disposed;

        public LuaEnv()
        {
            state = new KeraLua.Lua(true);
            mainState = state.Handle;
            translator = new ObjectTranslator(this, mainState);
            ObjectTranslatorPool.Instance.Add(mainState, translator);
            lock (luaEnvLock)
            {
                translator.OpenLibrary(mainState);
                errorFuncRef = translator.errorFuncRef;
            }
        }

        /// <summary>
        /// The main Lua state. Zero once disposed.
        /// </summary>
        public IntPtr L
        {
            get { return disposed ? IntPtr.Zero : mainState; }
        }

        internal ObjectTranslator Translator
        {
            get { return translator; }
        }

        internal bool IsDisposed
        {
            get { return disposed; }
        }

        /// <summary>
        /// The global table.
        /// </summary>
        public LuaTable Global
        {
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

        /// <summary>
        /// Runs chunk (its errors name it chunkName) and returns what it returns. With env, the
        /// chunk sees that table as its globals.
        /// </summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            lock (luaEnvLock)
            {
                ThrowIfDisposed();
                ReleaseRefs();
                IntPtr L = mainState;
                int oldTop = state.GetTop();
                int errFunc = LuaAPI.load_error_func(L, errorFuncRef);
                if (chunk != null && chunk.Length > 0 && chunk[0] == '\uFEFF')
                {
                    chunk = chunk.Substring(1);
                }
                byte[] code = Encoding.UTF8.GetBytes(chunk ?? "");
                if (state.LoadBuffer(code, chunkName) != LuaStatus.OK)
                {
                    ThrowExceptionFromError(oldTop);
                }
                if (env != null)
                {
                    env.PushTo(L);
                    state.SetUpValue(-2, 1);
                }
                if (state.PCall(0, -1, errFunc) != LuaStatus.OK)
                {
                    ThrowExceptionFromError(oldTop);
                }
                int count = state.GetTop() - errFunc;
                object[] results = new object[count];
                for (int i = 0; i < count; i++)
                {
                    results[i] = translator.GetObject(L, errFunc + 1 + i, typeof(object));
                }
                state.SetTop(oldTop);
                return results;
            }
        }

        /// <summary>
        /// Called every frame: gives back the Lua values C# no longer holds and lets Lua's
        /// collector take a step.
        /// </summary>
        public void Tick()
        {
            lock (luaEnvLock)
            {
                if (disposed)
                {
                    return;
                }
                ReleaseRefs();
                state.GarbageCollector(LuaGC.Step, 0);
            }
        }

        /// <summary>
        /// Closes the state. Once disposed, this environment cannot run more Lua.
        /// </summary>
        public void Dispose()
        {
            lock (luaEnvLock)
            {
                if (disposed)
                {
                    return;
                }
                ReleaseRefs();
                state.Close();
                ObjectTranslatorPool.Instance.Remove(mainState);
                translator.Clear();
                disposed = true;
            }
        }

        /// <summary>
        /// Takes the error value on top of the stack, resets the stack to oldTop and throws it as
        /// a LuaException.
        /// </summary>
        public void ThrowExceptionFromError(int oldTop)
        {
            IntPtr L = mainState;
            string message = LuaAPI.lua_tostring(L, -1);
            if (message == null)
            {
                message = "(error object is a " + state.TypeName(-1) + " value)";
            }
            state.SetTop(oldTop);
            throw new LuaException(message);
        }

        internal void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("LuaEnv", "this LuaEnv has been disposed");
            }
        }

        /// <summary>
        /// Called from any thread (finalizers too): the reference is released at the next Tick,
        /// DoString or Dispose, under the lock.
        /// </summary>
        internal void EnqueueRelease(int reference)
        {
            if (!disposed)
            {
                refsToRelease.Enqueue(reference);
            }
        }

        private void ReleaseRefs()
        {
            int reference;
            while (refsToRelease.TryDequeue(out reference))
            {
                state.Unref(LuaRegistry.Index, reference);
            }
        }
    }
}
