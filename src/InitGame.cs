/// <summary>
/// 开始游戏事件，传入当前关卡数据
/// </summary>
public delegate void InitGame(LevelData data);
