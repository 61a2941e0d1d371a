/*
 * Victory screen: Awake finds the BtnNext and BtnBack buttons, and Start attaches click handlers
 * that each write a debug log line.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏胜利界面
/// </summary>
public class UIWin : MonoBehaviour 
{
    Button BtnNext;
    Button BtnBack;

    /// <summary>
    /// Lookups happen in Awake so both fields are set before Start binds the listeners.
    /// </summary>
    void Awake()
    {
        BtnNext = transform.Find("BtnNext").GetComponent<Button>();
        BtnBack = transform.Find("BtnBack").GetComponent<Button>();
    }

	// Use this for initialization
	void Start () 
    {
        //绑定点击事件
        BtnNext.onClick.AddListener(OnBtnNextClick);
        BtnBack.onClick.AddListener(OnBtmBackClick);
	}

    /// <summary>
    /// 进入下一关按钮
    /// </summary>
    private void OnBtnNextClick()
    {
        Debug.Log("OnBtnNextClick");
    }

    /// <summary>
    /// 返回主界面按钮
    /// </summary>
    private void OnBtmBackClick()
    {
        Debug.Log("OnBtmBackClick");
    }
}
