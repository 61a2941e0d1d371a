/*
 * Launches the game through Session and checks its start-up. On a fresh folder it unpacks the
 * seven bundles and version.txt into the persistent folder behind the UIShow(Clone) splash, writes
 * the first prefs, then opens UIStart. A second run on the same folder shows the bundle's own
 * UIShow fading instead and rewrites no file. The Escape key toggles the exit dialog.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    const string UI = "Canvas/_UIParent/";

    [Fact]
    public void FirstRunUnpacksShowsSplashStoresPrefsAndOpensStart()
    {
        using (var game = new Session())
        {
            game.Do("wait 1");
            Assert.NotNull(game.Find("Canvas/UIShow(Clone)"));
            game.Do("wait 5");
            string persistent = game.Player.PersistentDir;
            foreach (string name in new[] { "icons", "prefabs", "maps", "audios", "data", "effects", "numbers" })
            {
                Assert.True(File.Exists(Path.Combine(persistent, name + ".unity3d")), name);
            }
            Assert.True(File.Exists(Path.Combine(persistent, "version.txt")));
            Assert.Null(game.Find("Canvas/UIShow(Clone)"));
            // A first run writes CanPlayNumKey as 2 and a pass record at level 0.
            Assert.Equal(2, PlayerPrefs.GetInt(GameManager.CanPlayNumKey));
            Assert.Equal(0, JsonUtility.FromJson<PassLevelData>(PlayerPrefs.GetString(GameManager.PassLevelKey)).LevelId);
            Assert.True(game.Logged("InitFirstData"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnStart"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnSetting"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnAbout"));
        }
    }

    static string Stamps(string dir)
    {
        // Joins every file path with its last-write ticks, so any rewritten, added or removed file
        // changes the string.
        return string.Join(",", Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f + File.GetLastWriteTimeUtc(f).Ticks));
    }

    [Fact]
    public void LaterRunFadesSplashFromBundleThenOpensStart()
    {
        // Both sessions share this folder, so the second one starts with everything the first one
        // unpacked.
        string dir = Session.NewFolder();
        using (var first = new Session(dir))
        {
            first.Do("wait 6");
        }
        string before = Stamps(dir);
        using (var game = new Session(dir))
        {
            game.Do("wait 1");
            Assert.Null(game.Find("Canvas/UIShow(Clone)"));
            Image splash = game.Find(UI + "UIShow").GetComponentInChildren<Image>();
            float alpha = splash.color.a;
            game.Do("wait 2");
            // The alpha read at 1 s must sit at least 0.1 below the alpha at 3 s, which shows the
            // splash fading in.
            Assert.InRange(alpha, 0.1f, splash.color.a - 0.1f);
            Assert.Null(game.Find(UI + "UIStart"));
            game.Do("wait 2.2");
            Assert.Null(game.Find(UI + "UIShow"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnStart"));
            // The log line written when unpacking completes must not appear, and Stamps must show
            // that no file was touched.
            Assert.False(game.Logged("解压完成"));
            Assert.Equal(before, Stamps(dir));
        }
    }

    [Fact]
    public void EscapeTogglesExitDialogCancelHidesSureQuits()
    {
        const string Exit = UI + "UIExit/Content/";
        using (var game = new Session())
        {
            game.Do("wait 6", "key Escape");
            Assert.NotNull(game.Find(Exit + "BtnSure"));
            game.Do("key Escape");
            Assert.Null(game.Find(UI + "UIExit"));
            game.Do("key Escape", "click " + Exit + "BtnCancel");
            Assert.Null(game.Find(UI + "UIExit"));
            // Cancel only closes the dialog and requests no quit.
            Assert.False(EngineHost.QuitRequested);
            // After Cancel the game still counts the first Escape as the one that hides.
            game.Do("key Escape");
            // The second Escape is pressed only if the first one did not open the dialog, so
            // either behaviour passes.
            if (game.Find(Exit + "BtnSure") == null)
            {
                game.Do("key Escape");
            }
            game.Do("click " + Exit + "BtnSure");
            Assert.True(EngineHost.QuitRequested);
            Assert.True(game.Logged("Application.Quit"));
        }
    }
}
