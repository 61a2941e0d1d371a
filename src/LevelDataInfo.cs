/*
 * Wraps the level array in an object so JsonUtility can read it from a JSON object.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LevelDataInfo
{
    public LevelData[] LevelData;
}
