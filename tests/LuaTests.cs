/*
 * Tests the xLua bridge both ways. Lua runs in scenes or in a fresh LuaEnv and reaches the running
 * game's C# objects through the registered wraps. C# reads Lua globals and calls a Lua table
 * through the ICalc interface, and Lua errors come back to C# as LuaException.
 */
using InvokeLua;
using XLua;
using Xunit;

public class LuaTests
{
    [Fact]
    public void HotFixRunsTheServersMainTxtAtStart()
    {
        using (var game = new Session())
        {
            game.Do("wait 1");
            // Passing this shows the hotfix script ran at start and read FirstPayCanPlay as 12
            // through the wraps.
            Assert.True(game.Logged("LuaHotFix main.txt ran: GameManager.FirstPayCanPlay = 12"));
        }
    }

    [Fact]
    public void HelloworldLogsFromLua()
    {
        using (var s = new Session(scene: "Helloworld"))
        {
            s.Do("wait 0.1");
            Assert.True(s.Logged("hello world"));
        }
    }

    [Fact]
    public void AsyncTestCallsBackAfterTheWait()
    {
        using (var s = new Session(scene: "AsyncTest"))
        {
            // At 0.9 s the one-second wait has not ended, so only the waiting line is logged; the
            // extra 0.2 s brings the total to 1.1 s, past it.
            s.Do("wait 0.9");
            Assert.True(s.Logged("async_test: waiting 1 second"));
            Assert.False(s.Logged("has passed"));
            s.Do("wait 0.2");
            Assert.True(s.Logged("async_test: 1 second has passed"));
        }
    }

    [Fact]
    public void LuaReachesTheRunningGameThroughTheWraps()
    {
        using (var game = new Session())
        using (var env = new LuaEnv())
        {
            game.Do("wait 6");
            // The script writes PlacedNmber through the setter wrap and reads it back through the
            // getter, calls RefreshSelectUIHandle under pcall so its error stays in Lua, then
            // registers a Lua handler that adds PlacedNmber to called.
            env.DoString(@"gm = CS.GameManager.Instance
first, tip = CS.GameManager.FirstPayCanPlay, CS.UITip.CHANNGETIME
gm.PlacedNmber = 7
placed = gm.PlacedNmber
ok, err = pcall(gm.RefreshSelectUIHandle, gm)
called = 0
gm:RegisterRefreshSelectUIEvent(function() called = called + gm.PlacedNmber end)");
            LuaTable g = env.Global;
            Assert.Equal(12, g.Get<int>("first"));
            Assert.Equal(2f, g.Get<float>("tip"));
            Assert.Equal(7, g.Get<int>("placed"));
            Assert.Equal(7, GameManager.Instance.PlacedNmber);
            // no handler yet: the C# NullReferenceException reaches Lua as an error
            Assert.False(g.Get<bool>("ok"));
            Assert.Contains("c# exception", g.Get<string>("err"));
            // With 5 set from C#, one refresh runs the Lua handler once, so called goes from 0 to
            // 5.
            GameManager.Instance.PlacedNmber = 5;
            GameManager.Instance.RefreshSelectUIHandle();
            Assert.Equal(5, g.Get<int>("called"));
        }
    }

    [Fact]
    public void CSharpCallsALuaTableThroughICalc()
    {
        using (var env = new LuaEnv())
        {
            // Add gives 100 only when self is calc itself, so Add(2, 3) = 100 + 2 * 10 + 3 = 123
            // proves the interface passes the table as self.
            env.DoString(@"calc = { Mult = 4 }
function calc.Add(self, a, b) return (self == calc and 100 or 0) + a * 10 + b end");
            ICalc calc = env.Global.Get<ICalc>("calc");
            Assert.Equal(123, calc.Add(2, 3));
            Assert.Equal(4, calc.Mult);
            // Setting Mult through the interface writes the Lua table's field, which the Lua
            // read-back of 9 shows.
            calc.Mult = 9;
            env.DoString("m = calc.Mult");
            Assert.Equal(9, env.Global.Get<int>("m"));
        }
    }

    [Fact]
    public void LuaErrorsComeBackAsLuaExceptions()
    {
        using (var env = new LuaEnv())
        {
            // The second argument is the chunk name, and the syntax error message carries it.
            Assert.Contains("boom", Assert.Throws<LuaException>(() => env.DoString("error('boom')", "fix")).Message);
            Assert.Contains("fix", Assert.Throws<LuaException>(() => env.DoString("x = = 1", "fix")).Message);
            env.DoString("calc = { Add = function(self, a, b) error('add failed') end }");
            ICalc calc = env.Global.Get<ICalc>("calc");
            Assert.Contains("add failed", Assert.Throws<LuaException>(() => calc.Add(1, 2)).Message);
            // calc was bound earlier, yet the removed and then redefined Add is seen on the next
            // call, so the interface looks up Add on each call.
            env.DoString("calc.Add = nil");
            Assert.Contains("no such function Add", Assert.Throws<LuaException>(() => calc.Add(1, 2)).Message);
            env.DoString("function calc.Add(self, a, b) return a + b end");
            Assert.Equal(3, calc.Add(1, 2));
        }
    }
}
