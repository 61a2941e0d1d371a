/// <summary>
/// 图块拖拽方向
/// </summary>
public enum MoveDirection
{
    Up,
    Down,
    Left,
    Right,
    None
}
