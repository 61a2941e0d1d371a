/*
 * Loads the level list at Start from the data/LevelData text asset, parsing its JSON into
 * LevelDataInfo and copying the array into the public levelData list for other code to read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡管理
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    private TextAsset LevelDataText;
    [HideInInspector]
    public List<LevelData> levelData=new List<LevelData>();

    void Start()
    {
        ReadLevelInfo();
    }

    /// <summary>
    /// 读取关卡数据
    /// </summary>
    void ReadLevelInfo()
    {
        LevelDataText = ResourceManager.Instance.LoadTextAsset("data/LevelData");
        // Clearing first keeps a repeated read from duplicating entries.
        levelData.Clear();

        //把Text文本中的数据转换为字符串
        string dataText = LevelDataText.text;

        //把符合json数据格式的字符串转换为LevelDataInfo对象
        LevelDataInfo data = JsonUtility.FromJson<LevelDataInfo>(dataText);

        //声明一个LevelData数组，接收lelvelData
        LevelData[] _array = data.LevelData;

        //将levelData加入List中，方便之后操作
        for (int i = 0, max = _array.Length; i < max; i++)
        {
            levelData.Add(_array[i]);
        }
    }
}
