/*
 * Level selection screen. It builds two pages of 5 by 6 level buttons and marks each one open or
 * locked from the stored passed-level record. It also registers a GameManager callback that
 * reopens this screen on a chosen page. Items are matched to LevelManager.levelData by list index,
 * so item i always shows level entry i.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISelect : MonoBehaviour
{
    private Transform LevelShowPanel;
    [HideInInspector]
    public List<LevelShowItem> LevelShowList = new List<LevelShowItem>();

    private void Awake()
    {
        LevelShowPanel = transform.Find("Scroll/Viewport/Content/LevelShowPanel");
        transform.Find("BtnExit").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnBtnExitClick);
    }

    private void Start()
    {
        InitLevelShow();
        // Registered on every Start. The handler reloads UISelect through UIManager and works on
        // the returned object, not on the instance that registered it.
        Singleton<GameManager>.Instance.RegisterRefreshSelectUIEvent(() =>
        {
            Singleton<UIManager>.Instance.UnLoadUI("UINext");
            bool exists = false;
            bool isActive = false;
            GameObject go = Singleton<UIManager>.Instance.LoadUI("UISelect", out exists, out isActive);
            if (!exists)
            {
                Debug.LogError("UISelect not exits!!!");
                return;
            }
            ScrollPage sp = go.GetComponentInChildren<ScrollPage>();
            // Page 1 is chosen when the current level ID is 29 or more, otherwise page 0.
            sp.Index = (Singleton<GameManager>.Instance.CurrentLevelData.LevelID >= 29) ? 1 : 0;
            //当前选择的第几页
            go.GetComponent<UISelect>().RefreshUI();
        });
    }

    public string BGPath
    {
        set { }
    }

    public string SelectBGPath
    {
        set { }
    }

    public void InitLevelShow()
    {
        GameObject item = ResourceManager.Instance.LoadGameObject("Prefabs/LevelSelectItem");
        Vector2 v2 = item.GetComponent<RectTransform>().sizeDelta;
        const int Row = 5;
        const int Coll = 6;
        // Top-left slot of the first page; the second page starts 720 units to the right.
        Vector3 pos = new Vector3(-310, 180);
        int id = 0;
        for (int i = 0; i < Row; i++)
        {
            for (int j = 0; j < Coll; j++)
            {
                GameObject temp = Instantiate(item);
                temp.name = "Level_" + (id++);
                temp.transform.SetParent(LevelShowPanel);
                temp.transform.localScale = Vector3.one;
                // Slots step by the item size plus a 20-unit gap. Example: a 100x100 item at row
                // 1, column 2 sits at (-310+240, 180-120) = (-70, 60).
                temp.transform.localPosition = pos + new Vector3(j * (v2.x + 20), -i * (v2.y + 20));
                LevelShowItem script = temp.AddComponent<LevelShowItem>();
                LevelShowList.Add(script);
            }
        }
        pos = new Vector3(410, 180, 0);
        for (int i = 0; i < Row; i++)
        {
            for (int j = 0; j < Coll; j++)
            {
                GameObject temp = Instantiate(item);
                // IDs continue from the first page, so the 60 items are named Level_0 to Level_59
                // in row-major order.
                temp.name = "Level_" + (id++);
                temp.transform.SetParent(LevelShowPanel);
                temp.transform.localScale = Vector3.one;
                temp.transform.localPosition = pos + new Vector3(j * (v2.x + 20), -i * (v2.y + 20));
                LevelShowItem script = temp.AddComponent<LevelShowItem>();
                LevelShowList.Add(script);
            }
        }

        RefreshUI();
    }

    public void RefreshUI()
    {
        // Reads the stored passed-level record from PlayerPrefs as JSON; its LevelId is the
        // highest index shown as open.
        int passLevelId = JsonUtility.FromJson<PassLevelData>(PlayerPrefs.GetString(";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf"))
                .LevelId;
        Debug.Log("passlevel:  " + passLevelId);
        for (int i = 0; i < LevelShowList.Count; i++)
        {
            // levelData must hold at least as many entries as LevelShowList (60 after
            // InitLevelShow), or this index throws.
            LevelShowList[i].data = Singleton<LevelManager>.Instance.levelData[i];
            // Example: a passLevelId of 3 opens items 0 to 3 and locks item 4 onwards.
            if (i <= passLevelId)
            {
                LevelShowList[i].ShowItem(true);
            }
            else
            {
                LevelShowList[i].ShowItem(false);
            }
        }
    }

    public void RefreshItem(int index)
    {
        // Opens a single item without re-reading the saved progress.
        LevelShowList[index].ShowItem(true);
    }

    private void OnBtnExitClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Singleton<UIManager>.Instance.UnLoadUI("UISelect");
        bool finish = false;
        // Selection is replaced by the start screen.
        Singleton<UIManager>.Instance.LoadUI("UIStart",out finish,out finish);
    }
}
