// Stand-in for xLua's ObjectTranslator and ObjectTranslatorPool: the C# objects Lua holds (as
// userdata with a metatable per type), C#<->Lua value conversion, delegates and bridges made from
// Lua functions and tables, and the trampoline every C# function Lua calls runs under. Written from
// the callers in src/ (the generated wraps in src/XLua/CSObjectWrap).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();

        private readonly Dictionary<IntPtr, ObjectTranslator> translators = new Dictionary<IntPtr, ObjectTranslator>();

        /// <summary>
        /// The translator of the LuaEnv that L (its main state or one of its coroutines) belongs to.
        /// </summary>
        public ObjectTranslator Find(IntPtr L)
        {
            if (L == IntPtr.Zero)
            {
                return null;
            }
            lock (translators)
            {
                ObjectTranslator translator;
                if (translators.TryGetValue(L, out translator))
                {
                    return translator;
                }
                KeraLua.Lua mainThread = KeraLua.Lua.FromIntPtr(L).MainThread;
                if (mainThread != null && translators.TryGetValue(mainThread.Handle, out translator))
                {
                    return translator;
                }
                return null;
            }
        }

        internal void Add(IntPtr L, ObjectTranslator translator)
        {
            lock (translators)
            {
                translators[L] = translator;
            }
        }

        internal void Remove(IntPtr L)
        {
            lock (translators)
            {
                translators.Remove(L);
            }
        }
    }

    public class ObjectTranslator
    {
        /// <summary>
        /// The light userdata a C# function's trampoline returns in front of an error message; the
        /// Lua wrapper around the function sees it and raises the error with error().
        /// </summary>
        internal static readonly IntPtr ErrorMark = Marshal.AllocHGlobal(1);

        /// <summary>
        /// Key (a light userdata) in the metatables of C# objects: marks userdata as ours.
        /// </summary>
        internal static readonly IntPtr ObjectMark = Marshal.AllocHGlobal(1);

        private static readonly ConcurrentDictionary<string, Type> typesByName = new ConcurrentDictionary<string, Type>();
        private static readonly ConcurrentDictionary<Type, MethodInfo> wrapRegisters = new ConcurrentDictionary<Type, MethodInfo>();
        private static readonly ConcurrentDictionary<Type, MethodInfo> bridgeCreators = new ConcurrentDictionary<Type, MethodInfo>();

        private static readonly lua_CSFunction findTypeFunction = FindTypeFunction;
        private static readonly lua_CSFunction requireLoaderFunction = RequireLoader;

        internal readonly LuaEnv luaEnv;
        internal int wrapRef;
        internal int pgettableRef;
        internal int psettableRef;
        internal int errorFuncRef;
        internal int cacheRef;
        internal int objIndexFactoryRef;
        internal int objNewIndexFactoryRef;
        internal int classIndexFactoryRef;
        internal int classNewIndexFactoryRef;

        private readonly List<object> objects = new List<object>();
        private readonly Stack<int> freeSlots = new Stack<int>();
        private readonly Dictionary<object, int> objectSlots = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Type, int> metaRefs = new Dictionary<Type, int>();
        private readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        private readonly HashSet<Type> registering = new HashSet<Type>();

        // The native entry points handed to Lua. Kept here so the GC never collects a delegate
        // that Lua can still call.
        private readonly Dictionary<lua_CSFunction, KeraLua.LuaFunction> natives = new Dictionary<lua_CSFunction, KeraLua.LuaFunction>();

        internal ObjectTranslator(LuaEnv luaenv, IntPtr L)
        {
            luaEnv = luaenv;
        }

        private const string WrapperSource = @"
local mark = ...
local error = error
local function check(first, ...)
    if first == mark then
        error((...), 2)
    end
    return first, ...
end
return function(f)
    return function(...)
        return check(f(...))
    end
end
";

        private const string LibrarySource = @"
local find_type, require_loader = ...
local rawset, setmetatable, type, tostring = rawset, setmetatable, type, tostring
local traceback = debug.traceback
local lib = {}

function lib.pgettable(t, k)
    return t[k]
end

function lib.psettable(t, k, v)
    t[k] = v
end

function lib.errorfunc(e)
    if type(e) ~= 'string' then
        e = tostring(e)
    end
    return traceback(e, 2)
end

function lib.objindex(methods, getters, fallback)
    return function(obj, key)
        local m = methods[key]
        if m ~= nil then
            return m
        end
        local g = getters[key]
        if g ~= nil then
            return g(obj)
        end
        return fallback(obj, key, methods)
    end
end

function lib.objnewindex(setters, fallback)
    return function(obj, key, value)
        local s = setters[key]
        if s ~= nil then
            s(obj, value)
            return
        end
        fallback(obj, key, value)
    end
end

function lib.classindex(getters, fallback)
    return function(cls, key)
        local g = getters[key]
        if g ~= nil then
            return g()
        end
        return fallback(cls, key)
    end
end

function lib.classnewindex(setters, fallback)
    return function(cls, key, value)
        local s = setters[key]
        if s ~= nil then
            s(value)
            return
        end
        fallback(cls, key, value)
    end
end

lib.cache = setmetatable({}, { __mode = 'v' })

local function namespace(path)
    return setmetatable({}, { __index = function(ns, key)
        if type(key) ~= 'string' then
            return nil
        end
        local full = path == '' and key or path .. '.' .. key
        local found = find_type(full)
        if found == nil then
            found = namespace(full)
        end
        rawset(ns, key, found)
        return found
    end })
end

CS = namespace('')

function typeof(cls)
    return cls.UnderlyingSystemType
end

table.insert(package.searchers, 2, require_loader)

return lib
";

        /// <summary>
        /// Sets up the state: the function wrapper, CS, typeof, the Resources searcher for require
        /// and the helpers kept in the registry.
        /// </summary>
        internal void OpenLibrary(IntPtr L)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            LoadChunk(state, WrapperSource, "=[xlua wrapper]");
            state.PushLightUserData(ErrorMark);
            CheckStatus(state, state.PCall(1, 1, 0));
            wrapRef = state.Ref(LuaRegistry.Index);

            LoadChunk(state, LibrarySource, "=[xlua]");
            PushCSFunction(L, findTypeFunction);
            PushCSFunction(L, requireLoaderFunction);
            CheckStatus(state, state.PCall(2, 1, 0));
            pgettableRef = RefField(state, "pgettable");
            psettableRef = RefField(state, "psettable");
            errorFuncRef = RefField(state, "errorfunc");
            cacheRef = RefField(state, "cache");
            objIndexFactoryRef = RefField(state, "objindex");
            objNewIndexFactoryRef = RefField(state, "objnewindex");
            classIndexFactoryRef = RefField(state, "classindex");
            classNewIndexFactoryRef = RefField(state, "classnewindex");
            state.Pop(1);
        }

        internal void Clear()
        {
            objects.Clear();
            freeSlots.Clear();
            objectSlots.Clear();
            metaRefs.Clear();
            classRefs.Clear();
            natives.Clear();
        }

        private static void LoadChunk(KeraLua.Lua state, string source, string name)
        {
            CheckStatus(state, state.LoadBuffer(Encoding.UTF8.GetBytes(source), name));
        }

        private static void CheckStatus(KeraLua.Lua state, LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                string message = LuaAPI.ToUtf8String(state, -1);
                state.Pop(1);
                throw new LuaException(message);
            }
        }

        private static int RefField(KeraLua.Lua state, string name)
        {
            LuaAPI.PushUtf8String(state, name);
            state.RawGet(-2);
            return state.Ref(LuaRegistry.Index);
        }

        // ---------------------------------------------------------------- C# functions

        /// <summary>
        /// Pushes func as a Lua function: a Lua wrapper around a native entry point that runs func
        /// under CallCSFunction.
        /// </summary>
        internal void PushCSFunction(IntPtr L, lua_CSFunction func)
        {
            KeraLua.LuaFunction native;
            lock (natives)
            {
                if (!natives.TryGetValue(func, out native))
                {
                    native = l => CallCSFunction(func, l);
                    natives.Add(func, native);
                }
            }
            KeraLua.Lua state = LuaAPI.State(L);
            state.CheckStack(4);
            state.RawGetInteger(LuaRegistry.Index, wrapRef);
            state.PushCFunction(native);
            CheckStatus(state, state.PCall(1, 1, 0));
        }

        /// <summary>
        /// The trampoline. Runs func; a C# exception escaping it becomes an error message as
        /// luaL_error leaves one. For an error it returns (ErrorMark, message), and the Lua wrapper
        /// raises the error with error(): no Lua error ever unwinds through managed frames.
        /// </summary>
        private static int CallCSFunction(lua_CSFunction func, IntPtr L)
        {
            try
            {
                int count;
                try
                {
                    count = func(L);
                }
                catch (Exception e)
                {
                    count = LuaAPI.luaL_error(L, "c# exception:" + Unwrap(e));
                }
                if (count == LuaAPI.ErrorReturn)
                {
                    KeraLua.Lua state = LuaAPI.State(L);
                    state.PushLightUserData(ErrorMark);
                    state.Insert(-2);
                    return 2;
                }
                return count;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("xLua stand-in: " + e);
                return 0;
            }
        }

        internal static Exception Unwrap(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            return e;
        }

        // ---------------------------------------------------------------- objects

        /// <summary>
        /// Pushes o as Lua sees it: nil, boolean, number, string, a LuaBase's value, or userdata
        /// for any other object (the same userdata each time for the same reference object).
        /// </summary>
        public void Push(IntPtr L, object o)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            if (o == null)
            {
                state.PushNil();
                return;
            }
            switch (o)
            {
                case bool b:
                    state.PushBoolean(b);
                    return;
                case string s:
                    LuaAPI.PushUtf8String(state, s);
                    return;
                case int i:
                    state.PushInteger(i);
                    return;
                case long l:
                    state.PushInteger(l);
                    return;
                case float f:
                    state.PushNumber(f);
                    return;
                case double d:
                    state.PushNumber(d);
                    return;
                case byte u8:
                    state.PushInteger(u8);
                    return;
                case sbyte i8:
                    state.PushInteger(i8);
                    return;
                case short i16:
                    state.PushInteger(i16);
                    return;
                case ushort u16:
                    state.PushInteger(u16);
                    return;
                case uint u32:
                    state.PushInteger(u32);
                    return;
                case ulong u64:
                    state.PushInteger((long)u64);
                    return;
                case char c:
                    state.PushInteger(c);
                    return;
                case decimal m:
                    state.PushNumber((double)m);
                    return;
                case Enum e:
                    state.PushInteger(Convert.ToInt64(e));
                    return;
                case IntPtr p:
                    state.PushLightUserData(p);
                    return;
                case LuaBase lb:
                    if (lb.Env == luaEnv)
                    {
                        lb.PushTo(L);
                        return;
                    }
                    break;
            }
            PushObject(L, o);
        }

        private void PushObject(IntPtr L, object o)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            state.CheckStack(4);
            Type type = o.GetType();
            bool cached = !type.IsValueType;
            int slot;
            if (cached && objectSlots.TryGetValue(o, out slot))
            {
                state.RawGetInteger(LuaRegistry.Index, cacheRef);
                if (state.RawGetInteger(-1, slot) == LuaType.UserData)
                {
                    state.Remove(-2);
                    return;
                }
                state.Pop(2);
            }
            int metaRef = EnsureObjectMeta(L, type);
            slot = AddObject(o, cached);
            IntPtr block = state.NewUserData(sizeof(int));
            Marshal.WriteInt32(block, slot);
            state.RawGetInteger(LuaRegistry.Index, metaRef);
            state.SetMetaTable(-2);
            if (cached)
            {
                state.RawGetInteger(LuaRegistry.Index, cacheRef);
                state.PushCopy(-2);
                state.RawSetInteger(-2, slot);
                state.Pop(1);
            }
        }

        private int AddObject(object o, bool cached)
        {
            int slot;
            if (freeSlots.Count > 0)
            {
                slot = freeSlots.Pop();
                objects[slot] = o;
            }
            else
            {
                slot = objects.Count;
                objects.Add(o);
            }
            if (cached)
            {
                objectSlots[o] = slot;
            }
            return slot;
        }

        internal void RemoveObject(int slot)
        {
            if (slot < 0 || slot >= objects.Count || objects[slot] == null)
            {
                return;
            }
            object o = objects[slot];
            objects[slot] = null;
            freeSlots.Push(slot);
            int current;
            if (!o.GetType().IsValueType && objectSlots.TryGetValue(o, out current) && current == slot)
            {
                objectSlots.Remove(o);
            }
        }

        /// <summary>
        /// The slot of the C# object at index, or -1 when the value there is not one of ours.
        /// </summary>
        internal static int GetObjectSlot(KeraLua.Lua state, int index)
        {
            if (state.Type(index) != LuaType.UserData || !state.GetMetaTable(index))
            {
                return -1;
            }
            state.PushLightUserData(ObjectMark);
            state.RawGet(-2);
            bool ours = state.ToBoolean(-1);
            state.Pop(2);
            if (!ours)
            {
                return -1;
            }
            return Marshal.ReadInt32(state.ToUserData(index));
        }

        /// <summary>
        /// The C# object at index, or null when the value there is not one.
        /// </summary>
        public object FastGetCSObj(IntPtr L, int index)
        {
            int slot = GetObjectSlot(LuaAPI.State(L), index);
            return slot >= 0 && slot < objects.Count ? objects[slot] : null;
        }

        /// <summary>
        /// The value at index as type: numbers converted, a table as LuaTable or through a
        /// generated bridge for an interface, a function as LuaFunction or a delegate of type, C#
        /// objects as they are (the caller's cast checks them).
        /// </summary>
        public object GetObject(IntPtr L, int index, Type type)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            index = state.AbsIndex(index);
            Type underlying = Nullable.GetUnderlyingType(type);
            LuaType luaType = state.Type(index);
            switch (luaType)
            {
                case LuaType.None:
                case LuaType.Nil:
                    return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
                case LuaType.Boolean:
                    return ConvertValue(state.ToBoolean(index), type);
                case LuaType.Number:
                    if (state.IsInteger(index))
                    {
                        return ConvertValue(state.ToInteger(index), type);
                    }
                    return ConvertValue(state.ToNumber(index), type);
                case LuaType.String:
                    return ConvertValue(LuaAPI.ToUtf8String(state, index), type);
                case LuaType.Table:
                    return GetTable(L, index, type);
                case LuaType.Function:
                    if (typeof(Delegate).IsAssignableFrom(type) && type != typeof(Delegate) && type != typeof(MulticastDelegate))
                    {
                        return NewFunction(L, index).ToDelegate(type);
                    }
                    return NewFunction(L, index);
                case LuaType.UserData:
                    object o = FastGetCSObj(L, index);
                    if (o != null && !type.IsInstanceOfType(o) && (type.IsPrimitive || type.IsEnum))
                    {
                        return ConvertValue(o, type);
                    }
                    return o;
                case LuaType.LightUserData:
                    return state.ToUserData(index);
            }
            return null;
        }

        /// <summary>
        /// The value at index as a delegate of type T (null for nil).
        /// </summary>
        public T GetDelegate<T>(IntPtr L, int index) where T : class
        {
            KeraLua.Lua state = LuaAPI.State(L);
            LuaType luaType = state.Type(index);
            if (luaType == LuaType.Nil || luaType == LuaType.None)
            {
                return null;
            }
            if (luaType == LuaType.Function)
            {
                return (T)(object)NewFunction(L, index).ToDelegate(typeof(T));
            }
            object o = FastGetCSObj(L, index);
            T result = o as T;
            if (result == null)
            {
                throw new InvalidCastException("a " + state.TypeName(index) + " value is not a " + typeof(T));
            }
            return result;
        }

        private LuaFunction NewFunction(IntPtr L, int index)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            state.PushCopy(index);
            return new LuaFunction(state.Ref(LuaRegistry.Index), luaEnv);
        }

        private object GetTable(IntPtr L, int index, Type type)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                int length = (int)state.RawLen(index);
                Array array = Array.CreateInstance(elementType, length);
                for (int i = 0; i < length; i++)
                {
                    state.RawGetInteger(index, i + 1);
                    array.SetValue(GetObject(L, -1, elementType), i);
                    state.Pop(1);
                }
                return array;
            }
            if (type.IsInterface)
            {
                MethodInfo create = FindBridgeCreator(type);
                if (create == null)
                {
                    throw new InvalidCastException("no generated bridge for " + type + " (XLua.CSObjectWrap." + WrapName(type) + "Bridge)");
                }
                state.PushCopy(index);
                int reference = state.Ref(LuaRegistry.Index);
                return create.Invoke(null, new object[] { reference, luaEnv });
            }
            state.PushCopy(index);
            return new LuaTable(state.Ref(LuaRegistry.Index), luaEnv);
        }

        internal static object ConvertValue(object value, Type type)
        {
            if (value == null)
            {
                return null;
            }
            if (type == typeof(object) || type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
            {
                if (value is string name)
                {
                    return Enum.Parse(target, name);
                }
                return Enum.ToObject(target, Convert.ToInt64(value));
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (target == typeof(char) && value is string text && text.Length == 1)
            {
                return text[0];
            }
            if (value is double d && IsIntegral(target))
            {
                value = Math.Truncate(d);
            }
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static bool IsIntegral(Type type)
        {
            return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)
                || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) || type == typeof(sbyte);
        }

        internal static bool IsFloating(Type type)
        {
            return type == typeof(float) || type == typeof(double) || type == typeof(decimal);
        }

        // ---------------------------------------------------------------- types

        internal void SetObjectMeta(Type type, int reference, IntPtr L)
        {
            int old;
            if (metaRefs.TryGetValue(type, out old))
            {
                LuaAPI.State(L).Unref(LuaRegistry.Index, old);
            }
            metaRefs[type] = reference;
        }

        internal void SetClass(Type type, int reference, IntPtr L)
        {
            int old;
            if (classRefs.TryGetValue(type, out old))
            {
                LuaAPI.State(L).Unref(LuaRegistry.Index, old);
            }
            classRefs[type] = reference;
        }

        /// <summary>
        /// Registry reference of the metatable for objects of type: from the type's generated wrap
        /// when it has one, else made for reflection.
        /// </summary>
        internal int EnsureObjectMeta(IntPtr L, Type type)
        {
            int reference;
            if (metaRefs.TryGetValue(type, out reference))
            {
                return reference;
            }
            RunWrapRegister(L, type);
            if (!metaRefs.TryGetValue(type, out reference))
            {
                Utils.BeginObjectRegister(type, L, this, 0, 0, 0, 0);
                Utils.EndObjectRegister(type, L, this, null, null, null, null, null);
                reference = metaRefs[type];
            }
            return reference;
        }

        /// <summary>
        /// Registry reference of the class table of type: from the type's generated wrap when it
        /// has one, else made for reflection.
        /// </summary>
        internal int EnsureClass(IntPtr L, Type type)
        {
            int reference;
            if (classRefs.TryGetValue(type, out reference))
            {
                return reference;
            }
            RunWrapRegister(L, type);
            if (!classRefs.TryGetValue(type, out reference))
            {
                Utils.BeginClassRegister(type, L, LuaReflection.Construct, 1, 0, 0);
                Utils.RegisterObject(L, this, -4, "UnderlyingSystemType", type);
                Utils.EndClassRegister(type, L, this);
                reference = classRefs[type];
            }
            return reference;
        }

        private void RunWrapRegister(IntPtr L, Type type)
        {
            MethodInfo register = wrapRegisters.GetOrAdd(type, FindWrapRegister);
            if (register == null || !registering.Add(type))
            {
                return;
            }
            try
            {
                register.Invoke(null, new object[] { L });
            }
            catch (TargetInvocationException e)
            {
                throw Unwrap(e);
            }
            finally
            {
                registering.Remove(type);
            }
        }

        internal static string WrapName(Type type)
        {
            return (type.FullName ?? type.Name).Replace(".", "").Replace("+", "");
        }

        private static MethodInfo FindWrapRegister(Type type)
        {
            Type wrap = FindGenerated(type, "Wrap");
            return wrap == null ? null : wrap.GetMethod("__Register", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IntPtr) }, null);
        }

        internal static MethodInfo FindBridgeCreator(Type type)
        {
            return bridgeCreators.GetOrAdd(type, t =>
            {
                Type bridge = FindGenerated(t, "Bridge");
                return bridge == null ? null : bridge.GetMethod("__Create", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(int), typeof(LuaEnv) }, null);
            });
        }

        /// <summary>
        /// XLua.CSObjectWrap.&lt;full type name without dots&gt;&lt;suffix&gt;, looked for in the type's own
        /// assembly and then in every loaded one.
        /// </summary>
        private static Type FindGenerated(Type type, string suffix)
        {
            if (type.IsGenericType || type.FullName == null)
            {
                return null;
            }
            string name = "XLua.CSObjectWrap." + WrapName(type) + suffix;
            Type found = type.Assembly.GetType(name, false);
            if (found != null)
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = assembly.GetType(name, false);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static Type FindType(string fullName)
        {
            Type cachedType;
            if (typesByName.TryGetValue(fullName, out cachedType))
            {
                return cachedType;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null && (type.IsPublic || type.IsNestedPublic))
                {
                    typesByName[fullName] = type;
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// The Type a class table at index stands for (its UnderlyingSystemType).
        /// </summary>
        internal Type GetClassType(IntPtr L, int index)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            if (state.Type(index) != LuaType.Table)
            {
                return null;
            }
            index = state.AbsIndex(index);
            LuaAPI.PushUtf8String(state, "UnderlyingSystemType");
            state.RawGet(index);
            Type type = FastGetCSObj(L, -1) as Type;
            state.Pop(1);
            return type;
        }

        /// <summary>
        /// CS.&lt;name&gt;: the class table of the type named, or nothing (a namespace then).
        /// </summary>
        private static int FindTypeFunction(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            string name = LuaAPI.lua_tostring(L, 1);
            Type type = name == null ? null : FindType(name);
            if (type == null)
            {
                return 0;
            }
            LuaAPI.lua_getref(L, translator.EnsureClass(L, type));
            return 1;
        }

        /// <summary>
        /// require's searcher: loads 'name' from Resources ("name.lua", the file name.lua.txt).
        /// </summary>
        private static int RequireLoader(IntPtr L)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            string name = LuaAPI.lua_tostring(L, 1);
            string path = name.Replace('.', '/') + ".lua";
            UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            if (asset == null)
            {
                LuaAPI.lua_pushstring(L, "\n\tno resource '" + path + "' in Resources");
                return 1;
            }
            string text = asset.text ?? "";
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            if (state.LoadBuffer(Encoding.UTF8.GetBytes(text), "@" + path) != LuaStatus.OK)
            {
                return LuaAPI.ErrorReturn;
            }
            LuaAPI.lua_pushstring(L, path);
            return 2;
        }
    }
}
