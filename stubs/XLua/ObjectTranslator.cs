// Stands in for xLua's ObjectTranslator and ObjectTranslatorPool: C# objects as Lua userdata, value conversion, class tables and the trampoline C# functions run under.
using System;
using System.Collections.Generic;
using System.Globalization;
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

        // The translator of the LuaEnv that L (its main state or a coroutine of it) belongs to.
        public ObjectTranslator Find(IntPtr L)
        {
            lock (translators)
            {
                return translators.GetValueOrDefault(L) ?? translators.GetValueOrDefault(LuaAPI.State(L).MainThread.Handle);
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
        // In front of an error message, tells the Lua wrapper around a C# function to raise it.
        private static readonly IntPtr ErrorMark = Marshal.AllocHGlobal(1);
        // A key in the metatables of C# objects.
        internal static readonly IntPtr ObjectMark = Marshal.AllocHGlobal(1);

        private const string Library = @"
local mark, find_type, loader = ...
local error, rawget, rawset, setmetatable = error, rawget, rawset, setmetatable
local lib = {}
local function check(first, ...)
    if first == mark then error((...), 2) end
    return first, ...
end
function lib.wrap(f) return function(...) return check(f(...)) end end
function lib.pget(t, k) return t[k] end
function lib.pset(t, k, v) t[k] = v end
function lib.err(e) return debug.traceback(tostring(e), 2) end
function lib.index(methods, getters, fallback)
    return function(o, k)
        local m = rawget(methods, k)
        if m ~= nil then return m end
        local g = getters[k]
        if g ~= nil then return g(o) end
        return fallback(o, k, methods)
    end
end
function lib.newindex(setters, fallback, static)
    return function(o, k, v)
        local s = setters[k]
        if s == nil then fallback(o, k, v) elseif static then s(v) else s(o, v) end
    end
end
lib.cache = setmetatable({}, { __mode = 'v' })
find_type, loader = lib.wrap(find_type), lib.wrap(loader)
local function namespace(path)
    return setmetatable({}, { __index = function(ns, k)
        local full = path == '' and k or path .. '.' .. k
        local v = find_type(full) or namespace(full)
        rawset(ns, k, v)
        return v
    end })
end
CS = namespace('')
function typeof(c) return c.UnderlyingSystemType end
table.insert(package.searchers, 2, loader)
return lib
";

        internal readonly int wrapRef, pgetRef, psetRef, errorFuncRef, cacheRef, indexRef, newIndexRef;
        private readonly LuaEnv luaEnv;
        private readonly List<object> objects = new List<object>();
        private readonly Stack<int> freeSlots = new Stack<int>();
        private readonly Dictionary<object, int> slots = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Type, int> metaRefs = new Dictionary<Type, int>();
        private readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        // Keeps alive every native entry point handed to Lua.
        private readonly Dictionary<lua_CSFunction, KeraLua.LuaFunction> natives = new Dictionary<lua_CSFunction, KeraLua.LuaFunction>();

        internal ObjectTranslator(LuaEnv luaenv, IntPtr L)
        {
            luaEnv = luaenv;
            ObjectTranslatorPool.Instance.Add(L, this);
            KeraLua.Lua s = LuaAPI.State(L);
            s.LoadBuffer(Encoding.UTF8.GetBytes(Library), "=[xlua]");
            s.PushLightUserData(ErrorMark);
            PushNative(L, FindClass);
            PushNative(L, RequireLoader);
            s.PCall(3, 1, 0);
            int Field(string name)
            {
                s.GetField(-1, name);
                return s.Ref(LuaRegistry.Index);
            }
            (wrapRef, pgetRef, psetRef, errorFuncRef) = (Field("wrap"), Field("pget"), Field("pset"), Field("err"));
            (cacheRef, indexRef, newIndexRef) = (Field("cache"), Field("index"), Field("newindex"));
            s.Pop(1);
        }

        private void PushNative(IntPtr L, lua_CSFunction func)
        {
            lock (natives)
            {
                if (!natives.TryGetValue(func, out KeraLua.LuaFunction native))
                {
                    natives[func] = native = l => Trampoline(func, l);
                }
                LuaAPI.State(L).PushCFunction(native);
            }
        }

        // Pushes func as a Lua function: the Lua wrapper around its native entry point.
        internal void PushCSFunction(IntPtr L, lua_CSFunction func)
        {
            LuaAPI.lua_getref(L, wrapRef);
            PushNative(L, func);
            LuaAPI.lua_pcall(L, 1, 1, 0);
        }

        // Runs func. A C# exception becomes an error message, as luaL_error leaves one; an error
        // returns (ErrorMark, message) and the Lua wrapper raises it: Lua never unwinds managed frames.
        private static int Trampoline(lua_CSFunction func, IntPtr L)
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
                    while (e is TargetInvocationException && e.InnerException != null)
                    {
                        e = e.InnerException;
                    }
                    count = LuaAPI.luaL_error(L, "c# exception:" + e);
                }
                if (count != LuaAPI.ErrorReturn)
                {
                    return count;
                }
                LuaAPI.State(L).PushLightUserData(ErrorMark);
                LuaAPI.State(L).Insert(-2);
                return 2;
            }
            catch (Exception e)
            {
                // Nothing may escape into native code.
                Console.Error.WriteLine("xLua stand-in: " + e);
                return 0;
            }
        }

        // Pushes o: nil, boolean, number, string, a LuaBase's value, else a userdata (one per reference object).
        public void Push(IntPtr L, object o)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            switch (o)
            {
                case null:
                    s.PushNil();
                    return;
                case bool b:
                    s.PushBoolean(b);
                    return;
                case string str:
                    LuaAPI.lua_pushstring(L, str);
                    return;
                // A decimal is narrowed to a Lua float here. xLua keeps a decimal exact by pushing
                // it as userdata.
                case float or double or decimal:
                    s.PushNumber(Convert.ToDouble(o));
                    return;
                // Enum values reach Lua as plain integers here. xLua pushes them as userdata of
                // the enum type, so Lua code sees a number in this stub where xLua would give an
                // enum object.
                case IConvertible when o is Enum || o.GetType().IsPrimitive:
                    s.PushInteger(Convert.ToInt64(o));
                    return;
                case LuaBase lb:
                    LuaAPI.lua_getref(L, lb.Reference);
                    return;
            }
            bool cached = !o.GetType().IsValueType;
            if (cached && slots.TryGetValue(o, out int slot))
            {
                LuaAPI.lua_getref(L, cacheRef);
                if (s.RawGetInteger(-1, slot) == LuaType.UserData)
                {
                    s.Remove(-2);
                    return;
                }
                s.Pop(2);
            }
            int meta = EnsureRef(L, o.GetType(), false);
            if (freeSlots.TryPop(out slot))
            {
                objects[slot] = o;
            }
            else
            {
                slot = objects.Count;
                objects.Add(o);
            }
            Marshal.WriteInt32(s.NewUserData(sizeof(int)), slot);
            LuaAPI.lua_getref(L, meta);
            s.SetMetaTable(-2);
            if (cached)
            {
                slots[o] = slot;
                LuaAPI.lua_getref(L, cacheRef);
                s.PushCopy(-2);
                s.RawSetInteger(-2, slot);
                s.Pop(1);
            }
        }

        // __gc of C# objects.
        internal void Release(IntPtr L)
        {
            int slot = Slot(L, 1);
            object o = objects[slot];
            objects[slot] = null;
            freeSlots.Push(slot);
            if (slots.TryGetValue(o, out int current) && current == slot)
            {
                slots.Remove(o);
            }
        }

        // The slot of the C# object at index, or -1.
        private static int Slot(IntPtr L, int index)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            if (s.Type(index) != LuaType.UserData || !s.GetMetaTable(index))
            {
                return -1;
            }
            s.PushLightUserData(ObjectMark);
            bool ours = s.RawGet(-2) == LuaType.Boolean;
            s.Pop(2);
            return ours ? Marshal.ReadInt32(s.ToUserData(index)) : -1;
        }

        public object FastGetCSObj(IntPtr L, int index)
        {
            int slot = Slot(L, index);
            return slot < 0 ? null : objects[slot];
        }

        public T GetDelegate<T>(IntPtr L, int index) where T : class => (T)GetObject(L, index, typeof(T));

        // The value at index as type: numbers and strings converted, a table through a generated
        // bridge for an interface, else as LuaTable, a function as a delegate, C# objects as they are.
        public object GetObject(IntPtr L, int index, Type type)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            switch (s.Type(index))
            {
                case LuaType.Boolean:
                    return ConvertTo(s.ToBoolean(index), type);
                case LuaType.Number:
                    return ConvertTo(s.IsInteger(index) ? (object)s.ToInteger(index) : s.ToNumber(index), type);
                case LuaType.String:
                    return ConvertTo(LuaAPI.lua_tostring(L, index), type);
                case LuaType.Table:
                    s.PushCopy(index);
                    int table = s.Ref(LuaRegistry.Index);
                    MethodInfo create = type.IsInterface ? Generated(type, "Bridge")?.GetMethod("__Create") : null;
                    // A table wanted as a class or struct becomes a LuaTable here, and is returned
                    // even when that type is not LuaTable. xLua instead builds the object from the
                    // table's fields.
                    return create != null ? create.Invoke(null, new object[] { table, luaEnv }) : new LuaTable(table, luaEnv);
                case LuaType.Function:
                    if (!typeof(Delegate).IsAssignableFrom(type))
                    {
                        return null;
                    }
                    s.PushCopy(index);
                    return LuaDelegate.Make(new LuaDelegate(s.Ref(LuaRegistry.Index), luaEnv), type);
                case LuaType.UserData:
                    return FastGetCSObj(L, index);
            }
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        private static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (value is double d && type != typeof(float) && type != typeof(decimal))
            {
                value = Math.Truncate(d);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // Registry reference of type's object metatable or class table, from its generated wrap
        // when it has one, else made for reflection.
        internal int EnsureRef(IntPtr L, Type type, bool isClass)
        {
            Dictionary<Type, int> refs = isClass ? classRefs : metaRefs;
            if (!refs.TryGetValue(type, out int reference))
            {
                Generated(type, "Wrap")?.GetMethod("__Register").Invoke(null, new object[] { L });
                if (!refs.ContainsKey(type) && !isClass)
                {
                    Utils.BeginObjectRegister(type, L, this, 0, 0, 0, 0);
                    Utils.EndObjectRegister(type, L, this, null, null, null, null, null);
                }
                else if (!refs.ContainsKey(type))
                {
                    Utils.BeginClassRegister(type, L, LuaReflection.Constructor(type), 1, 0, 0);
                    Utils.RegisterObject(L, this, -4, "UnderlyingSystemType", type);
                    Utils.EndClassRegister(type, L, this);
                }
                reference = refs[type];
            }
            return reference;
        }

        internal void SetRef(IntPtr L, Type type, bool isClass)
        {
            (isClass ? classRefs : metaRefs)[type] = LuaAPI.State(L).Ref(LuaRegistry.Index);
        }

        private static Type Generated(Type type, string suffix) =>
            FindType("XLua.CSObjectWrap." + type.FullName?.Replace(".", "").Replace("+", "") + suffix);

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null && type.IsPublic)
                {
                    return type;
                }
            }
            return null;
        }

        // The type the class table at index (> 0) stands for.
        internal Type ClassType(IntPtr L, int index)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            if (s.Type(index) != LuaType.Table)
            {
                return null;
            }
            s.PushString("UnderlyingSystemType");
            s.RawGet(index);
            Type type = FastGetCSObj(L, -1) as Type;
            s.Pop(1);
            return type;
        }

        // CS.<name>: the class table of the named type, or nothing.
        private static int FindClass(IntPtr L)
        {
            Type type = FindType(LuaAPI.lua_tostring(L, 1));
            if (type == null)
            {
                return 0;
            }
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            LuaAPI.lua_getref(L, translator.EnsureRef(L, type, true));
            return 1;
        }

        // require's searcher: 'name' loads Resources' "name.lua" (the file name.lua.txt).
        private static int RequireLoader(IntPtr L)
        {
            string path = LuaAPI.lua_tostring(L, 1).Replace('.', '/') + ".lua";
            UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
            if (asset == null)
            {
                LuaAPI.lua_pushstring(L, "\n\tno resource '" + path + "'");
                return 1;
            }
            if (LuaAPI.State(L).LoadBuffer(Encoding.UTF8.GetBytes(asset.text.TrimStart('\uFEFF')), "@" + path) != LuaStatus.OK)
            {
                return LuaAPI.ErrorReturn;
            }
            LuaAPI.lua_pushstring(L, path);
            return 2;
        }
    }
}
