/*
 * Wires the start screen's three buttons in Awake. Each click plays the SelectCorrect effect and
 * then opens another screen through the UIManager singleton. Start and About unload UIStart first,
 * while Setting leaves it loaded underneath. After LoadUI, the screen's behaviour component is
 * added only when isLoaded is false, so a screen reported as already loaded does not get a second
 * copy of its script.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开始界面的处理逻辑
/// </summary>
public class UIStart : MonoBehaviour
{
    private void Awake()
    {
        //给按钮绑定点击事件
        transform.Find("BtnStart").GetComponent<Button>().onClick.AddListener(OnBtnStartClick);
        transform.Find("BtnSetting").GetComponent<Button>().onClick.AddListener(OnBtnSettingClick);
        transform.Find("BtnAbout").GetComponent<Button>().onClick.AddListener(OnBtnAboutClick);
    }
    /// <summary>
    /// 开始按键
    /// </summary>
    void OnBtnStartClick()
    {
        //1.播放音效
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        //2.卸载当前UI，加载选卡界面
        Singleton<UIManager>.Instance.UnLoadUI("UIStart");
        // The second out value is discarded; only isLoaded decides whether UISelect needs its
        // component.
        GameObject selectView = Singleton<UIManager>.Instance.LoadUI("UISelect", out bool isLoaded, out bool _);
        if (!isLoaded)
        {
            selectView.AddComponent<UISelect>();
        }
    }
    /// <summary>
    /// 设置按键
    /// </summary>
    void OnBtnSettingClick()
    {
        //1.音效
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        //2.加载对应的UI
        GameObject settingView = Singleton<UIManager>.Instance.LoadUI("UISetting", out bool isLoaded, out bool _);
        if (!isLoaded)
        {
            settingView.AddComponent<UISetting>();
        }
    }
    /// <summary>
    /// 关于按键
    /// </summary>
    void OnBtnAboutClick()
    {
        //1.音效
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        //2.卸载当前的UI，加载下一级UI
        Singleton<UIManager>.Instance.UnLoadUI("UIStart");
        GameObject aboutView = Singleton<UIManager>.Instance.LoadUI("UIAbout", out bool isLoaded, out bool _);
        if (!isLoaded)
        {
            aboutView.AddComponent<UIAbout>();
        }
    }
}
