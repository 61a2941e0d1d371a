/// <summary>
/// 关卡模式：Scroll 为拖拽模式（模式A），Rule 为交换模式（模式B）
/// </summary>
public enum BlockState
{
    Scroll,
    Rule
}
