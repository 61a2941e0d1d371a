/*
 * Plays a timed four-step hint animation. Each step destroys the previous tip image, activates the
 * next one, and loops it back and forth with DOTween. It then schedules the following step with
 * Invoke after CHANNGETIME seconds. The final step hides the whole panel.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 提示界面逻辑代码
/// </summary>
public class UITip : MonoBehaviour 
{

    private Transform tip1;
    private Transform tip2;
    private Transform tip3;
    private Transform tip4;
    private Transform block;

    /// <summary>
    /// Seconds each tip stays before the next step, so MoveUp, MoveRight, MoveDown, MoveLeft and
    /// Cancel run over 4 × 2 = 8 seconds.
    /// </summary>
    public const float CHANNGETIME = 2;

    void Awake()
    {
        tip1 = transform.Find("imgTip1");
        tip2 = transform.Find("imgTip2");
        tip3 = transform.Find("imgTip3");
        tip4 = transform.Find("imgTip4");
        block = transform.Find("imgBlock");
    }
    
	// Use this for initialization
	void Start () 
    {
        MoveUp();
	}
	

    /// <summary>
    /// 向上移动
    /// </summary>
    public void MoveUp()
    {
        // A loop count of -1 with Yoyo repeats forever, moving to local y 110 over one second and
        // back again.
        tip1.DOLocalMoveY(110, 1).SetLoops(-1, LoopType.Yoyo);
        // Invoke finds the method by its string name, so renaming MoveRight or any later step
        // breaks the chain.
        Invoke("MoveRight", CHANNGETIME); 
    }
    /// <summary>
    /// 向右移动
    /// </summary>
    public void MoveRight()
    {
        Destroy(tip1.gameObject);
        tip2.gameObject.SetActive(true);
        tip2.transform.DOLocalMove(new Vector3(-293, -60f), 1).SetLoops(-1, LoopType.Yoyo);
        Invoke("MoveDown", CHANNGETIME);
    }
    /// <summary>
    /// 向下移动
    /// </summary>
    public void MoveDown()
    {
        Destroy(tip2.gameObject);
        tip3.gameObject.SetActive(true);
        tip3.transform.DOLocalMove(new Vector3(-450, -233), 1).SetLoops(-1, LoopType.Yoyo);
        Invoke("MoveLeft", CHANNGETIME);
    }
    /// <summary>
    /// 向左移动
    /// </summary>
    public void MoveLeft()
    {
        Destroy(tip3.gameObject);
        tip4.gameObject.SetActive(true);
        tip4.transform.DOLocalMove(new Vector3(-575f, -57), 1).SetLoops(-1, LoopType.Yoyo);
        Invoke("Cancel", CHANNGETIME);
    }
    public void Cancel()
    {
        // Hides this panel as the last step instead of destroying it.
        this.gameObject.SetActive(false);
    }

}
