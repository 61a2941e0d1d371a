/*
 * Lets a UI image be dragged onto its target spot on a map. While it is unplaced it follows the
 * pointer and resizes depending on which side of a fixed x edge it is on. On drag end it snaps to
 * the map position if it is close enough, moves under the completed map, plays a scale bounce and
 * tells the game manager. Otherwise it tweens back home or stays where it was dropped. BlockData
 * holds the home position, sizes, target and placed flag that every handler shares.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BlockAnyItem : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler,
                     IPointerExitHandler, IPointerUpHandler,IDropHandler
{
    public BlockData _data = new BlockData();
    private RectTransform trans;
    
    private Image img;
    private void Awake()
    {
        trans = GetComponent<RectTransform>();
        // Recorded once as the home position. OnEndDrag later overwrites it when the block is
        // dropped inside the border but left of the right-hand edge.
        _data.OldPosition = trans.localPosition;
        img = GetComponent<Image>();
    }
    private bool CanPlace
    {
        get
        {
            // Snaps when within half the new width of the target. For example, NewSize.x 100 and a
            // distance of 40 gives 40 ≤ 50, which is true.
            if (Vector3.Distance(trans.localPosition, _data.MapPosition) <= _data.NewSize.x/2)
            {
                return true;
            }
            return false;
        }
    }
    private bool IsRight
    {
        get
        {
            // False at or left of -230 minus half the old width. For example, OldSize.x 80 puts
            // that edge at -270, so x -300 gives false.
            if (trans.localPosition.x <= (-230f-_data.OldSize.x/2))
                return false;
            else
                return true;
        }
    }
    private bool IsOutOfBorder
    {
        get
        {
            // Uses half the old size as a margin. For example, OldSize.y 100 keeps y inside only
            // from -310 to 310.
            if (trans.localPosition.y < (-360f + _data.OldSize.y / 2) || trans.localPosition.y > (360f - _data.OldSize.y / 2)|| trans.localPosition.x <= (-640f + _data.OldSize.x / 2))
                return true;
            else
                return false;
        }
    }
    public void OnDrag(PointerEventData eventData) {
        // Moving to last sibling draws the block above its siblings while it is dragged.
        transform.SetAsLastSibling();
        if (!_data.IsPlaced)
        {
            // Screen position is assigned directly, so the block's centre sits under the pointer.
            trans.position = eventData.position;
            if (IsRight)
                img.SetNativeSize();
            else
                trans.sizeDelta = _data.OldSize;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The placed flag makes a block snap only once; later drags and drops are ignored.
        if (CanPlace && !_data.IsPlaced) {
            Debug.Log("Canplace:  " + CanPlace);
            trans.localPosition = _data.MapPosition;
            _data.IsPlaced = true;
            GetComponent<Image>().SetNativeSize();
            // Requires a Canvas with this child path. Moving to first sibling draws the block
            // behind the map's other children.
            var mapCom = GameObject.Find("Canvas").transform.Find("_mapCompleteParent/UIMap");
            transform.parent = mapCom;
            transform.SetAsFirstSibling();
            FinishEffect();
        }
        else
        {
           
            Debug.Log("CanPlace:  " + CanPlace);
            if (!_data.IsPlaced)
            {
                GetComponent<RectTransform>().sizeDelta = _data.OldSize;
                if (IsRight)
                {
                    transform.DOLocalMove(_data.OldPosition, 0.3f);
                    Singleton<Sound>.Instance.PlayEffect("GoBack");
                }
                else
                {
                    if (IsOutOfBorder)
                    {
                        //本来在边界外的物体   
                        trans.localPosition = _data.OldPosition;
                    }
                    else
                    {
                        //不在边界外的物体,留在原地
                        _data.OldPosition = trans.localPosition;
                    }
                    Debug.Log("Stay Here!");
                }
            }
        }
        
    }    
    void FinishEffect()
    {
        Singleton<Sound>.Instance.PlayEffect("PlaceCorrect");
        // The manager is notified only after the grow and shrink tweens, about one second after
        // the snap.
        transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).OnComplete(BackToNormal);
        
    }
    void BackToNormal()
    {
        transform.DOScale(Vector3.one, 0.5f).OnComplete(()=> {
            Singleton<GameManager>.Instance.PlaceOneBlock();
        });
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        JudgeCanMove();
        img.SetNativeSize();

    }    

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_data.IsPlaced)
        {
            trans.sizeDelta = _data.OldSize;
        }

    }    
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_data.IsPlaced)
        {
            trans.sizeDelta = _data.OldSize;
        }
    }
    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log("OnDrop：  "+eventData.pointerDrag.name);
    }
    void JudgeCanMove()
    {
        Debug.Log("JudgeCanMove");
    }
}
