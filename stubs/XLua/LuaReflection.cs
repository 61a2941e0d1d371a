// Part of the xLua stand-in (no xLua counterpart): Lua reaches by reflection the public members no generated wrap registers.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    internal static class LuaReflection
    {
        internal static readonly lua_CSFunction Index = IndexImpl;
        internal static readonly lua_CSFunction NewIndex = NewIndexImpl;
        internal static readonly lua_CSFunction Release = L => { ObjectTranslatorPool.Instance.Find(L)?.Release(L); return 0; };
        internal static new readonly lua_CSFunction ToString = L =>
        {
            LuaAPI.lua_pushstring(L, ObjectTranslatorPool.Instance.Find(L).FastGetCSObj(L, 1)?.ToString());
            return 1;
        };

        private static readonly ConcurrentDictionary<(Type, string, bool), object> members = new ConcurrentDictionary<(Type, string, bool), object>();
        private static readonly ConcurrentDictionary<Type, lua_CSFunction> constructors = new ConcurrentDictionary<Type, lua_CSFunction>();

        internal static lua_CSFunction Constructor(Type type) => constructors.GetOrAdd(type, t => Methods(t.GetConstructors(), false));

        // A field or property (the most derived first), else a lua_CSFunction over the methods of that name, else null.
        private static object Member(Type type, string name, bool isStatic) => members.GetOrAdd((type, name, isStatic), _ =>
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetField(name, flags | BindingFlags.DeclaredOnly)
                    ?? t.GetProperties(flags | BindingFlags.DeclaredOnly).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (member != null)
                {
                    return member;
                }
            }
            MethodBase[] methods = type.GetMethods(flags | BindingFlags.FlattenHierarchy).Where(m => m.Name == name && !m.ContainsGenericParameters).ToArray();
            return methods.Length > 0 ? Methods(methods, isStatic) : null;
        });

        // __index fallback: (obj or class table, key, table to keep found methods in).
        private static int IndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            object obj = translator.FastGetCSObj(L, 1);
            Type type = obj?.GetType() ?? translator.ClassType(L, 1);
            string name = LuaAPI.lua_tostring(L, 2);
            object member = type == null || name == null ? null : Member(type, name, obj == null);
            if (member is FieldInfo field)
            {
                translator.Push(L, field.GetValue(obj));
            }
            else if (member is PropertyInfo property)
            {
                translator.Push(L, property.GetValue(obj));
            }
            else if (member is lua_CSFunction function)
            {
                translator.PushCSFunction(L, function);
                LuaAPI.lua_pushstring(L, name);
                LuaAPI.lua_pushvalue(L, -2);
                LuaAPI.State(L).RawSet(3);
            }
            return member == null ? 0 : 1;
        }

        // __newindex fallback: (obj or class table, key, value).
        private static int NewIndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            object obj = translator.FastGetCSObj(L, 1);
            Type type = obj?.GetType() ?? translator.ClassType(L, 1);
            string name = LuaAPI.lua_tostring(L, 2);
            object member = Member(type, name, obj == null);
            if (member is FieldInfo field)
            {
                field.SetValue(obj, translator.GetObject(L, 3, field.FieldType));
            }
            else if (member is PropertyInfo property)
            {
                property.SetValue(obj, translator.GetObject(L, 3, property.PropertyType));
            }
            else
            {
                return LuaAPI.luaL_error(L, "no member '" + name + "' to set in " + type);
            }
            return 0;
        }

        // Calls the first overload whose parameter count and types fit the Lua arguments. The
        // arguments start after the object (instance methods) or the class table (constructors).
        private static lua_CSFunction Methods(MethodBase[] methods, bool isStatic) => L =>
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            int first = isStatic ? 1 : 2;
            int count = LuaAPI.lua_gettop(L) - first + 1;
            foreach (MethodBase method in methods)
            {
                ParameterInfo[] ps = method.GetParameters();
                // A params array parameter matches only a single array argument, so elements
                // passed one by one find no overload, unlike xLua, which accepts them spread out.
                if (count > ps.Length || ps.Skip(count).Any(p => !p.HasDefaultValue)
                    || ps.Take(count).Where((p, i) => !Fits(translator, L, first + i, p.ParameterType)).Any())
                {
                    continue;
                }
                // Out and ref arguments are read like inputs and are not returned, unlike xLua,
                // which gives their values back to Lua as extra results after the method's own.
                object[] args = ps.Select((p, i) => i < count ? translator.GetObject(L, first + i, p.ParameterType) : p.DefaultValue).ToArray();
                if (method is ConstructorInfo constructor)
                {
                    translator.Push(L, constructor.Invoke(args));
                    return 1;
                }
                object result = method.Invoke(method.IsStatic ? null : translator.FastGetCSObj(L, 1), args);
                if (((MethodInfo)method).ReturnType == typeof(void))
                {
                    return 0;
                }
                translator.Push(L, result);
                return 1;
            }
            return LuaAPI.luaL_error(L, "invalid arguments to " + methods[0].DeclaringType.Name + "." + methods[0].Name);
        };

        private static bool Fits(ObjectTranslator translator, IntPtr L, int index, Type type)
        {
            if (LuaAPI.State(L).IsNil(index))
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (LuaAPI.State(L).Type(index))
            {
                case LuaType.Boolean:
                    return type == typeof(bool) || type == typeof(object);
                case LuaType.Number:
                    return type.IsPrimitive && type != typeof(bool) || type.IsEnum || type == typeof(decimal) || type == typeof(object);
                case LuaType.String:
                    return type == typeof(string) || type == typeof(object);
                case LuaType.Table:
                    // A Lua table fits only a parameter typed LuaTable, a base of it or an
                    // interface, unlike xLua, which also converts tables to arrays, lists,
                    // dictionaries and plain classes or structs.
                    return type.IsAssignableFrom(typeof(LuaTable)) || type.IsInterface;
                case LuaType.Function:
                    return typeof(Delegate).IsAssignableFrom(type);
                case LuaType.UserData:
                    return type.IsInstanceOfType(translator.FastGetCSObj(L, index));
            }
            return false;
        }
    }
}
