/*
 * Purchase panel that shows one of two layouts, chosen by a stored counter. A click on BtnZhiFuBao
 * shows a loading screen and calls a static "pay" method on an Android Java helper class, with
 * arguments picked by the same counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPay : Singleton<UIPay>
{
    private Button BtnZhiFuBao;
    private Button BtnWeChat;

    /// <summary>
    /// Exactly one of the "first" and "second" children is active.
    /// </summary>
    private bool FirstShow
    {
        set
        {
            transform.Find("first").gameObject.SetActive(value);
            transform.Find("second").gameObject.SetActive(!value);
        }
    }

    public string PayText
    {
        set
        {
            transform.Find("PayText").GetComponent<Text>().text = value;
        }
    }

    protected override void Awake()
    {
        // The Singleton base Awake runs before the buttons are wired.
        base.Awake();
        transform.Find("BtnBack").GetComponent<Button>().onClick.AddListener(OnBtnBackClick);
        BtnZhiFuBao = transform.Find("BtnZhiFuBao").GetComponent<Button>();
        BtnWeChat = transform.Find("BtnWeChat").GetComponent<Button>();
        BtnZhiFuBao.onClick.AddListener(OnBtnZhiFuBaoClick);
        BtnWeChat.onClick.AddListener(OnBtnWeChatClick);
    }

    private void OnBtnBackClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Singleton<UIManager>.Instance.UnLoadUI("UIPay");
    }

    public void SetImage()
    {
        // A missing key reads as 0, so a fresh install shows the first layout; 12 or more shows
        // the second.
        if (PlayerPrefs.GetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol")<12)
        {
            FirstShow = true;
        }
        else
        {
            FirstShow = false;
        }
    }

    private void OnBtnZhiFuBaoClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        bool finish = false;
        Singleton<UIManager>.Instance.LoadUI("UILoading",out finish,out finish);
        // AndroidJavaClass reaches Java code only in an Android player.
        AndroidJavaClass jc = new AndroidJavaClass("cn.bmob.pay.UnityHelper");
        // This uses the same threshold of 12 as SetImage, so the layout shown and the argument set
        // sent agree.
        if (PlayerPrefs.GetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol") < 12)
        {
            jc.CallStatic("pay", "益智地图拼图", "此次购买可以解锁3~12关", "6", "0", "unityObj");
        }
        else
        {
            jc.CallStatic("pay", "益智地图拼图", "此次购买可以解锁剩余的所有关卡", "12", "0", "unityObj");
        }
    }

    private void OnBtnWeChatClick()
    {
      
    }
}
