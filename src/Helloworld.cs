using UnityEngine;
using XLua;

public class Helloworld : MonoBehaviour 
{


    // Use this for initialization
	void Start () 
    {
        LuaEnv luaenv = new LuaEnv();
        luaenv.DoString("CS.UnityEngine.Debug.Log('hello world')");
        // Once disposed, this environment cannot run more Lua.
        luaenv.Dispose();
	}
	
    // Update is called once per frame
    void Update () {
		
	}
}
