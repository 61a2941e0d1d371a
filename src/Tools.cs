using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class IOOpeResult : System.IAsyncResult
{
    public object AsyncState
    {
        get
        {
            return null;
        }
    }

    public System.Threading.WaitHandle AsyncWaitHandle
    {
        get
        {
            return null;
        }
    }

    public bool CompletedSynchronously
    {
        get
        {
            return true;
        }
    }

    public bool IsCompleted
    {
        get
        {
            return true;
        }
    }
}
public static class Tools  {
    public static string WebPERSISTENT_PATH_DATABASE
    {
        get
        {
            return "file://" + Application.persistentDataPath + "/";
        }
    }
    public static string IOPERSISTENT_PATH_DATABASE
    {
        get
        {
            return Application.persistentDataPath + "/";
        }
    }
    /// <summary>
    /// 你读里面文件的路径
    /// </summary>
    public static string STREAMING_PATH_DATABASE
    {
        get
        {
            // A jar:file URL that points to the assets entry inside the archive at
            // Application.dataPath, in the form that WWW can read.
            return "jar:file://" + Application.dataPath + "!/assets/";
        }
    }
    /// <summary>
    /// 从流目录或者持久化数据目录加载公告表内容
    /// </summary>
    /// <returns></returns>
    public static IEnumerator LoadAnouncementText(string name)
    {
        string strUrl = GetWebPerststentUrl(name);

        WWW www = new WWW(strUrl);
        yield return www;

        // The persistent copy is tried first. Only when that finishes with an error is the
        // streaming copy tried, and an error there is logged too.
        if (www.error == null)
        {
            Debug.Log(www.bytes.Length);
        }
        else if (www.isDone)
        {
            string strPerUrl =GetStreamUrl(name);
            www = new WWW(strPerUrl);
            yield return www;
            if (www.error == null)
            {
                Debug.Log(www.bytes.Length);
            }
            else if (www.isDone)
            {
                Debug.LogError("下载当前表出错" + www.error);
            }
        }
    }

    public static string GetStreamUrl(string name)
    {
        return STREAMING_PATH_DATABASE + name;
    }



    public static string GetWebPerststentUrl(string name)
    {
        return WebPERSISTENT_PATH_DATABASE + name;
    }
    public static string GetIOPerststentUrl(string name)
    {
        return IOPERSISTENT_PATH_DATABASE + name;
    }
}
