namespace InvokeLua
{
    /// <summary>
    /// C# 调用 Lua 表的接口，由 InvokeLuaICalcBridge 实现
    /// </summary>
    public interface ICalc
    {
        int Add(int a, int b);
        int Mult { get; set; }
    }
}
