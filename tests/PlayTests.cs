/*
 * Plays the puzzle through Session's scripted clicks, drags and waits, then checks the scene tree,
 * the sounds, the placed count and the saved pass record. In mode A, list tiles are dropped onto
 * their cells. In mode B, rule tiles are swapped until the picture is whole. Play, Enter and Back
 * move between screens. Drag turns canvas-local points into the screen points the Session expects.
 * Cell, At, Swap and Solve map tile positions onto the four cells in C, so every step can be
 * checked by cell index rather than by raw coordinates.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// UI and Map end in a slash so child names can be appended directly; Blocks does not, so
    /// callers add "/" before any child.
    /// </summary>
    const string UI = "Canvas/_UIParent/", Map = "Canvas/_mapCompleteParent/", Blocks = "Canvas/_blocksPanel";

    // Level 0's board cells (local to the canvas) clockwise from the top left, so list neighbours are board neighbours
    static readonly Vector2[] C = { new Vector2(55, 150), new Vector2(355, 150), new Vector2(355, -150), new Vector2(55, -150) };

    /// <summary>
    /// Waits 6 s for the splash to give way to the start screen, then opens level 0 in the given
    /// mode; the caller owns and disposes the returned Session.
    /// </summary>
    static Session Play(string mode)
    {
        var g = new Session();
        g.Do("wait 6", "click " + UI + "UIStart/BtnStart");
        Enter(g, mode);
        return g;
    }

    static void Enter(Session g, string mode, int level = 0)
    {
        // The mode is the suffix of the mode button's name, "A" or "B", and the level picks the
        // Level_<level> entry on the select screen.
        g.Do("click " + UI + "UISelect/Scroll/Viewport/Content/LevelShowPanel/Level_" + level, "click " + UI + "UIEnter/BtnModel" + mode);
    }

    /// <summary>
    /// Builds the slash-joined path from the scene root down to t, the same form that Find and the
    /// drag command take.
    /// </summary>
    static string P(Transform t) { return t.parent == null ? t.name : P(t.parent) + "/" + t.name; }

    static void Drag(Session g, Component c, Vector2 to, string wait)
    {
        // Adds (640, 360) and truncates to int, so canvas-local C[0] (55, 150) becomes screen
        // point (695, 510); then waits the given number of seconds for the tile's animation.
        g.Do("drag " + P(c.transform) + " " + (int)(to.x + 640) + " " + (int)(to.y + 360), "wait " + wait);
    }

    /// <summary>
    /// Reads the clip currently set on the second AudioSource of Sound, which the tests use as the
    /// last sound effect played.
    /// </summary>
    static string Fx { get { return Sound.Instance.GetComponents<AudioSource>()[1].clip.name; } }

    static int Placed { get { return GameManager.Instance.PlacedNmber; } }

    /// <summary>
    /// Parses the stored JSON on every read, so each use sees the latest save.
    /// </summary>
    static PassLevelData Pass { get { return JsonUtility.FromJson<PassLevelData>(PlayerPrefs.GetString(GameManager.PassLevelKey)); } }

    static BlockScrollItem[] Tiles(Session g) { return g.Find(Blocks).GetComponentsInChildren<BlockScrollItem>(); }

    /// <summary>
    /// Placed tiles stay under the blocks panel and still show up in Tiles, so they are skipped by
    /// IsPlaced; up to count tiles are each dropped on their own MapPosition, with 1.2 s left for
    /// the snap.
    /// </summary>
    static void PlaceAll(Session g, int count = 4)
    {
        foreach (var t in Tiles(g).Where(t => !t._data.IsPlaced).Take(count))
        {
            Drag(g, t, t._data.MapPosition, "1.2");
        }
    }

    static BlockRuleItem[] Rule(Session g) { return g.Find(Blocks).GetComponentsInChildren<BlockRuleItem>(); }

    /// <summary>
    /// Returns the index in C within one unit of p, or -1 when p is on no cell, which absorbs float
    /// rounding in positions.
    /// </summary>
    static int Cell(Vector2 p) { return Array.FindIndex(C, c => Vector2.Distance(c, p) < 1); }

    /// <summary>
    /// OldPosition holds the cell the tile occupies now; First throws if no tile is there.
    /// </summary>
    static BlockRuleItem At(Session g, int cell) { return Rule(g).First(t => Cell(t.data.OldPosition) == cell); }

    // Drags the tile on cell a onto cell b (or a2 onto b2 when that swap would finish the picture) and checks the swap
    static void Swap(Session g, int a, int b, int a2, int b2)
    {
        // Maps every tile's current cell through the swap of a and b, and checks whether each
        // would then sit on its MapPosition; only when all would does the other pair get used.
        if (Rule(g).All(t => { int c = Cell(t.data.OldPosition); return (c == a ? b : c == b ? a : c) == Cell(t.data.MapPosition); }))
        {
            a = a2;
            b = b2;
        }
        BlockRuleItem m = At(g, a), n = At(g, b);
        Drag(g, m, C[b], "0.4");
        // Both local positions are checked, so a tile that moved while its neighbour stayed put
        // fails the test.
        Assert.Equal(b, Cell(m.transform.localPosition));
        Assert.Equal(a, Cell(n.transform.localPosition));
    }

    static void Solve(Session g)
    {
        // Passing the same pair twice as the alternative forces the swap, even when it finishes
        // the picture.
        Swap(g, 0, 1, 3, 2);
        // Cells are fixed in order 0, 1, 2, and cell 3 is then right by elimination. The tile that
        // belongs on cell c is always found at some k ≥ c, so moving it from k to k-1 never
        // disturbs a cell already fixed. Because C runs clockwise, k and k-1 are board neighbours.
        // Rule is re-read on every step because the tiles move.
        for (int c = 0; c < 3; c++)
        {
            for (int k; (k = Cell(Rule(g).First(t => Cell(t.data.MapPosition) == c).data.OldPosition)) != c;)
            {
                Swap(g, k, k - 1, k, k - 1);
            }
        }
    }

    // Right after the last piece: the whole picture at full alpha, the effect with Perfect for 4 s, then UINext
    static void Won(Session g)
    {
        var map = g.Find(Map + "UIMap").GetComponent<Image>();
        // The blocks panel is already gone when the last piece lands.
        Assert.Null(g.Find(Blocks));
        Assert.NotNull(g.Find(UI + "GameWinEffect(Clone)"));
        Assert.Equal("Perfect", Fx);
        // At 3.5 s the map is opaque but UINext is not yet shown; by 4 s the effect is gone and
        // UINext appears.
        g.Do("wait 3.5");
        Assert.Equal(1f, map.color.a);
        Assert.Null(g.Find(UI + "UINext"));
        g.Do("wait 0.5");
        Assert.Null(g.Find(UI + "GameWinEffect(Clone)"));
        Assert.NotNull(g.Find(UI + "UINext/BtnNext"));
    }

    static void Back(Session g)
    {
        // Leaving needs the Sure button in the warning dialog as well as Back.
        g.Do("click " + UI + "UIBack/BtnBack", "click " + UI + "UIWarming/Content/BtnSure");
    }

    [Fact]
    public void BoardShowsFadingMapSplitLinesAndBack()
    {
        using (var g = Play("A"))
        {
            var map = g.Find(Map + "UIMap");
            Assert.Equal(new Vector3(205, 0, 1), map.transform.localPosition);
            Assert.NotNull(g.Find(UI + "UIBack/BtnBack"));
            // The split lines do not exist 0.4 s in, but do by 0.6 s.
            g.Do("wait 0.4");
            Assert.Null(g.Find(Map + "_spliLineParent"));
            g.Do("wait 0.2");
            var lines = g.Find(Map + "_spliLineParent").transform.Cast<Transform>().Select(l => l.GetComponent<RectTransform>().sizeDelta);
            // Three horizontal 600×2 and three vertical 2×600 lines are expected.
            Assert.Equal(3, lines.Count(s => s == new Vector2(600, 2)));
            Assert.Equal(3, lines.Count(s => s == new Vector2(2, 600)));
            float alpha = map.GetComponent<Image>().color.a;
            g.Do("wait 1");
            // Over one second the map's alpha must drop by at least 0.05, but stay at or above
            // 0.15.
            Assert.InRange(map.GetComponent<Image>().color.a, 0.15f, alpha - 0.05f);
            // Exactly one tween under this id is still alive to be killed.
            Assert.Equal(1, DOTween.Kill(123456));
        }
    }

    [Fact]
    public void ScrollTileSnapsOntoItsCellAndMissesGoAsOnEndDragSays()
    {
        using (var g = Play("A"))
        {
            var list = g.Find(Blocks + "/ScrollBlocks(Clone)/Viewport/Content").transform;
            var b = Enumerable.Range(0, 4).Select(i => list.Find("Block_" + i).GetComponent<BlockScrollItem>()).ToArray();
            Drag(g, b[0], b[0]._data.MapPosition, "1.2");
            Assert.Equal(b[0]._data.MapPosition, b[0].transform.localPosition);
            Assert.Equal(Blocks, P(b[0].transform.parent));
            // A correct drop is reparented to the blocks panel, keeps its map position and plays
            // PlaceCorrect.
            Assert.Equal("PlaceCorrect", Fx);
            Assert.Equal(1, Placed);
            // The three tiles left in the list close up to the slots at y -80, -280 and -480,
            // which are 200 apart.
            Assert.Equal(new float[] { -80, -280, -480 }, b.Skip(1).Select(t => t.transform.localPosition.y));
            // on the board, off its cell: back to its slot
            Drag(g, b[1], b[2]._data.MapPosition, "0.4");
            Assert.Equal(list, b[1].transform.parent);
            Assert.Equal(new Vector3(0, -80), b[1].transform.localPosition);
            Assert.Equal("GoBack", Fx);
            // IsRight and IsOutOfBorder read the position in the list (under its new parent), whose origin is at canvas (-450, 360)
            Drag(g, b[2], new Vector2(-700, -100), "0");
            Assert.Equal(new Vector3(0, -280), b[2].transform.localPosition);
            Drag(g, b[3], new Vector2(-700, 100), "0.4");
            // This drop is left where it was let go: its world position is the drag's screen
            // point, (-700 + 640, 100 + 360). It also stays in the list, which still has three
            // children.
            Assert.Equal(new Vector3(-60, 460), b[3].transform.position);
            Assert.Equal(1, Placed);
            Assert.Equal(3, list.childCount);
        }
    }

    [Fact]
    public void RuleTilesFillTheBoardAndSwapWithTheirNeighbourThatWay()
    {
        using (var g = Play("B"))
        {
            Assert.NotNull(g.Find(Map + "UIMap/ImgRefMap"));
            // Each of the four cells holds exactly one rule tile when the board opens.
            Assert.Equal(Enumerable.Range(0, 4), Rule(g).Select(t => Cell(t.transform.localPosition)).OrderBy(c => c));
            g.Do("wait 1");
            // After a 1 s delay, the tips show imgTip1 to imgTip4 one at a time, each for
            // CHANNGETIME; the loop's step clause does the waiting, and UITip is removed after the
            // fourth.
            for (int k = 1; k < 5; k++, g.Do("wait " + UITip.CHANNGETIME))
            {
                Assert.NotNull(g.Find(UI + "UITip/imgTip" + k));
                Assert.Null(g.Find(UI + "UITip/imgTip" + (k + 1)));
            }
            Assert.Null(g.Find(UI + "UITip"));
            // These swaps try right, left, down and up neighbours, each with a fallback pair in
            // case the swap would finish the picture.
            Swap(g, 0, 1, 3, 2);
            Swap(g, 1, 0, 2, 3);
            Swap(g, 0, 3, 1, 2);
            Swap(g, 3, 0, 2, 1);
            var all = Rule(g);
            var cells = all.Select(t => Cell(t.transform.localPosition)).ToArray();
            // 45 degrees, halfway to the next cell; then up off the board
            foreach (var to in new[] { new Vector2(205, 0), new Vector2(55, 350) })
            {
                // Neither drop may move any tile from its cell.
                Drag(g, At(g, 0), to, "0.4");
                Assert.Equal(cells, all.Select(t => Cell(t.transform.localPosition)));
            }
        }
    }

    [Fact]
    public void WinsStoreProgressUnlockLevel2AndUINextRestartsOrGoesBackToSelect()
    {
        using (var g = new Session())
        {
            // BtnRight is clicked before the first level is entered; the select scroll is later
            // expected back at index 0.
            g.Do("wait 6", "click " + UI + "UIStart/BtnStart", "click " + UI + "UISelect/BtnRight");
            Enter(g, "A");
            PlaceAll(g);
            Won(g);
            // Winning mode A on level 0 sets only APass and keeps LevelId 0.
            Assert.True(Pass.APass && !Pass.BPass && Pass.LevelId == 0);
            g.Do("click " + UI + "UINext/BtnRestart");
            Assert.Null(g.Find(UI + "UINext"));
            // Restart puts all four tiles back in the list and resets the placed count.
            Assert.Equal(4, g.Find(Blocks + "/ScrollBlocks(Clone)/Viewport/Content").transform.childCount);
            Assert.Equal(0, Placed);
            PlaceAll(g);
            g.Do("wait 4", "click " + UI + "UINext/BtnNext");
            Assert.Null(g.Find(Map + "UIMap"));
            Assert.Null(g.Find(UI + "UIBack"));
            Assert.Equal(0, g.Get<ScrollPage>(UI + "UISelect/Scroll").Index);
            Enter(g, "B");
            Solve(g);
            g.Do("wait 0.2");
            // 0.2 s after the last swap, every rule tile is disabled and fully opaque.
            Assert.All(Rule(g), t => Assert.True(!t.enabled && t.GetComponent<Image>().color.a > 0.99f));
            Assert.Equal("PlaceCorrect", Fx);
            g.Do("wait 0.9");
            Won(g);
            // Winning mode B advances LevelId to 1 and clears both pass flags.
            Assert.True(!Pass.APass && !Pass.BPass && Pass.LevelId == 1);
            g.Do("click " + UI + "UINext/BtnNext", "wait 0.1");
            string level = UI + "UISelect/Scroll/Viewport/Content/LevelShowPanel/Level_";
            // Level 1 now shows as unlocked, while level 2 still shows the lock sprite.
            Assert.Equal("Level", g.Get<Image>(level + 1).sprite.name);
            Assert.Equal("Lock", g.Get<Image>(level + 2).sprite.name);
            Enter(g, "B");
            // Re-entering mode B leaves a single UITip component rather than stacking another.
            Assert.Single(g.Find(UI + "UITip").GetComponents<UITip>());
            Back(g);
            Enter(g, "B", 1);
            Solve(g);
            g.Do("wait 6");
            // Winning mode B on level 1 sets BPass without moving LevelId past 1.
            Assert.True(!Pass.APass && Pass.BPass && Pass.LevelId == 1);
        }
    }

    [Fact]
    public void BackAsksThenLeavesAndALevelLeftPartWayNeedsAllItsTiles()
    {
        using (var g = Play("B"))
        {
            // Cancel closes the dialog and keeps the board.
            g.Do("click " + UI + "UIBack/BtnBack", "click " + UI + "UIWarming/Content/BtnCancel");
            Assert.Null(g.Find(UI + "UIWarming"));
            Assert.NotNull(g.Find(Blocks));
            Sprite tile = Rule(g)[0].GetComponent<Image>().sprite;
            Back(g);
            Assert.True(tile == null && tile.texture == null);
            Assert.Null(g.Find(UI + "UIWarming"));
            Assert.Null(g.Find(Map + "UIMap"));
            Assert.Null(g.Find(Blocks));
            Assert.Null(g.Find(UI + "UITip"));
            // Leaving also drops the UITip entry from the UI manager's dictionary.
            Assert.False(UIManager.Instance.UIDic.ContainsKey("UITip"));
            Assert.NotNull(g.Find(UI + "UISelect"));
            Enter(g, "A");
            // One tile placed before leaving does not carry over: after re-entering, three more
            // still leave the panel open, and only the fourth finishes the level.
            PlaceAll(g, 1);
            Back(g);
            Enter(g, "A");
            PlaceAll(g, 3);
            Assert.NotNull(g.Find(Blocks));
            PlaceAll(g);
            g.Do("wait 4");
            Assert.NotNull(g.Find(UI + "UINext"));
            // Back from the win screen removes UINext.
            Back(g);
            Assert.Null(g.Find(UI + "UINext"));
        }
    }

    [Fact]
    public void BlockAnyItemSnapsOntoItsCellElseGoesBackOrResets()
    {
        using (var g = Play("A"))
        {
            // A BlockAnyItem is built by hand from the BlockItem prefab at canvas (-500, 0), with
            // its map cell set to C[0].
            var go = UnityEngine.Object.Instantiate(ResourceManager.Instance.LoadGameObject("Prefabs/BlockItem"), g.Find("Canvas").transform);
            go.transform.localPosition = new Vector3(-500, 0);
            var a = go.AddComponent<BlockAnyItem>();
            a._data.MapPosition = C[0];
            a._data.NewSize = new Vector2(300, 300);
            a._data.OldSize = new Vector2(195, 160);
            // Dropped on the wrong cell, it returns to (-500, 0) and plays GoBack.
            Drag(g, a, C[2], "0.4");
            Assert.Equal(new Vector3(-500, 0), go.transform.localPosition);
            Assert.Equal("GoBack", Fx);
            // left of the list edge, within half a tile of the top: out of the border
            Drag(g, a, new Vector2(-540, 300), "0");
            Assert.Equal(new Vector3(-500, 0), go.transform.localPosition);
            // Dropped on C[0], it is reparented to UIMap; its world position (695, 510) is C[0]
            // plus (640, 360).
            Drag(g, a, C[0], "1.2");
            Assert.Equal(Map + "UIMap", P(go.transform.parent));
            Assert.Equal(new Vector3(695, 510), go.transform.position);
            Assert.Equal(1, Placed);
        }
    }
}
