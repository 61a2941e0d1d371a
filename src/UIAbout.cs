/*
 * About panel with three buttons, each playing a click sound first. Exit hides this panel and
 * shows the start panel through UIManager, one button only plays the sound, and the other opens a
 * web page in the external browser.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIAbout : MonoBehaviour {

	// Use this for initialization
	void Awake () {       
        transform.Find("Content/BtnExit").GetComponent<Button>().onClick.AddListener(OnBtnExitClick);
        transform.Find("Content/BtnWeChat").GetComponent<Button>().onClick.AddListener(() => { OnBtnWeChatClick(); });
        transform.Find("Content/BtnWeiBo").GetComponent<Button>().onClick.AddListener(() => { OnBtnWeiBoClick(); });
    }

    /// <summary>
    /// 退出界面
    /// </summary>
    private void OnBtnExitClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        // The panel is hidden by its dictionary key rather than destroyed, so reopening reuses the
        // same instance. The exists and isActive results below are not needed here.
        Singleton<UIManager>.Instance.UnLoadUI("UIAbout");
        bool exists;
        bool isActive;
        Singleton<UIManager>.Instance.LoadUI("UIStart", out exists, out isActive);
    }
    /// <summary>
    /// 显示微信
    /// </summary>
    private void OnBtnWeChatClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
    }

    /// <summary>
    /// 跳转微博
    /// </summary>
    public void OnBtnWeiBoClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Application.OpenURL("http://weibo.com/exampleuser");
    }
}
