/*
 * On start, copies a named bundle from the streaming path into the persistent folder, then loads
 * it from there and shows its Map3 sprite. Another coroutine does the same from a web address,
 * appending progress text to str and reading the saved copy through a file URL.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Test : MonoBehaviour {
    public Text txt;
    public Image img;
    public string str;
    public Slider slider;
    UnityWebRequest request;
	// Use this for initialization
	void Start () {
        StartCoroutine(WriteToPhone("maps.unity3d"));
        
    }

    // Update is called once per frame
    void Update () {
    }
    IEnumerator LoadFromServer()
    {
        string url = "http://assets.example/Android/maps.unity3d";
        yield return null;
    }
    IEnumerator LoadByuUnityWeb(string name)
    {
        string uri = "http://assets.example/Android/"+name;
        request = UnityWebRequest.Get(uri);

        yield return request.Send();
        byte[] data = request.downloadHandler.data;


        string wPath = Tools.GetIOPerststentUrl(Path.GetFileName(uri));
        // Removes any earlier copy before the new bytes are written.
        if(File.Exists(wPath))
        {
            File.Delete(wPath);
        }
        FileStream stream = new FileStream(wPath, FileMode.Create);
        str += "正在写入文件\n";
        stream.Write(data, 0, data.Length);
        stream.Close();
        str += "写入成功！";

        /////从I0里面加载数据
        string rPath = Tools.GetWebPerststentUrl(Path.GetFileName(uri));
        WWW www = new WWW(rPath);
        yield return www;
        AssetBundle ab= www.assetBundle;
        img.sprite = ab.LoadAsset<Sprite>("Map2.png");
    }
    IEnumerator WriteToPhone(string name)
    {
        string path = Tools.GetStreamUrl(name);
        txt.text += "文件的路径：  " + path + "\n";
        WWW www = new WWW(path);
        yield return www;
        // A failed read logs the error and stops before any file is written.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            yield break;
        }
        byte[] data = www.bytes;
        // Create overwrites an existing file, so each start replaces the persistent copy with the
        // packaged one.
        FileStream stream = new FileStream(Tools.GetIOPerststentUrl(name), FileMode.Create);
        stream.Write(data, 0, data.Length);
        stream.Close();

        /////从沙盒加载AssetBundle
        AssetBundle ab = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(name));

        //加载图
        img.sprite = ab.LoadAsset<Sprite>("Map3");
    }
}
