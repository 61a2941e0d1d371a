using System.IO;
using UnityEngine;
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
            Assert.Equal(2, PlayerPrefs.GetInt(GameManager.CanPlayNumKey));
            Assert.Equal(0, JsonUtility.FromJson<PassLevelData>(PlayerPrefs.GetString(GameManager.PassLevelKey)).LevelId);
            Assert.True(game.Logged("InitFirstData"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnStart"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnSetting"));
            Assert.NotNull(game.Find(UI + "UIStart/BtnAbout"));
        }
    }
}
