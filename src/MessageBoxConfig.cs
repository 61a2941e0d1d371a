/*
 * Registers Action, Action<bool> and UnityAction with XLua's CSharpCallLua attribute so C# code
 * can call Lua functions through those delegate types.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System;
using UnityEngine.Events;

public static class MessageBoxConfig
{
    [CSharpCallLua]
    public static List<Type> CSharpCallLua = new List<Type>()
                   {   
                       typeof(Action),
                       typeof(Action<bool>),
                       typeof(UnityAction),
                   };
}
