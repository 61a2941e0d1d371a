// Stand-in for xLua's Utils registration helpers that the generated wraps in
// src/XLua/CSObjectWrap call to build a type's object metatable and its class table. Written from
// those callers and the stack slots they use.
using System;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public static class Utils
    {
        /// <summary>
        /// Pushes the four tables of an object registration: the metatable (-4), methods (-3),
        /// property getters (-2) and property setters (-1).
        /// </summary>
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int metaCount,
            int methodCount, int getterCount, int setterCount, int typeId = -1)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            state.CheckStack(12);
            state.CreateTable(0, metaCount + 8);
            state.CreateTable(0, methodCount);
            state.CreateTable(0, getterCount);
            state.CreateTable(0, setterCount);
        }

        /// <summary>
        /// Sets t[name] = func for the table at index (-3 methods, -2 getters, -1 setters between
        /// BeginObjectRegister and EndObjectRegister; -4 the class table between BeginClassRegister
        /// and EndClassRegister).
        /// </summary>
        public static void RegisterFunc(IntPtr L, int index, string name, lua_CSFunction func)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            int table = state.AbsIndex(index);
            LuaAPI.PushUtf8String(state, name);
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, func);
            state.RawSet(table);
        }

        /// <summary>
        /// Finishes an object registration: the metatable looks members up in the methods, then
        /// the getters (called with the object), then by reflection on the object's type; a write
        /// goes to the setters (called with the object and the value), then to reflection. The
        /// four tables are popped. The indexers and base type are not used: reflection covers them.
        /// </summary>
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer,
            lua_CSFunction csNewIndexer, Type baseType, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            int top = state.GetTop();
            int meta = top - 3;
            int methods = top - 2;
            int getters = top - 1;
            int setters = top;

            state.RawGetInteger(LuaRegistry.Index, translator.objIndexFactoryRef);
            state.PushCopy(methods);
            state.PushCopy(getters);
            translator.PushCSFunction(L, LuaReflection.ObjectIndex);
            CallFactory(state, 3);
            SetField(state, meta, "__index");

            state.RawGetInteger(LuaRegistry.Index, translator.objNewIndexFactoryRef);
            state.PushCopy(setters);
            translator.PushCSFunction(L, LuaReflection.ObjectNewIndex);
            CallFactory(state, 2);
            SetField(state, meta, "__newindex");

            translator.PushCSFunction(L, LuaReflection.ObjectGc);
            SetField(state, meta, "__gc");
            translator.PushCSFunction(L, LuaReflection.ObjectToString);
            SetField(state, meta, "__tostring");
            translator.PushCSFunction(L, LuaReflection.ObjectEquals);
            SetField(state, meta, "__eq");
            translator.PushCSFunction(L, LuaReflection.ObjectCall);
            SetField(state, meta, "__call");
            foreach ((string name, lua_CSFunction function) in LuaReflection.Operators)
            {
                translator.PushCSFunction(L, function);
                SetField(state, meta, name);
            }
            LuaAPI.PushUtf8String(state, type.FullName ?? type.Name);
            SetField(state, meta, "__name");
            state.PushLightUserData(ObjectTranslator.ObjectMark);
            state.PushBoolean(true);
            state.RawSet(meta);

            state.PushCopy(meta);
            translator.SetObjectMeta(type, state.Ref(LuaRegistry.Index), L);
            state.SetTop(top - 4);
        }

        /// <summary>
        /// Pushes the four tables of a class registration: the class table (-4, whose fields
        /// RegisterObject and RegisterFunc fill), its metatable (-3, calling it runs creator),
        /// static getters (-2) and static setters (-1).
        /// </summary>
        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int classFieldCount,
            int staticGetterCount, int staticSetterCount)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            state.CheckStack(12);
            state.CreateTable(0, classFieldCount);
            state.CreateTable(0, 4);
            state.CreateTable(0, staticGetterCount);
            state.CreateTable(0, staticSetterCount);
            if (creator != null)
            {
                int meta = state.GetTop() - 2;
                ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, creator);
                SetField(state, meta, "__call");
            }
        }

        /// <summary>
        /// Sets t[name] = obj (as Push pushes it) for the table at index.
        /// </summary>
        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int index, string name, object obj)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            int table = state.AbsIndex(index);
            LuaAPI.PushUtf8String(state, name);
            translator.Push(L, obj);
            state.RawSet(table);
        }

        /// <summary>
        /// Finishes a class registration: a missing key is looked up in the static getters, then
        /// by reflection among the type's static members and nested types; a write goes to the
        /// static setters, then to reflection. The class table becomes CS.&lt;full name&gt;. The
        /// four tables are popped.
        /// </summary>
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            KeraLua.Lua state = LuaAPI.State(L);
            int top = state.GetTop();
            int cls = top - 3;
            int meta = top - 2;
            int getters = top - 1;
            int setters = top;

            state.RawGetInteger(LuaRegistry.Index, translator.classIndexFactoryRef);
            state.PushCopy(getters);
            translator.PushCSFunction(L, LuaReflection.ClassIndex);
            CallFactory(state, 2);
            SetField(state, meta, "__index");

            state.RawGetInteger(LuaRegistry.Index, translator.classNewIndexFactoryRef);
            state.PushCopy(setters);
            translator.PushCSFunction(L, LuaReflection.ClassNewIndex);
            CallFactory(state, 2);
            SetField(state, meta, "__newindex");

            state.PushCopy(meta);
            state.SetMetaTable(cls);

            state.PushCopy(cls);
            translator.SetClass(type, state.Ref(LuaRegistry.Index), L);
            state.SetTop(top - 4);
        }

        private static void SetField(KeraLua.Lua state, int table, string name)
        {
            LuaAPI.PushUtf8String(state, name);
            state.Insert(-2);
            state.RawSet(table);
        }

        private static void CallFactory(KeraLua.Lua state, int argCount)
        {
            if (state.PCall(argCount, 1, 0) != LuaStatus.OK)
            {
                string message = LuaAPI.ToUtf8String(state, -1);
                state.Pop(1);
                throw new LuaException(message);
            }
        }
    }
}
