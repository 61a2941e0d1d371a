/*
 * Snaps a horizontal ScrollRect between two pages, at normalized positions 0 and 1, from a swipe
 * on drag release or from the left and right buttons beside it. Every path sets Index, whose
 * setter picks the target position and shows or hides the buttons. Update then eases the scroll
 * toward that target whenever no drag is in progress. Awake must find the buttons and Start must
 * fill pages before Index is first set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    Button BtnLeft;
    Button BtnRight;
    ScrollRect scroll;
    List<float> pages = new List<float>();

    /// <summary>
    /// A value outside pages throws. Button visibility assumes exactly two pages: left is hidden on
    /// page 0 and right on page 1.
    /// </summary>
    public int Index
    {
        get
        {
            return m_index;
        }
        set
        {
            m_index = value;
            targethorizontal = pages[value];

            BtnLeft.gameObject.SetActive(value == 0 ? false : true);
            BtnRight.gameObject.SetActive(value == 1 ? false : true);
        }
    }

    float smooting = 8;
    float targethorizontal;
    bool isDrag;

    /// <summary>
    /// This is static, so the current page is shared by every ScrollPage instance.
    /// </summary>
    static int m_index;

    private void Awake()
    {
        BtnLeft = transform.parent.Find("BtnLeft").GetComponent<Button>();
        BtnRight = transform.parent.Find("BtnRight").GetComponent<Button>();

        BtnLeft.onClick.AddListener(OnBtnLeftCLick);
        BtnRight.onClick.AddListener(OnBtnRightCLick);

     
    }

    float startime;
    float delay = 0.1f;
    // Use this for initialization
    void Start()
    {
        scroll = transform.GetComponent<ScrollRect>();
        startime = Time.time;
        UpdatePages();
        Index = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDrag && pages.Count > 0)
        {
            // The Lerp factor is deltaTime times 8, about 0.13 at 60 frames per second, so each
            // frame closes roughly 13% of the remaining gap.
            scroll.horizontalNormalizedPosition = Mathf.Lerp(scroll.horizontalNormalizedPosition, targethorizontal, Time.deltaTime * smooting);
        }
    }

    float preX;
    float endX;
    public void OnBeginDrag(PointerEventData eventData)
    {
        preX = eventData.position.x;
        isDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        endX = eventData.position.x;
        isDrag = false;
        float mormal = scroll.horizontalNormalizedPosition;
        // The threshold is 1/(3*(pages.Count-Index)): with two pages it is 1/6 on page 0 and 1/3
        // on page 1. For example, releasing a leftward swipe on page 0 at 0.2 moves to page 1.
        if (mormal > 1f / (3 * (pages.Count - Index)) && endX < preX)
        {
            if (Index < pages.Count - 1)
            {
                Index++;
            }
        }
        if (mormal > 1f / (3 * (pages.Count - Index)) && endX > preX)
        {
            if (Index > 0)
            {
                Index--;
            }
        }
        // If neither condition holds, the view springs back to the current page.
        targethorizontal = pages[Index];
    }

    #region 翻页按钮
    public void OnBtnLeftCLick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Index = 0;
        targethorizontal = pages[0];
    }

    public void OnBtnRightCLick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Index = 1;
        targethorizontal = pages[1];
    }
    #endregion

    private void UpdatePages() {
        pages.Add(0f);
        pages.Add(1f);
    }
}
