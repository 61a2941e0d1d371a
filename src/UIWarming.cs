/*
 * Drives a confirmation dialog for going back to the card selection screen. Cancel unloads
 * UIWarming. Confirm unloads the dialog, clears the game through GameManager, unloads UINext,
 * removes UITip, and loads UISelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 返回主界面警告界面
/// </summary>
public class UIWarming : MonoBehaviour
{
    private void Awake()
    {
        //取消按钮
        transform.Find("Content/BtnCancel").GetComponent<Button>().onClick.AddListener(delegate
        {
            //点击音效
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            //取消警告界面
            Singleton<UIManager>.Instance.UnLoadUI("UIWarming");
        });
        //确定按钮
        transform.Find("Content/BtnSure").GetComponent<Button>().onClick.AddListener(delegate
        {
            //点击音效
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            //销毁警告界面
            Singleton<UIManager>.Instance.UnLoadUI("UIWarming");
            //点击音效
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            //游戏回归到选择界面
            Debug.Log("OnBtnBackClick");
            //1.清空游戏处理对象
            Singleton<GameManager>.Instance.ClearGameHandle();
            //2.销毁UINext界面
            Singleton<UIManager>.Instance.UnLoadUI("UINext");
            //3销毁Tip界面
            Singleton<UIManager>.Instance.UIDic.Remove("UITip");
            // UITip is dropped from UIDic directly rather than through UnLoadUI, so its scene
            // object is found and destroyed here. Every child named UITip under Canvas/_UIParent
            // is destroyed, whether there is one or several.
            Transform tempTr = GameObject.Find("Canvas/_UIParent").transform;
            foreach (Transform item in tempTr)
            {
                if (item.gameObject.name == "UITip")
                {
                    GameObject.Destroy(item.gameObject);
                }
            }
            //4.加载选卡界面
            Singleton<UIManager>.Instance.LoadUI("UISelect", out bool _, out bool _);
        });
    }
}
