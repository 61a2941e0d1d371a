// Stands in for xLua's Utils: the registration calls the generated wraps make, with the wraps' stack slots.
using System;
using KeraLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua
{
    public static class Utils
    {
        // Pushes the object metatable (-4), methods (-3), getters (-2) and setters (-1).
        public static void BeginObjectRegister(Type type, IntPtr L, ObjectTranslator translator, int metaCount,
            int methodCount, int getterCount, int setterCount, int typeId = -1)
        {
            for (int i = 0; i < 4; i++)
            {
                LuaAPI.State(L).NewTable();
            }
        }

        // t[name] = func for the table at index.
        public static void RegisterFunc(IntPtr L, int index, string name, lua_CSFunction func)
        {
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, func);
            LuaAPI.State(L).SetField(index - 1, name);
        }

        // Members not in methods or getters, and writes not in setters, go to reflection (LuaReflection).
        public static void EndObjectRegister(Type type, IntPtr L, ObjectTranslator translator, lua_CSFunction csIndexer,
            lua_CSFunction csNewIndexer, Type baseType, lua_CSFunction arrayIndexer, lua_CSFunction arrayNewIndexer)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            int meta = s.GetTop() - 3;
            Accessors(L, translator, meta, false);
            translator.PushCSFunction(L, LuaReflection.Release);
            s.SetField(meta, "__gc");
            translator.PushCSFunction(L, LuaReflection.ToString);
            s.SetField(meta, "__tostring");
            s.PushLightUserData(ObjectTranslator.ObjectMark);
            s.PushBoolean(true);
            s.RawSet(meta);
            s.SetTop(meta);
            translator.SetRef(L, type, false);
        }

        // Pushes the class table (-4), its metatable (-3, calling the class runs creator), static getters (-2) and setters (-1).
        public static void BeginClassRegister(Type type, IntPtr L, lua_CSFunction creator, int classFieldCount,
            int staticGetterCount, int staticSetterCount)
        {
            BeginObjectRegister(type, L, null, 0, 0, 0, 0);
            ObjectTranslatorPool.Instance.Find(L).PushCSFunction(L, creator);
            LuaAPI.State(L).SetField(-4, "__call");
        }

        public static void RegisterObject(IntPtr L, ObjectTranslator translator, int index, string name, object obj)
        {
            translator.Push(L, obj);
            LuaAPI.State(L).SetField(index - 1, name);
        }

        // The class table becomes CS.<full name>.
        public static void EndClassRegister(Type type, IntPtr L, ObjectTranslator translator)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            int cls = s.GetTop() - 3;
            Accessors(L, translator, cls, true);
            s.PushCopy(cls + 1);
            s.SetMetaTable(cls);
            s.SetTop(cls);
            translator.SetRef(L, type, true);
        }

        // Sets __index and __newindex on the metatable from the four tables from first on (object or class layout).
        private static void Accessors(IntPtr L, ObjectTranslator translator, int first, bool isStatic)
        {
            KeraLua.Lua s = LuaAPI.State(L);
            int meta = isStatic ? first + 1 : first;
            LuaAPI.lua_getref(L, translator.indexRef);
            s.PushCopy(isStatic ? first : first + 1);
            s.PushCopy(first + 2);
            translator.PushCSFunction(L, LuaReflection.Index);
            s.PCall(3, 1, 0);
            s.SetField(meta, "__index");
            LuaAPI.lua_getref(L, translator.newIndexRef);
            s.PushCopy(first + 3);
            translator.PushCSFunction(L, LuaReflection.NewIndex);
            s.PushBoolean(isStatic);
            s.PCall(3, 1, 0);
            s.SetField(meta, "__newindex");
        }
    }
}
