/*
 * Controls a block that starts in a scroll list and can be dragged onto the background map. While
 * unplaced, dragging lifts it onto the Canvas at its native size. A release near its map position
 * snaps it there, removes it from the list through BlockManager and plays an effect that reports
 * one placed block to GameManager. Any other release returns it to its list parent, where it
 * tweens home, snaps back or stays where dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using EventSystem = UnityEngine.EventSystems;

/// <summary>
/// 滚动视图控制脚本
/// </summary>
public class BlockScrollItem : MonoBehaviour, EventSystem.IDragHandler, EventSystem.IEndDragHandler
{
    public BlockData _data;//数据
    private RectTransform trans;
    private Transform oldParent;

    public BlockScrollItem()
    {
        // The data object is created here so Awake can write OldPosition into it.
        _data = new BlockData();
    }

    void Awake()
    {
        trans = GetComponent<RectTransform>();
        _data.OldPosition = trans.localPosition;
        oldParent = transform.parent;
    }

    bool HasAdd=false;//是否已经加到场景里

    private bool CanPlace
    {
        get
        {
            // Tolerance is half the target width: with NewSize.x of 200, the drop must land within
            // 100 units of MapPosition.
            return Vector3.Distance(trans.localPosition, _data.MapPosition) <= _data.NewSize.x / 2;
        }
    }
    private bool IsRight
    {
        get
        {
            // False only when the centre is left of -230 minus half the original width, for
            // example x -290 with width 100.
            return !(trans.localPosition.x <= -230 - _data.OldSize.x / 2);
        }
    }
    private bool IsOutOfBorder
    {
        get
        {
            // True when the block pokes past y ±360 or its left edge passes x -640.
            return !(trans.localPosition.y >= -360 + _data.OldSize.y / 2 && trans.localPosition.y <= 360 - _data.OldSize.y / 2 && trans.localPosition.x > -640 + _data.OldSize.x / 2);
        }
    }

    #region 拖拽事件
    /// <summary>
    /// 拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(EventSystem.PointerEventData eventData)
    {
        if (!_data.IsPlaced)
        {
            // Reparenting to the Canvas lets the block move outside the scroll view; SetNativeSize
            // then restores the sprite's own size.
            transform.parent = GameObject.Find("Canvas").transform;
            transform.SetAsLastSibling();
            transform.position = eventData.position;
            GetComponent<Image>().SetNativeSize();
        }
    }
    /// <summary>
    /// 结束拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(EventSystem.PointerEventData eventData)
    {

        if (CanPlace && !_data.IsPlaced)
        {
            trans.localPosition = _data.MapPosition;
            _data.IsPlaced = true;
            BlockManager.Instance.RemoveBlockScrollItem(this);
            Transform _panelTrans = GameObject.Find("Canvas").transform.Find("_blocksPanel");
            transform.parent = _panelTrans;
            transform.SetAsFirstSibling();
            FinishEffect();
        }
        else if (!_data.IsPlaced)
        {
            BlockManager.Instance.ClearMask();
            transform.SetParent(oldParent);
            // Back in the list, the block takes the manager's cell size, with 40 taken off the
            // height.
            trans.sizeDelta = new Vector2(BlockManager.Instance.WIDTH, BlockManager.Instance.HEIGHT - 40);
            if (IsRight)
            {
                Debug.Log(_data.OldPosition);
                transform.DOLocalMove(_data.OldPosition, 0.3f).OnComplete(() =>
                {
                    BlockManager.Instance.ReMask();
                });
                Sound.Instance.PlayEffect("GoBack");
            }
            else if (IsOutOfBorder)
            {
                trans.localPosition = _data.OldPosition;
            }
            else
            {
                // A drop inside the bounds and left of the list becomes the block's new resting
                // position.
                _data.OldPosition = trans.localPosition;
            }
        }

    }
    #endregion

    #region OK效果
    /// <summary>
    /// OK效果
    /// </summary>
    private void FinishEffect()
    {
        Sound.Instance.PlayEffect("PlaceCorrect");
        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).OnComplete(BackToNormal);
    }
    /// <summary>
    /// 复原
    /// </summary>
    private void BackToNormal()
    {
        transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
        {
            // HasAdd makes GameManager count this block only once.
            if (!HasAdd)
            {
                GameManager.Instance.PlaceOneBlock();
                HasAdd = true;
            }
        });
    }

    #endregion
}
