/*
 * Holds one puzzle block's state: its database order number, its original and placed sizes, its
 * original position, the position it should take on the background, and whether it has been
 * placed.
 */
using UnityEngine;

public class BlockData
{
    public int OrderId;//数据库Id
    public Vector2 OldSize;//图块原始大小
    public Vector2 NewSize;//放到背景上的最终大小
    public Vector3 OldPosition;//图块原始位置
    public Vector3 MapPosition;//放到背景应有的位置
    public BlockState State;//图块状态
    public bool IsPlaced;//是否已经放到背景上

    public BlockData(int orderId, Vector2 OldSize, Vector2 NewSize, Vector3 oldPosition, Vector3 mapPosition, bool isPlaced)
    {
        this.OrderId = orderId;
        this.OldSize = OldSize;
        this.NewSize = NewSize;
        OldPosition = oldPosition;
        MapPosition = mapPosition;
        IsPlaced = isPlaced;
    }

    /// <summary>
    /// Leaves every field at its default, so IsPlaced starts false and every vector is zero.
    /// </summary>
    public BlockData()
    {
    }

    public override string ToString()
    {
        return OrderId + "  " + OldSize + "  " + NewSize + "  " + OldPosition + "  " + MapPosition + "  " + IsPlaced;
    }
}
