// Part of the xLua stand-in (no xLua counterpart of its own): how Lua reaches C# members that no
// generated wrap in src/XLua/CSObjectWrap registers, by reflection: fields, properties, methods and
// constructors (overloads picked by argument count and Lua types), static members and nested types
// of class tables, and the metamethods of C# objects in Lua.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    internal static class LuaReflection
    {
        internal static readonly lua_CSFunction ObjectIndex = ObjectIndexImpl;
        internal static readonly lua_CSFunction ObjectNewIndex = ObjectNewIndexImpl;
        internal static readonly lua_CSFunction ObjectGc = ObjectGcImpl;
        internal static readonly lua_CSFunction ObjectToString = ObjectToStringImpl;
        internal static readonly lua_CSFunction ObjectEquals = ObjectEqualsImpl;
        internal static readonly lua_CSFunction ObjectCall = ObjectCallImpl;
        internal static readonly lua_CSFunction ClassIndex = ClassIndexImpl;
        internal static readonly lua_CSFunction ClassNewIndex = ClassNewIndexImpl;
        internal static readonly lua_CSFunction Construct = ConstructImpl;

        /// <summary>
        /// Lua metamethods of C# objects and the C# operator methods they call.
        /// </summary>
        internal static readonly (string, lua_CSFunction)[] Operators =
        {
            ("__add", Operator("op_Addition", 2)),
            ("__sub", Operator("op_Subtraction", 2)),
            ("__mul", Operator("op_Multiply", 2)),
            ("__div", Operator("op_Division", 2)),
            ("__unm", Operator("op_UnaryNegation", 1)),
            ("__lt", Operator("op_LessThan", 2)),
            ("__le", Operator("op_LessThanOrEqual", 2)),
        };

        private enum MemberKind
        {
            None,
            Field,
            Property,
            Methods,
            NestedType,
        }

        private sealed class Member
        {
            public MemberKind Kind;
            public FieldInfo Field;
            public PropertyInfo Property;
            public MethodGroup Methods;
            public Type NestedType;
        }

        private static readonly ConcurrentDictionary<(Type, string, bool), Member> members =
            new ConcurrentDictionary<(Type, string, bool), Member>();
        private static readonly ConcurrentDictionary<Type, MethodGroup> constructors =
            new ConcurrentDictionary<Type, MethodGroup>();

        private static Member GetMember(Type type, string name, bool isStatic)
        {
            return members.GetOrAdd((type, name, isStatic), key => FindMember(key.Item1, key.Item2, key.Item3));
        }

        private static Member FindMember(Type type, string name, bool isStatic)
        {
            BindingFlags declared = BindingFlags.Public | BindingFlags.DeclaredOnly
                | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, declared);
                if (field != null)
                {
                    return new Member { Kind = MemberKind.Field, Field = field };
                }
                PropertyInfo property = t.GetProperties(declared)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                {
                    return new Member { Kind = MemberKind.Property, Property = property };
                }
            }
            BindingFlags all = BindingFlags.Public | (isStatic ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            MethodBase[] methods = type.GetMethods(all)
                .Where(m => m.Name == name && !m.ContainsGenericParameters)
                .ToArray();
            if (methods.Length > 0)
            {
                return new Member { Kind = MemberKind.Methods, Methods = new MethodGroup(type, name, methods, isStatic, false) };
            }
            if (isStatic)
            {
                Type nested = type.GetNestedType(name, BindingFlags.Public);
                if (nested != null)
                {
                    return new Member { Kind = MemberKind.NestedType, NestedType = nested };
                }
            }
            return new Member { Kind = MemberKind.None };
        }

        // ---------------------------------------------------------------- objects

        /// <summary>
        /// __index fallback of C# objects: (obj, key, methods). A method found is also stored in
        /// the type's methods table, so the next lookup finds it there.
        /// </summary>
        private static int ObjectIndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KeraLua.Lua state = LuaAPI.State(L);
            object obj = translator.FastGetCSObj(L, 1);
            if (obj == null)
            {
                return LuaAPI.luaL_error(L, "attempt to index an invalid C# object");
            }
            if (state.Type(2) == LuaType.String)
            {
                string name = LuaAPI.lua_tostring(L, 2);
                Member member = GetMember(obj.GetType(), name, false);
                switch (member.Kind)
                {
                    case MemberKind.Field:
                        translator.Push(L, member.Field.GetValue(obj));
                        return 1;
                    case MemberKind.Property:
                        if (member.Property.GetGetMethod() == null)
                        {
                            return 0;
                        }
                        translator.Push(L, GetValue(member.Property, obj));
                        return 1;
                    case MemberKind.Methods:
                        translator.PushCSFunction(L, member.Methods.Function);
                        if (state.Type(3) == LuaType.Table)
                        {
                            LuaAPI.PushUtf8String(state, name);
                            state.PushCopy(-2);
                            state.RawSet(3);
                        }
                        return 1;
                }
                return 0;
            }
            IList list = obj as IList;
            if (list != null && state.IsNumber(2))
            {
                translator.Push(L, list[(int)LuaAPI.lua_toint64(L, 2)]);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// __newindex fallback of C# objects: (obj, key, value).
        /// </summary>
        private static int ObjectNewIndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KeraLua.Lua state = LuaAPI.State(L);
            object obj = translator.FastGetCSObj(L, 1);
            if (obj == null)
            {
                return LuaAPI.luaL_error(L, "attempt to index an invalid C# object");
            }
            if (state.Type(2) == LuaType.String)
            {
                string name = LuaAPI.lua_tostring(L, 2);
                Member member = GetMember(obj.GetType(), name, false);
                if (SetMember(translator, L, member, obj))
                {
                    return 0;
                }
                return LuaAPI.luaL_error(L, "no writable member '" + name + "' in " + obj.GetType());
            }
            IList list = obj as IList;
            if (list != null && state.IsNumber(2))
            {
                Type elementType = obj.GetType().IsArray ? obj.GetType().GetElementType() : typeof(object);
                Type[] arguments = obj.GetType().IsGenericType ? obj.GetType().GetGenericArguments() : null;
                if (arguments != null && arguments.Length == 1)
                {
                    elementType = arguments[0];
                }
                list[(int)LuaAPI.lua_toint64(L, 2)] = translator.GetObject(L, 3, elementType);
                return 0;
            }
            return LuaAPI.luaL_error(L, "cannot index " + obj.GetType() + " with a " + state.TypeName(2));
        }

        private static bool SetMember(ObjectTranslator translator, IntPtr L, Member member, object obj)
        {
            switch (member.Kind)
            {
                case MemberKind.Field:
                    if (member.Field.IsInitOnly || member.Field.IsLiteral)
                    {
                        return false;
                    }
                    member.Field.SetValue(obj, translator.GetObject(L, 3, member.Field.FieldType));
                    return true;
                case MemberKind.Property:
                    MethodInfo setter = member.Property.GetSetMethod();
                    if (setter == null)
                    {
                        return false;
                    }
                    Invoke(setter, obj, new[] { translator.GetObject(L, 3, member.Property.PropertyType) });
                    return true;
            }
            return false;
        }

        private static int ObjectGcImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            if (translator != null)
            {
                translator.RemoveObject(ObjectTranslator.GetObjectSlot(LuaAPI.State(L), 1));
            }
            return 0;
        }

        private static int ObjectToStringImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            object obj = translator.FastGetCSObj(L, 1);
            LuaAPI.lua_pushstring(L, obj == null ? "invalid C# object" : obj.ToString());
            return 1;
        }

        private static int ObjectEqualsImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            object a = translator.FastGetCSObj(L, 1);
            object b = translator.FastGetCSObj(L, 2);
            LuaAPI.State(L).PushBoolean(a != null && a.Equals(b));
            return 1;
        }

        /// <summary>
        /// __call of C# objects: a delegate is invoked with the arguments.
        /// </summary>
        private static int ObjectCallImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Delegate target = translator.FastGetCSObj(L, 1) as Delegate;
            if (target == null)
            {
                return LuaAPI.luaL_error(L, "attempt to call a C# object that is not a delegate");
            }
            return GetMember(target.GetType(), "Invoke", false).Methods.Invoke(L);
        }

        /// <summary>
        /// A metamethod calling the static operator method name of the C# operand's type.
        /// </summary>
        private static lua_CSFunction Operator(string name, int operandCount)
        {
            return L =>
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                LuaAPI.lua_settop(L, operandCount);
                object operand = translator.FastGetCSObj(L, 1) ?? translator.FastGetCSObj(L, operandCount);
                Member member = operand == null ? null : GetMember(operand.GetType(), name, true);
                if (member == null || member.Kind != MemberKind.Methods)
                {
                    return LuaAPI.luaL_error(L, "no operator " + name + " for " + (operand == null ? "these values" : operand.GetType().ToString()));
                }
                return member.Methods.Invoke(L);
            };
        }

        // ---------------------------------------------------------------- classes

        /// <summary>
        /// __index fallback of class tables: (cls, key) for static fields, properties, methods
        /// (stored into the class table once found) and nested types.
        /// </summary>
        private static int ClassIndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            KeraLua.Lua state = LuaAPI.State(L);
            Type type = translator.GetClassType(L, 1);
            if (type == null || state.Type(2) != LuaType.String)
            {
                return 0;
            }
            string name = LuaAPI.lua_tostring(L, 2);
            Member member = GetMember(type, name, true);
            switch (member.Kind)
            {
                case MemberKind.Field:
                    translator.Push(L, member.Field.GetValue(null));
                    return 1;
                case MemberKind.Property:
                    if (member.Property.GetGetMethod() == null)
                    {
                        return 0;
                    }
                    translator.Push(L, GetValue(member.Property, null));
                    return 1;
                case MemberKind.Methods:
                    translator.PushCSFunction(L, member.Methods.Function);
                    break;
                case MemberKind.NestedType:
                    LuaAPI.lua_getref(L, translator.EnsureClass(L, member.NestedType));
                    break;
                default:
                    return 0;
            }
            LuaAPI.PushUtf8String(state, name);
            state.PushCopy(-2);
            state.RawSet(1);
            return 1;
        }

        /// <summary>
        /// __newindex fallback of class tables: (cls, key, value) for static fields and properties.
        /// </summary>
        private static int ClassNewIndexImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = translator.GetClassType(L, 1);
            string name = LuaAPI.lua_tostring(L, 2);
            if (type != null && name != null && SetMember(translator, L, GetMember(type, name, true), null))
            {
                return 0;
            }
            return LuaAPI.luaL_error(L, "no writable static member '" + name + "' in " + type);
        }

        /// <summary>
        /// __call of class tables without a generated wrap: (cls, args...) runs a constructor.
        /// </summary>
        private static int ConstructImpl(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = translator.GetClassType(L, 1);
            if (type == null)
            {
                return LuaAPI.luaL_error(L, "not a C# class");
            }
            MethodGroup group = constructors.GetOrAdd(type, t =>
                new MethodGroup(t, ".ctor", t.GetConstructors(BindingFlags.Public | BindingFlags.Instance), false, true));
            return group.Invoke(L);
        }

        // ---------------------------------------------------------------- calls

        private static object GetValue(PropertyInfo property, object obj)
        {
            return Invoke(property.GetGetMethod(), obj, null);
        }

        internal static object Invoke(MethodBase method, object target, object[] args)
        {
            try
            {
                ConstructorInfo constructor = method as ConstructorInfo;
                if (constructor != null)
                {
                    return constructor.Invoke(args);
                }
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(ObjectTranslator.Unwrap(e)).Throw();
                throw;
            }
        }

        /// <summary>
        /// Methods (or constructors) of one name. Invoke picks the overload whose parameters the
        /// Lua arguments fit best: by count, then by Lua type.
        /// </summary>
        private sealed class MethodGroup
        {
            private readonly Type type;
            private readonly string name;
            private readonly MethodBase[] methods;
            private readonly bool isStatic;
            private readonly bool isConstructor;
            public readonly lua_CSFunction Function;

            public MethodGroup(Type type, string name, MethodBase[] methods, bool isStatic, bool isConstructor)
            {
                this.type = type;
                this.name = name;
                this.methods = methods;
                this.isStatic = isStatic;
                this.isConstructor = isConstructor;
                Function = Invoke;
            }

            public int Invoke(IntPtr L)
            {
                ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
                KeraLua.Lua state = LuaAPI.State(L);
                int top = state.GetTop();
                int first = 1;
                object target = null;
                if (isConstructor)
                {
                    first = 2;
                }
                else if (!isStatic)
                {
                    target = translator.FastGetCSObj(L, 1);
                    if (target == null || !methods[0].DeclaringType.IsInstanceOfType(target))
                    {
                        return LuaAPI.luaL_error(L, "call " + type.Name + "." + name + " on an object: obj:" + name + "(...)");
                    }
                    first = 2;
                }

                MethodBase best = null;
                int bestScore = 0;
                foreach (MethodBase method in methods)
                {
                    int score = Score(translator, state, L, method, first, top);
                    if (score > bestScore)
                    {
                        best = method;
                        bestScore = score;
                    }
                }
                if (best == null)
                {
                    if (isConstructor && type.IsValueType && top < first)
                    {
                        translator.Push(L, Activator.CreateInstance(type));
                        return 1;
                    }
                    return LuaAPI.luaL_error(L, "invalid arguments to " + type.Name + "." + (isConstructor ? type.Name : name));
                }

                ParameterInfo[] parameters = best.GetParameters();
                state.CheckStack(parameters.Length + 2);
                object[] args = BuildArguments(translator, state, L, parameters, first, top);
                object result = LuaReflection.Invoke(best, target, args);
                int count = 0;
                MethodInfo info = best as MethodInfo;
                if (isConstructor || info.ReturnType != typeof(void))
                {
                    translator.Push(L, result);
                    count++;
                }
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef)
                    {
                        translator.Push(L, args[i]);
                        count++;
                    }
                }
                return count;
            }

            private static bool IsParams(ParameterInfo parameter, ParameterInfo[] parameters)
            {
                return parameter.Position == parameters.Length - 1 && parameter.ParameterType.IsArray
                    && parameter.IsDefined(typeof(ParamArrayAttribute), false);
            }

            private static bool IsOutOnly(ParameterInfo parameter)
            {
                return parameter.ParameterType.IsByRef && parameter.IsOut && !parameter.IsIn;
            }

            /// <summary>
            /// 0 when the arguments first..top do not fit method, else higher for a better fit.
            /// </summary>
            private static int Score(ObjectTranslator translator, KeraLua.Lua state, IntPtr L, MethodBase method, int first, int top)
            {
                ParameterInfo[] parameters = method.GetParameters();
                int index = first;
                int score = 1;
                foreach (ParameterInfo parameter in parameters)
                {
                    if (IsOutOnly(parameter))
                    {
                        continue;
                    }
                    Type parameterType = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                    if (IsParams(parameter, parameters) && !(index == top && ArgumentScore(translator, state, L, index, parameterType) > 0))
                    {
                        Type elementType = parameterType.GetElementType();
                        for (; index <= top; index++)
                        {
                            int elementScore = ArgumentScore(translator, state, L, index, elementType);
                            if (elementScore == 0)
                            {
                                return 0;
                            }
                            score += elementScore;
                        }
                        continue;
                    }
                    if (index > top)
                    {
                        if (parameter.IsOptional || parameter.HasDefaultValue)
                        {
                            continue;
                        }
                        return 0;
                    }
                    int argumentScore = ArgumentScore(translator, state, L, index, parameterType);
                    if (argumentScore == 0)
                    {
                        return 0;
                    }
                    score += argumentScore;
                    index++;
                }
                return index <= top ? 0 : score;
            }

            private static object[] BuildArguments(ObjectTranslator translator, KeraLua.Lua state, IntPtr L, ParameterInfo[] parameters, int first, int top)
            {
                object[] args = new object[parameters.Length];
                int index = first;
                for (int i = 0; i < parameters.Length; i++)
                {
                    ParameterInfo parameter = parameters[i];
                    Type parameterType = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                    if (IsOutOnly(parameter))
                    {
                        args[i] = parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null;
                        continue;
                    }
                    if (IsParams(parameter, parameters) && !(index == top && ArgumentScore(translator, state, L, index, parameterType) > 0))
                    {
                        Type elementType = parameterType.GetElementType();
                        Array rest = Array.CreateInstance(elementType, Math.Max(0, top - index + 1));
                        for (int j = 0; index <= top; index++, j++)
                        {
                            rest.SetValue(translator.GetObject(L, index, elementType), j);
                        }
                        args[i] = rest;
                        continue;
                    }
                    if (index > top)
                    {
                        args[i] = parameter.HasDefaultValue ? parameter.DefaultValue : Type.Missing;
                        continue;
                    }
                    args[i] = translator.GetObject(L, index, parameterType);
                    index++;
                }
                return args;
            }

            /// <summary>
            /// How well the Lua value at index fits type: 0 not at all, object 1, up to 5 for a C#
            /// object of exactly that type.
            /// </summary>
            private static int ArgumentScore(ObjectTranslator translator, KeraLua.Lua state, IntPtr L, int index, Type type)
            {
                if (type == typeof(object))
                {
                    return 1;
                }
                Type underlying = Nullable.GetUnderlyingType(type);
                Type target = underlying ?? type;
                switch (state.Type(index))
                {
                    case LuaType.None:
                    case LuaType.Nil:
                        return !type.IsValueType || underlying != null ? 2 : 0;
                    case LuaType.Boolean:
                        return target == typeof(bool) ? 4 : 0;
                    case LuaType.Number:
                        bool integer = state.IsInteger(index);
                        if (ObjectTranslator.IsIntegral(target))
                        {
                            return integer ? 4 : 2;
                        }
                        if (ObjectTranslator.IsFloating(target))
                        {
                            return integer ? 3 : 4;
                        }
                        return target.IsEnum ? 3 : 0;
                    case LuaType.String:
                        if (target == typeof(string))
                        {
                            return 4;
                        }
                        return target == typeof(char) && LuaAPI.ToUtf8String(state, index).Length == 1 ? 2 : 0;
                    case LuaType.Table:
                        if (type == typeof(LuaTable) || type == typeof(LuaBase))
                        {
                            return 4;
                        }
                        if (type.IsInterface && ObjectTranslator.FindBridgeCreator(type) != null)
                        {
                            return 3;
                        }
                        return type.IsArray ? 2 : 0;
                    case LuaType.Function:
                        if (type == typeof(LuaFunction) || type == typeof(LuaBase))
                        {
                            return 4;
                        }
                        return typeof(Delegate).IsAssignableFrom(type) && type != typeof(Delegate) && type != typeof(MulticastDelegate) ? 3 : 0;
                    case LuaType.UserData:
                        object obj = translator.FastGetCSObj(L, index);
                        if (obj == null)
                        {
                            return 0;
                        }
                        if (obj.GetType() == target)
                        {
                            return 5;
                        }
                        return target.IsInstanceOfType(obj) ? 4 : 0;
                    case LuaType.LightUserData:
                        return target == typeof(IntPtr) ? 4 : 0;
                }
                return 0;
            }
        }
    }
}
