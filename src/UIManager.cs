/*
 * Pools UI panels by name. LoadUI instantiates the prefab at "prefabs/<name>" under a generated
 * parent inside the Canvas on first request and later only reactivates it, while UnLoadUI only
 * deactivates. The out flags let callers add components only on first creation. Start hooks
 * GameManager's win and clear events to show the next-level panel and hide the back panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager> {
    /// <summary>
    /// 存储UI
    /// </summary>
    public Dictionary<string, GameObject> UIDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// Canvas
    /// </summary>
    private Transform canvasTran;
    /// <summary>
    /// UI父物体
    /// </summary>
    private GameObject _UIParent;
    protected override void Awake()
    {
        // Registers this object as Instance before the rest of setup.
        base.Awake();
        canvasTran = GameObject.Find("Canvas").transform;
        _UIParent = new GameObject();
        _UIParent.AddComponent<RectTransform>();
        _UIParent.name = "_UIParent";
        _UIParent.transform.SetParent(canvasTran);
        // Position and scale are reset after SetParent, which keeps world position and scale by
        // default.
        _UIParent.transform.localPosition = Vector3.zero;
        _UIParent.transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Start() {
        Singleton<GameManager>.Instance.RegisterWinGameEvent(() =>
        {
            bool exists;
            bool isActive;
            GameObject winUI =  LoadUI("UINext", out exists, out isActive);
            if (!exists)
            {
                winUI.AddComponent<UINext>();
            }
        });
        Singleton<GameManager>.Instance.RegisterClearGameEvent(() => { 
            UnLoadUI("UIBack"); 
        });
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Keeps the pooled panels drawn above other Canvas children, which render in sibling
        // order.
        _UIParent.transform.SetAsLastSibling();
	}
    /// <summary>
    /// 加载UI
    /// </summary>
    public GameObject LoadUI(string name, out bool exists, out bool isActive)
    {
        _UIParent.transform.SetAsLastSibling();
        exists = false;
        isActive = false;
        // exists means the name is already pooled; isActive means the panel was also already
        // showing, in which case nothing changes.
        if (UIDic.ContainsKey(name)) {
            exists = true;
            if (UIDic[name].activeInHierarchy) {
                isActive = true;
                Debug.Log("UI: " + name + "exits!");
            }
            else
            {
                UIDic[name].gameObject.SetActive(true);
            }
        } else {
            GameObject uiResource = Singleton<ResourceManager>.Instance.LoadGameObject("prefabs/" + name);
            GameObject uiPrefab =  GameObject.Instantiate(uiResource);
            uiPrefab.gameObject.name = name;
            uiPrefab.transform.SetParent(_UIParent.transform);
            uiPrefab.transform.localScale = Vector3.one;
            uiPrefab.transform.localPosition = Vector3.zero;
            // The dictionary key and the object name are the same string, which panels reuse to
            // hide themselves.
            UIDic.Add(name, uiPrefab);           
        }
        return UIDic[name];
    }
    /// <summary>
    /// 卸载UI
    /// </summary>
    /// <param name="name"></param>
    public void UnLoadUI( string name ) {
        if ( UIDic.ContainsKey( name ) )
        {
            // The panel is deactivated, not destroyed; an unknown name only logs.
            UIDic[name].gameObject.SetActive(false);
        }
        else {
            Debug.Log("UI: " + name + "Donnot Exit!");
        }
    }

    /// <summary>
    /// ---------- 释放_UIParent中的UI池，原因，场景中unload资源中卸载不完全，不释放内存 ----------
    /// </summary>
    private void OnDestroy()
    {
        Resources.UnloadUnusedAssets();
        UIDic.Clear();
    }
}
