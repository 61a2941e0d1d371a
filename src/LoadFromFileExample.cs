/*
 * Downloads a bundle from the uri and reads its dependency names from a manifest bundle on local
 * disk. It then loads each dependency from the same folder and instantiates the CubeWall prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class LoadFromFileExample : MonoBehaviour {
    public string uri = "http://assets.example/AssetBundles/cubewall.unity3d";

    // Update is called once per frame
    void Update () {
        
	}
    IEnumerator Start()
    {
        string path = "AssetBundles/cubewall.unity3d";
        UnityWebRequest request = UnityWebRequest.GetAssetBundle(uri);
        yield return request.Send();

        // A finished GetAssetBundle request exposes the bundle through its download handler.
        AssetBundle ab = (request.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
        AssetBundle manifestAB = AssetBundle.LoadFromFile("AssetBundles/AssetBundles");
        AssetBundleManifest manifest=manifestAB.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

        string[] strs = manifest.GetAllDependencies("cubewall.unity3d");
        foreach (string str in strs)
        {
            print(str);
            // Dependencies load before the prefab so that its references resolve. The returned
            // bundles are not kept.
            AssetBundle.LoadFromFile("AssetBundles/"+str);
        }
        //依赖包加载完后再加载并实例化预制体
        GameObject wallPrefab = ab.LoadAsset<GameObject>("CubeWall");
        Instantiate(wallPrefab);
    }
}
