/*
 * Builds an update server from a copy of the packaged assets in which level data is changed, then
 * runs Session against it. A changed data bundle must download once with UIDownload progress,
 * match the server's version.txt and give the level six tiles. A later run must fetch nothing. A
 * failed or mismatched download must keep the packaged bundle and its version entries. Offline,
 * the game goes straight to start.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpdateTests
{
    const string UI = "Canvas/_UIParent/";

    /// <summary>A server built from a copy of assets/ whose LevelData makes level 1 3x2.</summary>
    static string ChangedServer()
    {
        string copy = Session.NewFolder(), server = Session.NewFolder(), json = Path.Combine(copy, "data", "LevelData.json");
        AppBuilder.Copy(Player.FindAssets(), copy);
        var info = JsonUtility.FromJson<LevelDataInfo>(File.ReadAllText(json));
        // Three rows and a total of six give the 3×2 layout, which shows up as six tiles in the
        // blocks panel.
        info.LevelData[0].RowNumber = 3;
        info.LevelData[0].TotalCount = 6;
        File.WriteAllText(json, JsonUtility.ToJson(info));
        AppBuilder.BuildServer(copy, server);
        return server;
    }

    static string Version(string dir)
    {
        return File.ReadAllText(dir + "/version.txt");
    }

    static void PlayLevelOneInRuleMode(Session game)
    {
        // Opens Level_0 in mode B, waiting 1 s between steps.
        game.Do("click " + UI + "UIStart/BtnStart", "wait 1", "click " + UI + "UISelect/Scroll/Viewport/Content/LevelShowPanel/Level_0",
            "wait 1", "click " + UI + "UIEnter/BtnModelB", "wait 1");
    }

    [Fact]
    public void ChangedBundleIsDownloadedWithProgressThenPlayedAndNotFetchedAgain()
    {
        string server = ChangedServer(), android = server + "/PinTu/Android", dir = Session.NewFolder();
        using (var game = new Session(dir, server: server))
        {
            game.Do("wait 5");
            float seen = 0;
            // Polls at most 50 times, 0.02 s apart, until UIStart appears, keeping the highest
            // slider value seen while UIDownload is shown.
            for (int i = 0; i < 50 && game.Find(UI + "UIStart") == null; i++)
            {
                game.Do("wait 0.02");
                Slider slider = game.Find(UI + "UIDownload") ? game.Get<Slider>(UI + "UIDownload/sliderProgress") : null;
                if (slider != null)
                {
                    Assert.Equal("正在下载更新...", game.Get<Text>(UI + "UIDownload/txtTip").text);
                    seen = Math.Max(seen, slider.value);
                }
            }
            // A peak strictly between the ends proves partial progress was shown.
            Assert.InRange(seen, 0.01f, 0.99f);
            Assert.Null(game.Find(UI + "UIDownload"));
            // Exactly one download-list log line appears, and it names data.unity3d alone, so
            // unchanged bundles are skipped.
            Assert.Equal(1, game.Player.Log.Count(l => l.Contains("需要下载的资源")));
            Assert.True(game.Logged("需要下载的资源：  data.unity3d"));
            Assert.Equal(Version(android), Version(dir));
            PlayLevelOneInRuleMode(game);
            Assert.Equal(6, game.Find("Canvas/_blocksPanel").transform.childCount);
        }
        using (var game = new Session(dir, server: server))
        {
            // Same folder: no download-list line and still six tiles, read from the bundle saved
            // earlier.
            game.Do("wait 5.5");
            PlayLevelOneInRuleMode(game);
            Assert.False(game.Logged("需要下载的资源"));
            Assert.Equal(6, game.Find("Canvas/_blocksPanel").transform.childCount);
        }
    }

    [Fact]
    public void FailedOrMismatchedDownloadKeepsTheLocalBundleAndItsVersion()
    {
        string server = ChangedServer(), android = server + "/PinTu/Android", dir = Session.NewFolder();
        // Removing data's gzip makes that download fail, and rewriting the value after
        // maps.unity3d makes the server's maps entry differ from the local one.
        File.Delete(android + "/data.unity3d.gzip");
        File.WriteAllText(android + "/version.txt", Regex.Replace(Version(android), "maps.unity3d,\\w+", "maps.unity3d,00"));
        using (var game = new Session(dir, server: server))
        {
            game.Do("wait 6");
            Assert.True(game.Logged("需要下载的资源：  maps.unity3d"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnStart"));
            // The local data bundle stays byte-for-byte the packaged one.
            Assert.Equal(File.ReadAllBytes(game.Player.AppDir + "/assets/data.unity3d"), File.ReadAllBytes(dir + "/data.unity3d"));
            // Neither failed entry is written into the local version.txt.
            Assert.DoesNotMatch("data|maps", Version(dir));
        }
    }

    [Fact]
    public void OfflineGoesStraightToStart()
    {
        using (var game = new Session(server: ChangedServer(), network: NetworkReachability.NotReachable))
        {
            game.Do("wait 5.1");
            Assert.NotNull(game.Find(UI + "UIStart/BtnStart"));
            // With no network, the server's version is never logged, and the local version.txt
            // stays the packaged one.
            Assert.False(game.Logged("SERVER VERSION"));
            Assert.Equal(Version(game.Player.AppDir + "/assets"), Version(game.Player.PersistentDir));
        }
    }
}
