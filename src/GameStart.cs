/*
 * Runs the game's startup sequence: a splash screen, creation of the manager components, optional
 * one-time unpacking of bundled archives, and then a resource update check against a server. On
 * first launch, WriteABToPhone and ShowProgress call each other in a chain that extracts every
 * entry of AssetBundleName in order. The update path runs in a fixed order: UpdateResource, then
 * two version-file downloads, then CompareVersion, then the DownLoadRes queue, then
 * UpdateLocalVersionFile. The shared fields NeedDownFiles, ServerResVersion and www carry state
 * between these coroutine callbacks. Every path ends by opening UIStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using XLua;
using System.IO;
using System;
using System.Security.Cryptography;
using YZL.Compress.Info;
using YZL.Compress.GZip;

public class GameStart : MonoBehaviour
{

    /// <summary>
    /// Counts Escape presses: the first press opens the exit panel, the second closes it and resets
    /// the count to 0.
    /// </summary>
    private int ClickTime;
    string strTxt = string.Empty;

    public delegate void HandleFinishDownload(WWW www);//声明委托类型

    //Download Info
    public Text txtStr;
    public Image img;
    public Slider slider;
    public string testImgName = "Map3";

    /// <summary>
    /// The order in which archives are extracted on first launch; each entry is read from the
    /// packaged data as name + ".gzip".
    /// </summary>
    private string[] AssetBundleName = { "icons.unity3d", "prefabs.unity3d", "maps.unity3d", "audios.unity3d", "data.unity3d", "effects.unity3d", "numbers.unity3d", "version.txt" };
    /// <summary>
    /// Only DownLoad sets this, and only for resource files, so Update's progress bar follows
    /// resource downloads and not version-file downloads.
    /// </summary>
    private WWW www;//更新的www
    public string IP = "203.0.113.11";
    /// <summary>
    /// Position in AssetBundleName, advanced by ShowProgress each time an archive finishes
    /// decompressing.
    /// </summary>
    private int index;//文件压缩包索引
    private UIDownload load;
    private bool IsUpdate;//是否解压完
    #region Update
    /// <summary>
    /// 版本对比需要的信息
    /// </summary>
    private string VERSION_FILE = "version.txt";
    private string LOCAL_RES_URL;
    private string SERVER_RES_URL;
    private string LOCAL_RES_PATH;
    /// <summary>
    /// Both maps hold file name → MD5 pairs, filled by ParseVersionFile from the local and the
    /// server version.txt.
    /// </summary>
    private Dictionary<string, string> LocalResVersion = new Dictionary<string, string>();
    private Dictionary<string, string> ServerResVersion = new Dictionary<string, string>();
    /// <summary>
    /// Queue that DownLoadRes consumes from the front, one file per download.
    /// </summary>
    private List<string> NeedDownFiles = new List<string>();
    private bool NeedUpdateLocalVersionFile;
    #endregion

    IEnumerator Start()
    {
        StartCoroutine(FixBug());//修复Lua热更新BUG
        // First-launch branch. Init runs only after the 5-second splash, so no UIManager exists
        // yet, which is why the splash is created through Resources.Load here.
        if (!PlayerPrefs.HasKey("kldsadkladllfhjhfjudiedaasflsdk"))
        {
            GameObject showPrefab = Resources.Load<GameObject>("UIShow");
            GameObject show = Instantiate(showPrefab, GameObject.Find("Canvas").transform);
            show.transform.localPosition = Vector3.zero;
            show.transform.localScale = Vector3.one;
            Destroy(show, 5f);
            StartCoroutine(WriteABToPhone(AssetBundleName[index]));
            yield return new WaitForSeconds(5f);
            // The flag is written only after the wait, so a launch that is closed during the
            // splash will repeat the extraction on the next launch.
            PlayerPrefs.SetInt("kldsadkladllfhjhfjudiedaasflsdk", 11);
            Init();
        }
        else
        {
            // Init has to come first here, because it creates the UIManager component that the
            // next line's Singleton lookup needs.
            Init();
            bool exists; bool isActive;
            GameObject UIshow = Singleton<UIManager>.Instance.LoadUI("UIShow", out exists, out isActive);
            Image showImg = UIshow.GetComponentInChildren<Image>();
            showImg.DOFade(1f, 5f).OnComplete(() =>
            {
                Destroy(UIshow.gameObject);
            });
            yield return new WaitForSeconds(5f);
        }
        // Both branches have waited 5 seconds before this point, so the music and the update check
        // begin after the splash.
        Singleton<Sound>.Instance.PlayBg("BGMusic");
        UpdateResource();
    }

    private void Init()
    {
        InitManager();//初始化管理类
        InitFirstData();//首次启动游戏设置
        InitSDK();
    }

    private void InitSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("cn.bmob.pay.UnityHelper");
            jc.CallStatic("init", "YOUR_BMOB_APP_ID");
        }
    }

    void Update()
    {
        bool exists, isActive; GameObject uiExit;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClickTime++;
            if (ClickTime == 1)
            {
                uiExit = Singleton<UIManager>.Instance.LoadUI("UIExit", out exists, out isActive);
                Debug.Log(uiExit.name);
                // The UIExit component is added only when the panel is newly created, so reopening
                // the panel does not stack components.
                if (!exists)
                {
                    uiExit.AddComponent<UIExit>();
                }
            }
            else if (ClickTime == 2)
               {
                    Singleton<UIManager>.Instance.UnLoadUI("UIExit");
                    ClickTime = 0;
                }
        }
        // Runs only while the download panel exists and a resource download is still in flight.
        if (load && www != null && !www.isDone)
        {
            load.SliderProgress = www.progress;
        }
    }

    private void InitManager()//封装好进行管理，需要的话自动取
    {
        // A single GameObject hosts all the managers, which the Singleton lookups elsewhere rely
        // on.
        GameObject game_manager = new GameObject();
        game_manager.name = "_Manager";

        game_manager.AddComponent<LevelManager>();//通关管理
        game_manager.AddComponent<UIManager>();//面板管理
        game_manager.AddComponent<BlockManager>();//积木管理
        game_manager.AddComponent<GameManager>();//游戏管理
        game_manager.AddComponent<Sound>();//音乐管理
        game_manager.AddComponent<ResourceManager>();//资源加载管理

    }

    private void InitFirstData()//第一次进入控制数据
    {
        // Runs only once: it stores an initial PassLevelData(0, false, false) as JSON and sets the
        // second key to 2.
        if (!PlayerPrefs.HasKey(";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf"))
        {
            Debug.Log("InitFirstData");
            PassLevelData passLevel = new PassLevelData(0, false, false);
            PlayerPrefs.SetString(";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf", JsonUtility.ToJson(passLevel));

            // PayManager.OnPay_Succeed later raises this value to 12 or 100.
            PlayerPrefs.SetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol", 2);//免费开始
        }
    }

    /// <summary>
    /// 初始场景
    /// </summary>
    private void InitScene()//播放完动画切换到下个场景
    {
        // Uses the same fade-then-destroy splash as Start's second branch, but it opens UIStart
        // itself in the tween callback instead of going through the update check.
        bool exists; bool isActive;
        GameObject UIshow = Singleton<UIManager>.Instance.LoadUI("UIShow", out exists, out isActive);

        Image img = UIshow.GetComponentInChildren<Image>();
        img.DOFade(1f, 5f).OnComplete(() =>
        {
            Destroy(UIshow.gameObject);
            Singleton<Sound>.Instance.PlayBg("BGMusic");
            bool startExists; bool startActive;
            GameObject UIStart = Singleton<UIManager>.Instance.LoadUI("UIStart", out startExists, out startActive);
            if (!startExists)
            {
                UIStart.AddComponent<UIStart>();
            }
        });
    }

    /// <summary>
    /// 修复Lua热更新BUG
    /// </summary>
    /// <returns></returns>
    public IEnumerator FixBug()
    {
        //离最初离版本的服务器地址
        string webUrl = "http://" + IP + "/PinTu/LuaHotFix/main.txt";
        // Start does not wait for this coroutine, so the downloaded Lua may run before or after
        // Init.
        WWW www = new WWW(webUrl);
        yield return www;
        // If the request reports an error, no Lua runs and startup continues.
        if (string.IsNullOrEmpty(www.error))
        {
            string luaScript = www.text;
            if (luaScript.Length >= 0)
            {
                //当chunk为null的时候，chunk的内容就是filename，chunkname默认就是filename
                LuaEnv luaEnv = new LuaEnv();
                // The text runs in a new LuaEnv, with "chunk" as its chunk name.
                luaEnv.DoString(luaScript, "chunk");
            }
        }
    }
    public IEnumerator WriteABToPhone(string name)
    {

        // Reads the archive that ships with the app, not one from the server.
        WWW www = new WWW(Tools.GetStreamUrl(name + ".gzip"));
        yield return www;
        byte[] bytes = www.bytes;
        www.Dispose();
        // ReplaceLocalRes later writes into this same temp/ directory.
        string path = Tools.GetIOPerststentUrl("temp/");
        DirectoryInfo dir = new DirectoryInfo(path);
        if (!dir.Exists)
        { dir.Create(); }
        string gzipFilePath = path + name + ".gzip";
        string unGzipFilePath = Tools.GetIOPerststentUrl(name);

        using (FileStream fs = new FileStream(gzipFilePath, FileMode.Create))
        {

            fs.Write(bytes, 0, bytes.Length);
            fs.Close();
            fs.Dispose();
        }
        // Each progress report goes to ShowProgress, which starts the next archive once this one
        // has finished.
        GZipFile.DeCompress(gzipFilePath, unGzipFilePath, ShowProgress);

    }

    /// <summary>
    /// 更新进度条显示！
    /// </summary>
    /// <param name="fileSize"></param>
    /// <param name="progressSize"></param>
    public void ShowProgress(long fileSize, long progressSize)
    {
        // This is long division: with fileSize 1000, a progressSize of 999 gives 0 and nothing
        // happens, while 1000 gives 1 and the chain advances.
        if (progressSize / fileSize >= 1)
        {
            index++;
            if (index < AssetBundleName.Length)
            {
                StartCoroutine(WriteABToPhone(AssetBundleName[index]));
            }
            else
            {
                // Once index passes the last entry (8 entries, so index 8), the completion is
                // logged and flagged only once.
                if (!IsUpdate)
                {
                    Debug.Log("解压完成");
                    IsUpdate = true;
                }
            }
        }
    }


    private void UpdateResource()
    {
        // On mobile data or with no connection, the version check is skipped and the start panel
        // opens directly.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
            || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("在移动网络之下");
            InitUIStart();
        }
        else
        {
            LOCAL_RES_URL = Tools.GetWebPerststentUrl(string.Empty);
            SERVER_RES_URL = "http://" + IP + "/PinTu/Android/";
            LOCAL_RES_PATH = Tools.GetIOPerststentUrl(string.Empty);
            //下载客服端版本文件 对比 版本信息
            StartCoroutine(DownLoad(LOCAL_RES_URL + VERSION_FILE, localVersion =>
            {
                Debug.Log("CLIENT VERSION" + localVersion.text);
                // The server version file is requested only inside this callback, so the local map
                // is always filled before CompareVersion runs.
                ParseVersionFile(localVersion.text, LocalResVersion);
                //下载服务端版本文件
                StartCoroutine(DownLoad(SERVER_RES_URL + VERSION_FILE, serverVersion =>
                {
                    Debug.Log("SERVER VERSION" + serverVersion.text);
                    ParseVersionFile(serverVersion.text, ServerResVersion);
                    //CompareVersionFile
                    CompareVersion();
                }));
            }));
        }
    }

    private IEnumerator DownLoad(string url, HandleFinishDownload finishFun)
    {
        // Version files use a local WWW, which keeps them off the shared www field that drives the
        // progress bar.
        if (url.Contains("version"))
        {
            WWW www1 = new WWW(url);
            yield return www1;
            if (finishFun != null)
            {
                finishFun(www1);//结束时发起回调
            }
        }
        else
        {
            this.www = new WWW(url);
            yield return www;
            if (finishFun != null)
            {
                finishFun(www);//结束时发起回调
            }
        }
    }

    /// <summary>
    /// 解析版本配置文件清单
    /// </summary>
    /// <param name="content">文本内容</param>
    /// <param name="dic">解析出的key vlaue</param>
    private void ParseVersionFile(string content, Dictionary<string, string> dic)
    {
        // Empty or null content leaves the map unchanged, so every server entry will later count
        // as missing locally.
        if (content == null || content.Length == 0)
        {
            Debug.LogError("doesnt have version.txt");
            return;
        }
        //解析文本
        string[] arr = content.Split('\n');
        foreach (string line in arr)
        {
            // A line such as "icons.unity3d,<md5>" splits into 2 parts and is added; the empty
            // piece after a trailing "\n" has 1 part and is skipped. A repeated name makes
            // Dictionary.Add throw.
            string[] info = line.Split(',');
            if (info != null && info.Length == 2)
            {
                dic.Add(info[0], info[1]);
            }
        }
    }

    private void CompareVersion()
    {
        foreach (var item in ServerResVersion)
        {
            string key = item.Key;
            string serverMd5 = item.Value;
            // A file is queued if it is missing locally or if its MD5 differs; entries that exist
            // only locally are left alone.
            if (!LocalResVersion.ContainsKey(key))
            {
                NeedDownFiles.Add(key);
            }
            else
            {
                string localMd5;
                LocalResVersion.TryGetValue(key, out localMd5);
                if (!serverMd5.Equals(localMd5))
                {
                    NeedDownFiles.Add(key);
                }
            }
        }

        NeedUpdateLocalVersionFile = NeedDownFiles.Count > 0;
        foreach (var item in NeedDownFiles)
        {
            Debug.Log("需要下载的资源：  " + item);
        }

        if (NeedUpdateLocalVersionFile)
        {
            bool exists; bool isActive;
            GameObject UIDownload = Singleton<UIManager>.Instance.LoadUI("UIDownload", out exists, out isActive);
            // Keeps a reference to the panel so that Update can feed its slider and
            // UpdateLocalVersionFile can destroy it.
            load = UIDownload.AddComponent<UIDownload>();
            load.TxtTip = "正在下载更新...";
            DownLoadRes();
        }
        else
        {
            InitUIStart();
        }
    }

    private void InitUIStart()
    {
        bool exists; bool isActive;
        GameObject UIStart = Singleton<UIManager>.Instance.LoadUI("UIStart", out exists, out isActive);
        if (!exists)
        {
            UIStart.AddComponent<UIStart>();
        }
    }

    private void DownLoadRes()
    {
        // This is the end of the recursive queue: once every file has been handled, the version
        // file and the UI are finalized here.
        if (NeedDownFiles.Count == 0)
        {
            //注意：为了真机触发IO写入，因此这个方法需要放在DownloadRes 调用
            UpdateLocalVersionFile();
            return;
        }
        //开机动态检测下载会弹出提示框（检测工具没有自动执行的API）
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            // When this returns, the remaining queue stays as it is, the version file is not
            // rewritten and UIStart is not opened.
            Debug.Log("移动网络下 不能更新");
            return;
        }
        foreach (string item in NeedDownFiles)
        {
            Debug.Log(item);
        }
        // Taking the file off the queue before downloading means each callback sees a shorter
        // queue when it recurses.
        string downloadFileName = NeedDownFiles[0];
        NeedDownFiles.RemoveAt(0);
        string downloadFileUrl = SERVER_RES_URL + downloadFileName + ".gzip";
        StartCoroutine(DownLoad(downloadFileUrl, w =>
        {
            Debug.Log("资源下载更新中！" + downloadFileName);
            Debug.Log(w.bytesDownloaded);
            if (string.IsNullOrEmpty(w.error))
            {
                ReplaceLocalRes(downloadFileName, w.bytes);
            }
            else
            {
                //下载失败：不替换本地资源，也不记录新版本，下次启动重新下载
                ServerResVersion.Remove(downloadFileName);
            }

            // Calls itself from the callback, so downloads run one at a time and in queue order.
            DownLoadRes();
        }));

    }

    private void UpdateLocalVersionFile()
    {
        // The UI steps below run whether or not this branch runs.
        if (NeedUpdateLocalVersionFile)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in ServerResVersion)
            {
                // Writes the same "name,md5\n" format that ParseVersionFile reads; failed files
                // are already removed, so the next launch queues them again.
                sb.Append(item.Key).Append(",").Append(item.Value).Append("\n");
            }
            FileStream fs = new FileStream(LOCAL_RES_PATH + VERSION_FILE, FileMode.Create);
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            fs.Write(bytes, 0, bytes.Length);
            fs.Flush();
            fs.Close();
            Debug.Log("更新后的客户端MD5：" + File.ReadAllText(LOCAL_RES_PATH + VERSION_FILE));
            // Tells LevelManager to reload its level info from the updated files.
            Singleton<LevelManager>.Instance.SendMessage("ReadLevelInfo");
        }
        // load is null when nothing was downloaded, and no panel was created in that case.
        if (load)
        {
            Destroy(load.gameObject);
        }
        InitUIStart();
    }

    private void ReplaceLocalRes(string fileName, byte[] data)
    {
        //文件名来自服务端版本清单，只取文件名，写入路径不出资源目录
        string temp = LOCAL_RES_PATH + "temp/" + Path.GetFileName(fileName) + ".gzip";
        // The manifest key is still used unchanged for the lookup below; only the paths use the
        // file name part.
        string tempun = LOCAL_RES_PATH + Path.GetFileName(fileName);
        FileStream fs = new FileStream(temp, FileMode.Create);
        fs.Write(data, 0, data.Length);
        fs.Flush();
        fs.Close();
        //解压文件，MD5与版本清单一致才替换本地资源，否则不记录新版本
        GZipFile.DeCompress(temp, temp + ".un", null);
        // Decompresses into temp + ".un" first, so the live file changes only after its MD5 has
        // been checked.
        byte[] md5 = MD5.Create().ComputeHash(File.ReadAllBytes(temp + ".un"));
        // BitConverter gives text like "0A-1B"; removing the dashes and lowercasing gives "0a1b",
        // which must equal the manifest's text exactly.
        if (BitConverter.ToString(md5).Replace("-", "").ToLower() == ServerResVersion[fileName])
        {
            File.Copy(temp + ".un", tempun, true);
        }
        else
        {
            // Leaves the old local file in place and drops the entry, so the next launch downloads
            // it again.
            ServerResVersion.Remove(fileName);
        }
    }
}
