/*
 * xUnit tests that start the player in a scene through Session, let it run for a set time, then
 * check the player's folders, the scene's UI components and the player log.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void TestCopiesMapsBundleToPersistentAndShowsMap3()
    {
        using (var game = new Session(scene: "Test"))
        {
            game.Do("wait 0.1");
            // Within the first 0.1 s the maps bundle has already been copied into the persistent
            // folder.
            Assert.True(File.Exists(Path.Combine(game.Player.PersistentDir, "maps.unity3d")));
            Assert.Equal("Map3", game.Get<Image>("Canvas/Image").sprite.name);
            Assert.Contains("jar:file://" + game.Player.AppDir + "!/assets/maps.unity3d", game.Get<Text>("Canvas/Text").text);
        }
    }

    [Fact]
    public void LoadFromFileExampleInstantiatesCubeWallAndLoadsItsDependency()
    {
        using (var game = new Session(scene: "LoadFromFileExample"))
        {
            game.Do("wait 1");
            Assert.NotNull(game.Find("CubeWall(Clone)/Cube1"));
            Assert.Contains("wallmaterial.unity3d", game.Player.Log);
            Assert.False(game.Logged("Error"));
        }
    }

    [Fact]
    public void AnouncementTextReadsPersistentThenStreamingElseLogsError()
    {
        using (var game = new Session(scene: "Test"))
        {
            string app = Path.Combine(game.Player.AppDir, "assets");
            // The persistent version.txt holds "announcement", 12 characters, so a logged 12 (and
            // not the length of the assets copy) shows the persistent file was read first;
            // maps.unity3d.gzip exists only under assets, and none.txt exists in neither folder.
            File.WriteAllText(Path.Combine(game.Player.PersistentDir, "version.txt"), "announcement");
            var test = game.Get<Test>("Test");
            foreach (string name in new[] { "version.txt", "maps.unity3d.gzip", "none.txt" })
            {
                test.StartCoroutine(Tools.LoadAnouncementText(name));
            }
            game.Do("wait 0.1");
            Assert.Contains("12", game.Player.Log);
            Assert.DoesNotContain(new FileInfo(Path.Combine(app, "version.txt")).Length.ToString(), game.Player.Log);
            Assert.Contains(new FileInfo(Path.Combine(app, "maps.unity3d.gzip")).Length.ToString(), game.Player.Log);
            // This is the error line for none.txt, which neither folder has.
            Assert.True(game.Logged("Error: 下载当前表出错"));
        }
    }
}
