/*
 * Drives the puzzle map image: an endless slow fade on its Image, sprite loading by path,
 * per-state setup of the reference image and tip, and a grid of split lines drawn over the
 * completed map. InitMap is the per-level entry point. It starts the map sprite load, and for Rule
 * levels it calls SetRefMap, which blanks the main image and loads the same picture into the
 * ImgRefMap child instead. DrawSplitLine is a coroutine started separately, and each run builds a
 * fresh line container under Canvas/_mapCompleteParent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIMap : MonoBehaviour
{
    private string LineImagePath = "Prefabs/UISplitLine";

    private void Start()
    {
        // Fades alpha toward 0.15 over 10 seconds and back forever (Yoyo, -1 loops); the id 123456
        // lets DOTween find this tween by that id.
        GetComponent<Image>().DOFade(.15f, 10).SetEase(Ease.Linear).SetLoops(-1,LoopType.Yoyo).id = 123456;
    }

    /// <summary>
    /// 地图图片地址
    /// </summary>
    public string MapPath
    {
        // Write-only: assigning a path starts an asynchronous load into this object's Image, run
        // as a coroutine on this component.
        set { StartCoroutine(ResourceManager.Instance.LoadSprite(value, GetComponent<Image>())); }
    }

    /// <summary>
    /// 初始化地图拼图UI
    /// </summary>
    /// <param name="data"></param>
    public void InitMap(LevelData data)
    {
        MapPath = data.MapPath;
        // ImgRefMap is hidden on every call so that only Rule levels show it; states other than
        // Rule and Scroll leave imgTip as it was.
        transform.Find("ImgRefMap").gameObject.SetActive(false);
        if (data.State == BlockState.Rule)
        {
            SetRefMap(data);
        }
        else if (data.State == BlockState.Scroll)
        {
            transform.Find("imgTip").gameObject.SetActive(false);
        }
    }

    //画分割线
    public IEnumerator DrawSplitLine(Vector3 MapPosition, float MapWidth, float MapHeight, int RowNumber, int ColumnNumber)
    {
        yield return new WaitForSeconds(.5f);
        // Top-left corner of the map, worked out from its centre and size.
        Vector3 StartPos = new Vector3(MapPosition.x - MapWidth / 2, MapPosition.y + MapHeight / 2, 1);
        GameObject parent = new GameObject("_spliLineParent");
        parent.AddComponent<RectTransform>();
        Transform trans = GameObject.Find("Canvas").transform.Find("_mapCompleteParent").transform;
        Debug.Log(trans);
        parent.transform.SetParent(trans);
        Debug.Log(parent.transform.parent);
        // uGUI draws the first sibling first, so the lines render behind the other children of
        // _mapCompleteParent.
        parent.transform.SetAsFirstSibling();
        parent.transform.localScale = Vector3.one;
        parent.transform.localPosition = Vector3.zero;
        Debug.Log("DrawSplitLine    33333333333333");
        GameObject line = ResourceManager.Instance.LoadGameObject(LineImagePath);
        for (int i = 0; i < RowNumber + 1; i++)
        {
            // Horizontal lines are centred on the map. Example: centre (0,0), size 600x400 and 4
            // rows give a start of (-300,200), so RowNumber+1 = 5 lines at y 200, 100, 0, -100 and
            // -200, each 600 wide and 2 high.
            Vector3 pos = new Vector3(StartPos.x + MapWidth / 2, StartPos.y - i * (MapHeight / RowNumber), 1);
            GameObject temp = UnityEngine.Object.Instantiate(line);
            temp.name = "LineX" + i;
            temp.transform.SetParent(parent.transform);
            temp.transform.localPosition = pos;
            temp.GetComponent<RectTransform>().sizeDelta = new Vector2(MapWidth, 2);
            temp.transform.localScale = Vector3.one;
        }
        Debug.Log("DrawSplitLine    44444444444444444444");
        for (int i = 0; i < ColumnNumber + 1; i++)
        {
            // Vertical lines: with the same map and 3 columns there are 4 lines at x -300, -100,
            // 100 and 300, centred at y 0 and 400 high.
            Vector3 pos = new Vector3(StartPos.x + i * (MapWidth / ColumnNumber), StartPos.y - MapHeight / 2, 1);
            GameObject temp = UnityEngine.Object.Instantiate(line);
            temp.name = "LineY" + i;
            temp.transform.SetParent(parent.transform);
            temp.transform.localPosition = pos;
            temp.GetComponent<RectTransform>().sizeDelta = new Vector2(2, MapHeight);
            temp.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 设置参考图片
    /// </summary>
    private void SetRefMap(LevelData data)
    {
        // The level checks below use GameManager's current level, not the passed data. On level 0
        // the method also opens UITip and adds a UITip component when LoadUI leaves finish false.
        bool finish = false;
        gameObject.GetComponent<Image>().sprite = null;
        if (Singleton<GameManager>.Instance.CurrentLevelData.LevelID == 0)
        {
            GameObject tips = Singleton<UIManager>.Instance.LoadUI("UITip",out finish,out finish);
            if (!finish)
            {
                tips.AddComponent<UITip>();
            }
        }
        Image img = transform.Find("ImgRefMap").GetComponent<Image>();
        img.gameObject.SetActive(true);
        GameObject tip = transform.Find("imgTip").gameObject;
        // imgTip stays visible for levels 0 to 2 and is hidden from level 3 on.
        if (Singleton<GameManager>.Instance.CurrentLevelData.LevelID > 2)
        {

            tip.SetActive(false);
        }
        else
        {
            tip.SetActive(true);
        }
        StartCoroutine(ResourceManager.Instance.LoadSprite(data.MapPath, img));
    }
}
