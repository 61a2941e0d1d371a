/*
 * Handles payment results delivered by name as string messages: each one hides the loading panel,
 * then either shows an order or failure text or stores the purchase state.
 */
using UnityEngine;

public class PayManager : Singleton<PayManager>
{

    string SucceedStr;
    string FailStr;

    private void OnPay_OrderId(string orderId)
    {
        Singleton<UIManager>.Instance.UnLoadUI("UILoading");
        MonoBehaviour.print("OrderId = " + orderId);
        Singleton<UIPay>.Instance.PayText = "订单号：" + orderId;
    }

    private void OnPay_Succeed(string s)
    {
        Singleton<UIManager>.Instance.UnLoadUI("UILoading");
        SucceedStr = "支付成功";
        Singleton<UIManager>.Instance.UnLoadUI("UIPay");
        // A paid value of 2 set at first launch becomes 12 on the first success, and any later
        // success sets it to 100.
        if (PlayerPrefs.GetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol") < 12)
        {
            PlayerPrefs.SetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol", 12);
        }
        else
        {
            PlayerPrefs.SetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol", 100);
        }
    }

    private void OnPay_Fail(string reason)
    {
        Singleton<UIManager>.Instance.UnLoadUI("UILoading");
        Singleton<UIPay>.Instance.PayText = reason + " 支付失败";
        MonoBehaviour.print("Pay Fail, " + reason);
    }
}
