/*
 * Builds and tears down a sliced-picture puzzle on the UI Canvas whenever the GameManager starts
 * or clears a level. Spawn first places the whole-map prefab, whose RectTransform size becomes
 * MapSize. It then cuts the level texture into RowNumber×ColumnNumber sprites and lays them out by
 * LevelData.State: either a shuffled grid of BlockRuleItem pieces or a shuffled vertical scroll
 * list of BlockScrollItem pieces. Cells, sprites and OrderIds share one index order,
 * r*ColumnNumber+c with the top row first. The public methods query or update these piece lists
 * during play, and Unspawn destroys the created objects and the generated sprites.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 创建并管理地图方块
/// </summary>
[LuaCallCSharp]
[CSharpCallLua]
public class BlockManager : Singleton<BlockManager>
{
    private Transform _mapCompleteParent;
    private GameObject _mapCompletePrefab;
    /// <summary>
    /// Resource path of the whole-map prefab that LoadMap instantiates.
    /// </summary>
    private string _mapCompletePath = "Prefabs/UIMap";

    /// <summary>
    /// Filled by LoadMap from the prefab's sizeDelta; LoadBlocks divides it into cells, so LoadMap
    /// must run first.
    /// </summary>
    private Vector2 MapSize;
    /// <summary>
    /// Local position of the map under the Canvas, and also the centre from which LoadBlocks
    /// measures the grid cells.
    /// </summary>
    private Vector3 MapPosition = new Vector3(205, 0, 1);

    /// <summary>
    /// Size of one scroll-list slot. Each scroll-level load overwrites both values, and HEIGHT
    /// includes a 40-unit gap below each block.
    /// </summary>
    public float WIDTH = 195;
    public float HEIGHT = 200;
    private Transform scrollContent;

    private List<BlockRuleItem> BlockRuleList = new List<BlockRuleItem>();

    /// <summary>
    /// Scroll items keyed by their slot index (0 = top of the list).
    /// </summary>
    private Dictionary<int, BlockScrollItem> BlockScrolliDic = new Dictionary<int, BlockScrollItem>();
    /// <summary>
    /// The same items ordered by slot, top to bottom; RemoveBlockScrollItem shifts positions along
    /// this order.
    /// </summary>
    private List<BlockScrollItem> BlockScrollist = new List<BlockScrollItem>();
    // 切图生成的子块贴图与精灵，不会被自动回收，Unspawn时销毁
    private List<Sprite> BlockSpriteList = new List<Sprite>();

    private void Start()
    {
        // Spawn and Unspawn run only through these GameManager events.
        GameManager.Instance.RegisterStartGameEvent(Spawn);
        GameManager.Instance.RegisterClearGameEvent(Unspawn);
    }

    private void Spawn(LevelData data)
    {
        // LoadMap goes first because it sets MapSize, which LoadBlocks uses for the cell size.
        LoadMap(data);
        LoadBlocks(data);
    }

    public void Unspawn()
    {
        // Looks objects up by the names LoadMap and LoadBlocks gave them, so those names must stay
        // in step.
        Destroy(GameObject.Find("_mapCompleteParent").gameObject);
        Transform canvas = GameObject.Find("Canvas").transform;
        // Every Canvas child named _blocksPanel is destroyed; Destroy is deferred to the end of
        // the frame, so the loop over children is not disturbed.
        foreach (Transform child in canvas)
        {
            if (child.gameObject.name == "_blocksPanel")
            {
                Debug.Log("zzzzzzzzzzzzz");
                Destroy(child.gameObject);
            }
        }

        // Emptied so the next level's pieces do not mix with the old ones.
        BlockRuleList.Clear();
        BlockScrolliDic.Clear();

        foreach (Sprite sprite in BlockSpriteList)
        {
            Destroy(sprite.texture);
            Destroy(sprite);
        }
        BlockSpriteList.Clear();
    }

    /// <summary>
    /// 加载地图Prefab
    /// </summary>
    /// <param name="data"></param>
    private void LoadMap(LevelData data)
    {
        // Empty holder under the Canvas for the map; Unspawn finds it by this name.
        GameObject gameObject = new GameObject("_mapCompleteParent");

        _mapCompleteParent = gameObject.transform;
        // Setting parent this way keeps the world transform, so scale and position are reset to
        // local defaults right after.
        _mapCompleteParent.transform.parent = GameObject.Find("Canvas").transform;

        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;

        _mapCompletePrefab = ResourceManager.Instance.LoadGameObject(_mapCompletePath);

        GameObject go = Instantiate(_mapCompletePrefab, _mapCompleteParent);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = MapPosition;
        go.name = "UIMap";
        // The prefab's own rect size defines the puzzle area that blocks are cut and placed
        // against.
        MapSize = go.GetComponent<RectTransform>().sizeDelta;

        UIMap uiMap = go.AddComponent<UIMap>();

        Debug.Log(data.State);
        uiMap.InitMap(data);
        // Draws the grid lines over the map asynchronously, using the same position, size and
        // row/column counts as the blocks.
        StartCoroutine(uiMap.DrawSplitLine(MapPosition, MapSize.x, MapSize.y, data.RowNumber, data.ColumnNumber));

        bool isLoadPanel;
        bool isOpenPanel;

        // UIBack is added only when LoadUI reports isLoadPanel as false.
        GameObject prefab = UIManager.Instance.LoadUI("UIBack", out isLoadPanel, out isOpenPanel);

        if (!isLoadPanel)
        {
            prefab.AddComponent<UIBack>();
        }
    }

    /// <summary>
    /// 加载地图子块
    /// </summary>
    /// <param name="data"></param>
    private void LoadBlocks(LevelData data)
    {
        GameObject blockPrefab = ResourceManager.Instance.LoadGameObject("Prefabs/BlockItem");
        Debug.Log("data.State:  " +data.State);
        // Cell size in UI units. For example, a 600×400 map with 3 columns and 2 rows gives
        // 200×200 cells.
        float stepx = MapSize.x / data.ColumnNumber;
        float stepy = MapSize.y / data.RowNumber;
        Vector2 NewSize = new Vector2(stepx, stepy);
        GameObject PuzzleRoot = new GameObject();
        PuzzleRoot.name = "_blocksPanel";
        PuzzleRoot.transform.parent = GameObject.Find("Canvas").transform;
        PuzzleRoot.transform.localPosition = Vector3.zero;
        PuzzleRoot.transform.localScale = Vector3.one;

        // Centre of the top-left cell. With the 600×400 map above and MapPosition (205,0,1), this
        // is (205-300+100, 200-100, 2) = (5,100,2).
        Vector3 pos = MapPosition + new Vector3(-MapSize.x / 2 + stepx / 2, (MapSize.y / 2 - stepy / 2), 1);

        List<Vector3> posList = new List<Vector3>();
        // Cells are stored row by row, left to right, moving down, so cell index = r*ColumnNumber
        // + c.
        for (int r = 0; r < data.RowNumber; r++)
        {
            for (int c = 0; c < data.ColumnNumber; c++)
            {
                Vector3 vector = pos + new Vector3(c * stepx, -r * stepy);
                posList.Add(vector);
            }
        }

        // Sprites come back in the same top-row-first order as posList, so spriteList[i] belongs
        // in cell posList[i].
        List<Sprite> spriteList = GetBlocksFromLevelData(data);
        BlockSpriteList.AddRange(spriteList);

        //方块矩阵移动与交换
        if (data.State == BlockState.Rule)
        {
            // A random permutation of 0..TotalCount-1: piece i starts in cell inverserNumbers[i].
            List<int> inverserNumbers = RandomSomeNumbers(data.TotalCount);
            for (int i = 0; i < data.TotalCount; i++)
            {
                GameObject blockObj = Instantiate(blockPrefab);
                blockObj.transform.parent = PuzzleRoot.transform;
                blockObj.name = "Block_" + i;
                blockObj.transform.localScale = Vector3.one;
                Vector3 vector = posList[inverserNumbers[i]];
                blockObj.transform.localPosition = vector;

                Image image = blockObj.GetComponent<Image>();
                // Semi-transparent until placed; JudgeBlockRuleList raises the alpha to 1 when the
                // piece is placed.
                image.sprite = spriteList[i];
                image.DOFade(0.8f, 0.1f);
                image.SetNativeSize();

                BlockRuleItem item = blockObj.AddComponent<BlockRuleItem>();
                item.data = new BlockData();
                item.data.OrderId = i;
                item.data.OldPosition = vector;
                // OldPosition is the cell the piece currently occupies and MapPosition is its
                // correct cell; CanPlace compares pieces by OldPosition.
                item.data.MapPosition = posList[i];

                BlockRuleList.Add(item);
            }
        }
        else if (data.State == BlockState.Scroll)
        {
            BlockScrolliDic.Clear();
            BlockScrollist.Clear();
            // From LevelID 10 on, slots take the cell size plus a 40-unit gap; earlier levels use
            // a fixed 195×200 slot.
            if (data.LevelID >= 10)
            {
                WIDTH = stepx;
                HEIGHT = stepy + 40;
            }
            else
            {
                WIDTH = 195;
                HEIGHT = 200;
            }

            GameObject prefab = ResourceManager.Instance.LoadGameObject("Prefabs/ScrollBlocks");
            GameObject go = Instantiate(prefab, PuzzleRoot.transform,false);
            scrollContent = go.transform.Find("Viewport/Content");
            // Content height fits TotalCount slots without the trailing gap, e.g. 5 slots of 200
            // give 960.
            scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(
                WIDTH, data.TotalCount * (HEIGHT) - 40);
            // Centre of slot 0. With HEIGHT 200 this is y = -80, and slot k sits at -80 - 200k.
            Vector3 vector = new Vector3(0, -HEIGHT / 2 + 20);

            Debug.Log(vector);

            //挨个实例化，并随机放置到不同位置
            List<int> inverserNumbers = RandomSomeNumbers(data.TotalCount);
            for (int i = 0; i < data.TotalCount; i++)
            {
                GameObject blockObj = Instantiate(blockPrefab);
                blockObj.transform.SetParent(scrollContent);
                blockObj.name = "Block_" + inverserNumbers[i];
                blockObj.transform.localScale = Vector3.one;
                // Piece i goes into slot inverserNumbers[i], so the list order is shuffled against
                // the picture order.
                Vector3 vector2 = vector + new Vector3(0, -HEIGHT * inverserNumbers[i]);
                blockObj.transform.localPosition = vector2;

                Image image = blockObj.GetComponent<Image>();
                image.sprite = spriteList[i];
                // The block is drawn 40 units shorter than its slot, which leaves the gap between
                // neighbours.
                blockObj.GetComponent<RectTransform>().sizeDelta = new Vector2(WIDTH, HEIGHT - 40);

                BlockScrollItem item = blockObj.AddComponent<BlockScrollItem>();
                item._data.OrderId = i;
                item._data.MapPosition = posList[i];
                item._data.NewSize = NewSize;
                item._data.State = data.State;
                item._data.OldPosition = vector2;

                // The keys are a permutation of 0..TotalCount-1, so each slot index appears
                // exactly once.
                BlockScrolliDic.Add(inverserNumbers[i], item);
            }

            // Reads the slots in order 0..Count-1, turning the map into a top-to-bottom list.
            for(int i = 0; i < BlockScrolliDic.Count; i++)
            {
                BlockScrollist.Add(BlockScrolliDic[i]);
            }
        }
        else
        {
            Debug.LogError("Error State Info");
        }
    }

    public void RemoveBlockScrollItem(BlockScrollItem item)
    {
        // Index of the removed item in slot order; stays 0 if the item is not found.
        int i = 0;
        int originalCount = BlockScrollist.Count;

        for (int j = 0; j < originalCount; j++)
        {
            if (BlockScrollist[j] == item)
            {
                i = j;
                break;
            }
        }

        // Shrinks the content by one slot, using the same count*HEIGHT-40 formula as LoadBlocks.
        scrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(WIDTH, HEIGHT * (originalCount - 1) - 40);

        // Walks upward from the bottom so each later item takes its predecessor's slot before that
        // slot is overwritten. For example, removing B from [A,B,C] gives C the old position of B.
        for (int j = originalCount-1; j > i; j--)
        {
            BlockScrollist[j]._data.OldPosition = BlockScrollist[j - 1]._data.OldPosition;
        }

        // Removal happens after the shift, because the loop above needs the original indices.
        BlockScrollist.Remove(item);

        // Animates every remaining item to its possibly new slot over 0.5 s.
        for (int j = 0; j < BlockScrollist.Count; j++)
        {
            BlockScrollist[j].transform.DOLocalMove(BlockScrollist[j]._data.OldPosition, 0.5f);
        }

    }

    public void ClearMask()
    {
        // Toggles the Mask on the viewport (the content's parent); while it is disabled, the
        // content is not clipped to the viewport.
        scrollContent.parent.GetComponent<Mask>().enabled = false;
    }

    public void ReMask()
    {
        scrollContent.parent.GetComponent<Mask>().enabled = true;
    }

    /// <summary>
    /// 显示图片
    /// </summary>
    public void ShowCompleteMap()
    {
        // Removes all pieces so that only the full map image stays visible.
        Destroy(GameObject.Find("Canvas").transform.Find("_blocksPanel").gameObject);
        Transform child = GameObject.Find("Canvas").transform.Find("_mapCompleteParent/UIMap");
        LevelData data = GameManager.Instance.CurrentLevelData;
        Image image = child.GetComponent<Image>();

        if (data.State==BlockState.Rule)
        {
            // Only rule levels reload the full picture into the map Image.
            StartCoroutine( ResourceManager.Instance.LoadSprite(data.MapPath, image));
        }

        child.GetComponent<UIMap>().enabled = false;
        // Stops any DOTween tweens registered under this id.
        DOTween.Kill(123456);

        // Forces the map fully opaque while keeping its RGB.
        Color originalColor = image.color;
        Color newColor = new Color(originalColor.r, originalColor.g,originalColor.b, 1f);

        image.color = newColor;

    }

    //获取关卡子块列表
    public List<Sprite> GetBlocksFromLevelData(LevelData data)
    {
        List<Sprite> spriteList = new List<Sprite>();

        // The texture is read pixel by pixel in SplitMap, so it must be CPU-readable.
        Texture2D texture2D = ResourceManager.Instance.LoadTexture2D(data.MapPath);
        int row = data.RowNumber;
        int col = data.ColumnNumber;
        List<Texture2D> list = SplitMap(texture2D, row, col);

        for (int i = 0; i < list.Count; i++)
        {
            Texture2D texture = list[i];
            // Each sprite covers its whole piece texture with a centred pivot; the sprites and
            // textures are destroyed in Unspawn.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            spriteList.Add(sprite);
        }
        return spriteList;
    }

    private List<Texture2D> SplitMap(Texture2D mapTexture, int rowCount, int colCount)
    {
        int mapWidth = mapTexture.width;
        int mapHeight = mapTexture.height;

        //每块子地图的宽高
        int subWidth = mapWidth / colCount;
        // Integer division: leftover pixels are dropped, e.g. a 1000-pixel width in 3 columns
        // gives 333-pixel pieces, and column 999 is unused.
        int subHeitht = mapHeight / rowCount;

        //定义一个二维数组存储每块地图
        Texture2D[,] texture2Ds = new Texture2D[rowCount, colCount];
        //定义一个一维数据存储切片的texture，主要用于第一个切片的索引与切片的排序一致

        List<Texture2D> textures = new List<Texture2D>();
        //以子地图的宽高为大小，创建贴图
        for (int i = 0; i < colCount; i++)
        {
            for (int j = 0; j < rowCount; j++)
            {
                //取母地图的坐标
                int x = i * subWidth;
                // Texture coordinates start at the bottom-left, so j = 0 is the bottom row of the
                // picture.
                int y = j * subHeitht;
                //创建子地图
                Texture2D texture = new Texture2D(subWidth, subHeitht);
                //取地图上局部像素点顔色, 像素集合中取素材
                for (int height = y; height < y + subHeitht; height++)
                {
                    for (int width = x; width < x + subWidth; width++)
                    {
                        // Copies pixels one at a time into the piece's own origin; Apply then
                        // uploads them.
                        texture.SetPixel(width - x, height - y, mapTexture.GetPixel(width, height));
                    }
                }
                texture.Apply();
                // Stored as [row, column] with row 0 at the bottom.
                texture2Ds[j, i] = texture;
            }
        }

        // Reads rows from the highest index down, so the top picture row comes first, matching
        // posList in LoadBlocks.
        for (int i = texture2Ds.GetLength(0) - 1; i >= 0; i--)
        {
            for (int j = 0; j < texture2Ds.GetLength(1); j++)
            {
                textures.Add(texture2Ds[i, j]);
            }

        }


        return textures;
    }

    //判断动态组装是否完成
    public bool JudgeBlockRuleList()
    {
        // Each call refreshes every piece: placed pieces go fully opaque and run FinishEffect
        // again, unplaced ones return to 0.8 alpha.
        for (int i = 0; i < BlockRuleList.Count; i++)
        {
            BlockRuleItem item = BlockRuleList[i];
            Image image = item.GetComponent<Image>();
            if (item.IsPlaced == true)
            {
                image.DOFade(1f, 0.1f);
                item.FinishEffect();
            }
            else
            {
                image.DOFade(0.8f, 0.1f);
            }
        }

        // True only when every piece is placed; an empty list also yields true.
        bool finish = true;
        for (int i = 0; i < BlockRuleList.Count; i++)
        {
            if (BlockRuleList[i].IsPlaced == false)
            {
                finish = false;
                break;
            }
        }

        return finish;

    }

    ///规则子块是否能被放置到其他子块中
    public BlockRuleItem CanPlace(BlockRuleItem item, MoveDirection dir)
    {
        // The dragged piece's size sets every distance threshold below.
        Vector2 sizeDelta = item.GetComponent<RectTransform>().sizeDelta;
        BlockRuleItem target = null;

        List<BlockRuleItem> placedItems = new List<BlockRuleItem>();
        for (int i = 0; i < BlockRuleList.Count; i++)
        {
            // First collects pieces whose cell lies within size/1.2 of where the dragged piece is
            // now; the OR keeps the larger of the two thresholds.
            float distance = Vector3.Distance(BlockRuleList[i].data.OldPosition, item.transform.localPosition);
            if (distance < sizeDelta.x/1.2f || distance < sizeDelta.y/1.2f)
            {
                placedItems.Add(BlockRuleList[i]);
            }
        }
        // The dragged piece can match its own cell, so it is dropped from the candidates.
        if (placedItems.Contains(item))
        {
            placedItems.Remove(item);
        }

        for (int i = 0; i < placedItems.Count; i++)
        {
            // Discards candidates whose cell is a diagonal or farther from the dragged piece's
            // cell. For 200×200 pieces the cut-off is about 282.8-1, so an adjacent cell at 200
            // stays.
            if (Vector3.Distance(item.data.OldPosition, placedItems[i].data.OldPosition) >= 
                Mathf.Sqrt(sizeDelta.x* sizeDelta.x + sizeDelta.y* sizeDelta.y) - 1 )
            {
                placedItems.Remove(placedItems[i]);
            }
        }



        // Vertical moves accept a neighbour up to one piece height (+1) away, and other moves up
        // to one width (+1); the first match wins.
        if (dir == MoveDirection.Up || dir == MoveDirection.Down)
        {
            for (int i = 0; i < placedItems.Count; i++)
            {
                float distance = Vector3.Distance(item.data.OldPosition, placedItems[i].data.OldPosition);
                if (distance <= sizeDelta.y+1)
                {
                    target = placedItems[i];
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < placedItems.Count; i++)
            {
                float distance = Vector3.Distance(item.data.OldPosition, placedItems[i].data.OldPosition);
                if (distance <= sizeDelta.x+1)
                {
                    target = placedItems[i];
                    break;
                }
            }
        }

        // Null when no neighbouring cell qualifies.
        return target;
    }

    public List<int> RandomSomeNumbers(int count)
    {
        // Builds a random permutation of 0..count-1 by drawing values and keeping only new ones.
        List<int> inverserNumbers = new List<int>();

        while (true)
        {
            // The draws get slower as the list fills, since more of them repeat values already
            // taken.
            int rdmInverse = UnityEngine.Random.Range(0, count);
            if (!inverserNumbers.Contains(rdmInverse))
            {
                inverserNumbers.Add(rdmInverse);
            }
            if (inverserNumbers.Count >= count)
            {
                break;
            }
        }

        return inverserNumbers;
    }
}
