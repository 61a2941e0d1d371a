/*
 * Drives the Game scene menus with clicks, drags and waits, as a user would. It then checks which
 * UI objects exist, which sprites show, which sounds play and what the game keeps in PlayerPrefs.
 * Open saves the pass progress each test starts from. The helpers read effect sounds from the
 * second AudioSource and level states from Image sprite names. Payment goes through
 * AndroidJavaClass, which answers with a failure until AnswerPaid is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Path prefixes: St for start screen buttons, Se for the select screen, L for a level button
    /// by index, C and A for setting and about buttons, P for the pay screen and N for the level
    /// number images.
    /// </summary>
    const string UI = "Canvas/_UIParent/", St = UI + "UIStart/Btn", Se = UI + "UISelect/", L = Se + "Scroll/Viewport/Content/LevelShowPanel/Level_",
        C = UI + "UISetting/Content/Btn", A = UI + "UIAbout/Content/Btn", P = UI + "UIPay/", N = UI + "UIEnter/LevelNumber/Img";

    static Session Open(int progress = 0)
    {
        var g = new Session();
        g.Do("wait 6");
        // The progress value sets how many levels are open: with 3, indexes 0 through 3 show the
        // Level sprite and 4 on show Lock.
        PlayerPrefs.SetString(GameManager.PassLevelKey, JsonUtility.ToJson(new PassLevelData(progress, false, false)));
        return g;
    }

    /// <summary>
    /// Source 0 plays the background music and source 1 the effects, as the setting test checks.
    /// </summary>
    static AudioSource Src(int i) { return Sound.Instance.GetComponents<AudioSource>()[i]; }

    static string Sfx(Session g, string path)
    {
        // The effect source is stopped first, so isPlaying afterwards reflects only a sound this
        // click started; null means the click played no effect.
        Src(1).Stop();
        g.Do("click " + path);
        return Src(1).isPlaying ? Src(1).clip.name : null;
    }

    static bool On(Session g, string path) { return g.Find(path) != null; }

    static string Sprite(Session g, string path) { return g.Get<Image>(path).sprite.name; }

    static int Paid() { return PlayerPrefs.GetInt(GameManager.CanPlayNumKey); }

    [Fact]
    public void StartButtonsOpenTheirScreensWithSound()
    {
        using (var g = Open())
        {
            Assert.Equal("SelectCorrect", Sfx(g, St + "Setting"));
            Assert.True(On(g, UI + "UISetting") && On(g, UI + "UIStart"));
            g.Do("click " + C + "Exit", "click " + St + "Setting");
            // Opening Setting again must not add a second UISetting component.
            Assert.Single(g.Find(UI + "UISetting").GetComponents<UISetting>());
            g.Do("click " + C + "Exit");
            Assert.Equal("SelectCorrect", Sfx(g, St + "About"));
            // Setting opens over the start screen, while About and Start replace it.
            Assert.True(On(g, UI + "UIAbout") && !On(g, UI + "UIStart"));
            g.Do("click " + A + "Exit");
            Assert.Equal("SelectCorrect", Sfx(g, St + "Start"));
            Assert.True(On(g, Se + "Scroll") && !On(g, UI + "UIStart"));
        }
    }

    [Fact]
    public void SettingSwitchesEffectsAndMusic()
    {
        using (var g = Open())
        {
            g.Do("click " + St + "Setting");
            Assert.True(Src(0).isPlaying && Src(0).clip.name == "BGMusic");
            Assert.True(On(g, C + "EffectOff") && On(g, C + "BGOff") && !On(g, C + "EffectOn") && !On(g, C + "BGOn"));
            // Turning effects off silences this click, and the BGOff click is silent because
            // effects are already off.
            Assert.Null(Sfx(g, C + "EffectOff"));
            Assert.False(Sound.Instance.IsEffectPlay);
            Assert.True(On(g, C + "EffectOn") && !On(g, C + "EffectOff"));
            Assert.Null(Sfx(g, C + "BGOff"));
            Assert.False(Sound.Instance.IsBGPlay || Src(0).isPlaying);
            Assert.True(On(g, C + "BGOn") && !On(g, C + "BGOff"));
            g.Do("click " + C + "BGOn", "click " + C + "EffectOn");
            Assert.True(Sound.Instance.IsBGPlay && Src(0).isPlaying && Sound.Instance.IsEffectPlay);
            Assert.True(On(g, C + "EffectOff") && On(g, C + "BGOff") && !On(g, C + "EffectOn") && !On(g, C + "BGOn"));
            // With both switched back on, Exit plays SelectCorrect again and closes the screen.
            Assert.Equal("SelectCorrect", Sfx(g, C + "Exit"));
            Assert.False(On(g, UI + "UISetting"));
        }
    }

    [Fact]
    public void AboutPlaysWeChatOpensWeiBoAndExits()
    {
        using (var g = Open())
        {
            g.Do("click " + St + "About");
            Assert.Equal("SelectCorrect", Sfx(g, A + "WeChat"));
            Assert.Equal("SelectCorrect", Sfx(g, A + "WeiBo"));
            Assert.True(g.Logged("OpenURL: http://weibo.com/exampleuser"));
            g.Do("click " + A + "Exit");
            Assert.True(!On(g, UI + "UIAbout") && On(g, St + "Start"));
        }
    }

    [Fact]
    public void SelectShowsLevelsTurnsPagesAndExits()
    {
        using (var g = Open(3))
        {
            g.Do("click " + St + "Start", "wait 0.1");
            // There are 60 level buttons, and progress 3 leaves indexes 0 to 3 open and 4 to 59
            // locked.
            Assert.Equal(60, g.Find(Se + "Scroll/Viewport/Content/LevelShowPanel").transform.childCount);
            Assert.Equal("Level", Sprite(g, L + "0"));
            Assert.Equal("Level", Sprite(g, L + "3"));
            Assert.Equal("Lock", Sprite(g, L + "4"));
            Assert.Equal("Lock", Sprite(g, L + "59"));
            var scroll = g.Get<ScrollRect>(Se + "Scroll");
            // After each step and a 1 s settle, the scroll position is checked to two decimal
            // places: a drag to x 590 leaves page 0, BtnRight and BtnLeft switch pages, a drag to
            // 440 turns to page 1 and a drag to 840 turns back. BtnLeft shows only on page 1 and
            // BtnRight only on page 0.
            foreach (var (cmd, page) in new[] { ("drag " + Se + "Scroll 590 360", 0), ("click " + Se + "BtnRight", 1), ("click " + Se + "BtnLeft", 0),
                ("drag " + Se + "Scroll 440 360", 1), ("drag " + Se + "Scroll 840 360", 0) })
            {
                g.Do(cmd, "wait 1");
                Assert.Equal(page, scroll.horizontalNormalizedPosition, 2);
                Assert.Equal(page == 1, On(g, Se + "BtnLeft"));
                Assert.Equal(page == 0, On(g, Se + "BtnRight"));
            }
            g.Do("click " + Se + "BtnExit");
            Assert.True(!On(g, Se + "Scroll") && On(g, St + "Start"));
            g.Do("click " + St + "Start");
            // Reopening keeps one UISelect and still 60 buttons, so the level list is not built
            // twice.
            Assert.Single(g.Find(UI + "UISelect").GetComponents<UISelect>());
            Assert.Equal(60, g.Find(Se + "Scroll/Viewport/Content/LevelShowPanel").transform.childCount);
        }
    }

    [Fact]
    public void LevelPickFaultsOnLockEntersPlayableAndAsksPayPastCount()
    {
        using (var g = Open(2))
        {
            g.Do("click " + St + "Start");
            // With progress 2, index 3 is locked: the click plays the fault sound and neither
            // enter nor pay opens.
            Assert.Equal("SelectFault", Sfx(g, L + "3"));
            Assert.True(On(g, Se + "Scroll") && !On(g, UI + "UIEnter") && !On(g, UI + "UIPay"));
            Assert.Equal("SelectCorrect", Sfx(g, L + "1"));
            Assert.Equal(1, GameManager.Instance.CurrentLevelData.LevelID);
            Assert.True(On(g, UI + "UIEnter") && !On(g, Se + "Scroll"));
            g.Do("click " + UI + "UIEnter/BtnExit", "click " + L + "2");
            // Index 2 is open but not below the playable count of 2 (Paid() starts at 2 in the pay
            // test), so the first pay offer opens instead of the enter screen.
            Assert.True(On(g, P + "first") && !On(g, P + "second") && !On(g, UI + "UIEnter"));
        }
    }

    [Fact]
    public void PayFailsUnpaidThenPaidRaisesCountTo12Then100()
    {
        using (var g = Open(12))
        {
            g.Do("click " + St + "Start", "click " + L + "12", "click " + P + "BtnBack");
            Assert.False(On(g, P + "first"));
            g.Do("click " + L + "12");
            var text = g.Get<Text>(P + "PayText");
            // Clicking through EventSystem.Click lets the test see UILoading while payment is
            // pending; 0.02 s later it is gone and the pay text shows the failed result, with the
            // count still 2.
            EventSystem.Click(g.Find(P + "BtnZhiFuBao"));
            Assert.True(On(g, UI + "UILoading"));
            g.Do("wait 0.02");
            Assert.False(On(g, UI + "UILoading"));
            Assert.EndsWith(" 支付失败", text.text);
            Assert.Equal(2, Paid());
            // From here payment succeeds: the first offer raises the count from 2 to 12, then
            // index 12, no longer below 12, opens the second offer, which raises it to 100.
            AndroidJavaClass.AnswerPaid = true;
            g.Do("click " + P + "BtnZhiFuBao");
            Assert.True(g.Logged("解锁3~12关, 6, 0, unityObj"));
            Assert.StartsWith("订单号：StandIn", text.text);
            Assert.True(!On(g, P + "first") && !On(g, UI + "UILoading"));
            Assert.Equal(12, Paid());
            g.Do("click " + L + "12");
            Assert.True(On(g, P + "second") && !On(g, P + "first"));
            g.Do("click " + P + "BtnZhiFuBao");
            Assert.True(g.Logged("所有关卡, 12, 0, unityObj"));
            Assert.Equal(100, Paid());
        }
    }

    /// <summary>
    /// Checks the enter screen's number: Num1's sprite name, Num2's name or its absence when two is
    /// null, and the x of Di, Guan, Num1 and Num2 in that order at y 150, for as many x values as
    /// are given.
    /// </summary>
    static void Number(Session g, string one, string two, params float[] x)
    {
        Assert.Equal(one, Sprite(g, N + "Num1"));
        Assert.Equal(two != null, On(g, N + "Num2"));
        if (two != null)
        {
            Assert.Equal(two, Sprite(g, N + "Num2"));
        }
        int i = 0;
        foreach (string name in new[] { "Di", "Guan", "Num1", "Num2" })
        {
            if (i < x.Length)
            {
                Assert.Equal(new Vector3(x[i++], 150), g.Find(N + name).transform.localPosition);
            }
        }
    }

    [Fact]
    public void EnterShowsLevelNumberEachTimeAndExits()
    {
        using (var g = Open(11))
        {
            g.Do("click " + St + "Start", "click " + L + "1", "wait 0.1");
            // Index 1 shows "2"; one digit puts Di and Guan at -80 and 80 and Num1 at 0.
            Number(g, "2", null, -80, 80, 0);
            g.Do("click " + UI + "UIEnter/BtnExit");
            Assert.True(On(g, Se + "Scroll") && !On(g, UI + "UIEnter"));
            AndroidJavaClass.AnswerPaid = true;
            // After paying, the count is 12, so index 11 enters and shows "12" with digits at -25
            // and 25 and Di and Guan moved out to -90 and 90.
            g.Do("click " + L + "2", "click " + P + "BtnZhiFuBao", "click " + L + "11", "wait 0.1");
            Number(g, "1", "2", -90, 90, -25, 25);
            g.Do("click " + UI + "UIEnter/BtnExit", "click " + L + "0", "wait 0.1");
            // Going back to a one-digit level restores the one-digit layout, so the number is laid
            // out again each time the screen opens.
            Number(g, "1", null, -80, 80, 0);
        }
    }
}
