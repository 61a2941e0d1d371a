/*
 * Loads one asset from a path of the form bundle/asset. The first segment names a .unity3d file in
 * the persistent data folder, and the second names the asset inside it. Each method splits the
 * path, loads the bundle from disk, takes the asset by type, then unloads the bundle with false so
 * the asset stays usable. LoadSprite is a coroutine and assigns the sprite to the given Image
 * instead of returning it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager : Singleton<ResourceManager> {
    #region 显示图片
    /// <summary>
    /// 显示图片方法
    /// </summary>
    /// <param name="path"></param>
    /// <param name="img"></param>
    /// <returns></returns>
    public IEnumerator LoadSprite(string path, Image img)
    {
        // Empty segments are dropped, so "maps//Map3" and "/maps/Map3" both give [maps, Map3].
        // Segments beyond the second are ignored.
        string[] pathArray = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        // A path with a single segment, such as "maps", logs an error and leaves the image
        // untouched.
        if (pathArray.Length < 2)
        {
            Debug.LogError("图片的路径非法");
            yield break;
        }
        // Waits one frame before the synchronous load, so this must be started with
        // StartCoroutine.
        yield return 0;//加载时的异步操作
        AssetBundle asset = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(pathArray[0] + ".unity3d"));
        img.sprite = asset.LoadAsset<Sprite>(pathArray[1]);
        // Unload(false) frees the bundle but keeps the assigned sprite, which lets the same bundle
        // be loaded again on the next call.
        asset.Unload(false);
    }
    #endregion

    #region 显示GameObject
    /// <summary>
    /// 加载GameObject
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public GameObject LoadGameObject(string path)
    {
        string[] pathArray = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (pathArray.Length < 2)
        {
            Debug.LogError("gameobject 的路径非法");
            return null;
        }

        AssetBundle asset = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(pathArray[0] + ".unity3d"));
        // Returns the prefab asset itself, not an instance.
        GameObject obj = asset.LoadAsset<GameObject>(pathArray[1]);
        asset.Unload(false);
        Debug.Log(obj.name);
        return obj;
    }
    #endregion

    #region 显示Texture2D
    /// <summary>
    /// 加载Texture2D
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public Texture2D LoadTexture2D(string path)
    {
        string[] pathArray = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (pathArray.Length < 2)
        {
            Debug.LogError("gameobject 的路径非法");
            return null;
        }

        AssetBundle asset = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(pathArray[0] + ".unity3d"));
        var obj = asset.LoadAsset<Texture2D>(pathArray[1]);
        asset.Unload(false);
        return obj;
    }
    #endregion

    #region 显示文本
    /// <summary>
    /// 显示文本
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public TextAsset LoadTextAsset(string path)
    {
        string[] pathArray = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (pathArray.Length < 2)
        {
            Debug.LogError("文件的路径非法");
            return null;
        }

        AssetBundle asset = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(pathArray[0] + ".unity3d"));
        TextAsset obj = asset.LoadAsset<TextAsset>(pathArray[1]);
        asset.Unload(false);
        return obj;
    }
    #endregion

    #region 加载AudioClip
    /// <summary>
    /// 加载AudioClip
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public AudioClip LoadAudioClip(string path)
    {
        string[] pathArray = path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (pathArray.Length < 2)
        {
            Debug.LogError("文件的路径非法");
            return null;
        }

        AssetBundle asset = AssetBundle.LoadFromFile(Tools.GetIOPerststentUrl(pathArray[0] + ".unity3d"));
        AudioClip obj = asset.LoadAsset<AudioClip>(pathArray[1]);
        asset.Unload(false);
        return obj;
    }
    #endregion
}
