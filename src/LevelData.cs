/*
 * Serializable description of one level as read from JSON: its ID, its icon, map and block
 * resource paths, its state, its grid rows and columns, and its block count.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData
{
    //关卡ID
    public int LevelID;
    public string IconPath;
    //地图路径
    public string MapPath;
    //图块路径
    public string BlockPath;
    //状态
    public BlockState State;
    //行数
    public int RowNumber;
    //列数
    public int ColumnNumber;
    //图块数量
    public int TotalCount;
    /// <summary>
    /// Leaves every field at its default.
    /// </summary>
    public LevelData()
    { }
    /// <summary>
    /// IconPath is not set by this constructor.
    /// </summary>
    public LevelData(int levelId, string mapPath, string blockPath, BlockState blockState, int rowNumber, int columnNumber, int totalCount)
    {
        LevelID = levelId;
        MapPath = mapPath;
        BlockPath = blockPath;
        State = blockState;
        RowNumber = rowNumber;
        ColumnNumber = columnNumber;
        TotalCount = totalCount;
    }
    public override string ToString()
    {
        return "LevelId: " + LevelID + "  MapPath: " + MapPath + "  Row: " + RowNumber + "  Col: " + ColumnNumber;
    }
}
