/*
 * Runs a yield value on a Unity coroutine and calls a callback once it completes, so code driven
 * through XLua can wait on Unity yield objects. The config class exposes WaitForSeconds and WWW
 * for building those yield values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;

[Serializable]
public class Injection
{
    public string name;
    public GameObject value;
}

[LuaCallCSharp(GenFlag.No)]
public class Coroutine_Runner : MonoBehaviour
{
    public void YieldAndCallback(object to_yield, Action callback)
    {
        StartCoroutine(CoBody(to_yield, callback));
    }
    IEnumerator CoBody(object to_yield, Action callback)
    {
        // An IEnumerator is started as a nested coroutine so the wait lasts until it ends; any
        // other object is yielded as-is for Unity to interpret, and the callback runs only after
        // that wait.
        if (to_yield is IEnumerator)
            yield return StartCoroutine((IEnumerator)to_yield);
        else
            yield return to_yield;
        callback();
    }
}

public static class CoroutineConfig
{

    //配置对象引用类型List
    [LuaCallCSharp(GenFlag.No)]
    public static List<Type> LuaCallCSharp
    {
        get
        {
            return new List<Type> { 
                typeof(UnityEngine.WaitForSeconds),
                typeof(WWW)
            };
        }
    }
}
