/*
 * Lets the player drag a block to swap it with a neighbouring one. On release, the drop offset
 * from the old position becomes an angle and then one of four directions, and BlockManager picks
 * the block in that direction. If that block lies within one block size, both blocks tween into
 * each other's old positions. If either block then sits on its map position, the whole arrangement
 * is checked, and a finished puzzle disables every sibling's script and wins after a second.
 */
using UnityEngine;
using DG.Tweening;
using EventSystem = UnityEngine.EventSystems;
/// <summary>
///  图块移动
/// </summary>
public class BlockRuleItem : MonoBehaviour,EventSystem.IDragHandler,EventSystem.IEndDragHandler {

    public BlockData data;
    float interval=0.3f;
    private bool CanPlace//判断图块是否放入规定位置
    {
        get
        {
          // True when the block is within a third of its width from its map position; a 90-wide
          // block must be within 30 units.
          return  Vector3.Distance(transform.localPosition, data.MapPosition) <= GetComponent<RectTransform>().sizeDelta.x / 3;
        }
    }

    public bool IsPlaced
    {
        get 
        {
          Vector3 distance = transform.localPosition -data.MapPosition;
          // Tight 0.1 tolerance, checked only after a swap tween has set the position exactly.
          return distance.magnitude < 0.1f;
        }
    }

    //拖拽
    public void OnDrag(EventSystem.PointerEventData eventData)
    {
        // Moves the block to the end of its siblings so it draws above the others while it follows
        // the pointer.
        transform.SetAsLastSibling();
        transform.position = eventData.position;
    }

    //计算向量夹角
    public static float VectorAngle(Vector2 from, Vector2 to)
    {
        var same = Vector3.Cross(from, to);
        float angle = Vector2.Angle(from, to);
        // Cross z is positive for a counterclockwise turn, so those angles come back negative and
        // the result lies in -180 to 180; for example, (1,0) to (0,1) gives -90, which is Up.
        return (same.z > 0) ? -angle : angle;
    }
    //结束拖拽
    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //画线
        Debug.DrawLine(data.OldPosition, transform.localPosition,Color.red, 3,true);
        //判断方向
        Vector2 a =new Vector2(1,0);
        Vector2 c = transform.localPosition - data.OldPosition;
        float angle = VectorAngle(a, c);
        var dir = GetDirection(angle);
        if (dir == MoveDirection.None)
        {
            // Diagonal drops fall into the gaps between the direction bands and simply snap back.
            transform.DOLocalMove(data.OldPosition, interval);
            return;
        }
        Debug.Log(dir);
        BlockRuleItem _toChange = BlockManager.Instance.CanPlace(this, dir);
        //无法放置
        if (_toChange == null)
        {
            data.IsPlaced = false;
            transform.DOLocalMove(data.OldPosition, interval);
            return;
        }
        float disToChange = Vector3.Distance(data.OldPosition, _toChange.data.OldPosition);
        // Swaps only if the target's old position is at most one block width or height away,
        // comparing truncated integers, so 100.4 units still counts for a 100-wide block.
        if ((int)disToChange <= (int)GetComponent<RectTransform>().sizeDelta.x || (int)disToChange <= (int)GetComponent<RectTransform>().sizeDelta.y)
        {
            Vector3 _t = data.OldPosition;
            Vector3 _f = _toChange.data.OldPosition;
            // Old positions are exchanged in the data first, so each later drag measures from the
            // block's new cell.
            _toChange.data.OldPosition = _t;
            data.OldPosition = _f;
            _toChange.transform.DOLocalMove(_t, interval);
            transform.DOLocalMove(_f, interval).OnComplete(() =>
            {
                if (_toChange.IsPlaced || IsPlaced)
                {
                    bool IsFinished = BlockManager.Instance.JudgeBlockRuleList();
                    if (IsFinished)
                    {
                        foreach (Transform t in transform.parent)
                        {
                            t.GetComponent<BlockRuleItem>().enabled = false;
                        }
                        // Win is called by name through Invoke after one second, once every
                        // block's script is disabled so no further drags start.
                        Invoke("Win", 1);
                    }
                }
            });
        }
        else
        {
            transform.DOLocalMove(data.OldPosition, interval);
        }
    }
    //Win
    private void Win()
    {
        BlockManager.Instance.ShowCompleteMap();
        GameManager.Instance.WinGameHandle();
    }
    //OK效果
    public void FinishEffect()
    {
        transform.SetAsLastSibling();
        Sound.Instance.PlayEffect("PlaceCorrect");
        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).OnComplete(BackToNormal);
    }
    //复原
    private void BackToNormal()
    {
        transform.DOScale(Vector3.one, 0.5f).OnComplete(() => { return; });
    }

    //计算方向
    private MoveDirection GetDirection(float angle)
    {
        MoveDirection dir;
        // Each direction covers a 60-degree band around its axis; angles such as 45 or -135 give
        // None.
        if (angle >= -120 && angle <= -60)
        {
            dir = MoveDirection.Up;
        }
        else if (angle >= 60 && angle <= 120)
        {
            dir = MoveDirection.Down;
        }
        else if (angle >= -30 && angle <= 30)
        {
            dir = MoveDirection.Right;
        }
        else
        if (angle >= -180 && angle <= -150 || angle >= 150 && angle <= 180)
        {
            dir = MoveDirection.Left;
        }
        else
        {
            dir = MoveDirection.None;
        }
        return dir;
    }
}
