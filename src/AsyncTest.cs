using UnityEngine;
using XLua;

public class AsyncTest : MonoBehaviour {

    LuaEnv luaenv = null;

	// Use this for initialization
	void Start () {
        luaenv = new LuaEnv();

        luaenv.DoString("require 'async_test'");
    }

	// Update is called once per frame
	void Update () {
	    if(luaenv != null)
        {
            // Called every frame so the Lua environment does its periodic housekeeping.
            luaenv.Tick();
        }
	}
}
