// Stands in for UnityEngine.AndroidJavaClass. The only Java class there is the billing stand-in
// for the Bmob pay SDK, "cn.bmob.pay.UnityHelper": `init` is accepted; `pay` answers unpaid on the
// next frame, sending OnPay_Fail to the object named by its last argument. It answers paid
// (OnPay_OrderId, then OnPay_Succeed) only while a test has set AnswerPaid.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        internal const string PayHelper = "cn.bmob.pay.UnityHelper";
        internal const string UnpaidReason = "no payment was made (billing stand-in)";

        /// <summary>Set by a test's own call only: makes `pay` answer paid. A reset clears it.</summary>
        internal static bool AnswerPaid;
        private static int orders;

        private readonly string className;

        static AndroidJavaClass()
        {
            EngineHost.Resetting += () => AnswerPaid = false;
        }

        public AndroidJavaClass(string className)
        {
            this.className = className;
            if (className != PayHelper)
            {
                Debug.LogError("AndroidJavaClass: class " + className + " is absent");
            }
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (className != PayHelper)
            {
                Debug.LogError("AndroidJavaClass: class " + className + " is absent; " + methodName + " not called");
                return;
            }
            switch (methodName)
            {
                case "init":
                    Debug.Log("Pay SDK init " + string.Join(", ", args));
                    break;
                case "pay":
                    Pay(args);
                    break;
                default:
                    Debug.LogError("AndroidJavaClass: " + className + " has no static method " + methodName);
                    break;
            }
        }

        private static void Pay(object[] args)
        {
            string receiver = args.Length > 0 ? System.Convert.ToString(args[args.Length - 1]) : "";
            Debug.Log("Pay SDK pay " + string.Join(", ", args));
            bool paid = AnswerPaid;
            string orderId = paid ? "StandIn" + (++orders).ToString("D8") : null;
            EngineHost.RunOnMainThread(() =>
            {
                GameObject target = GameObject.Find(receiver);
                if (target == null)
                {
                    Debug.LogError("SendMessage: object " + receiver + " not found!");
                    return;
                }
                if (paid)
                {
                    target.SendMessage("OnPay_OrderId", orderId);
                    target.SendMessage("OnPay_Succeed", orderId);
                }
                else
                {
                    target.SendMessage("OnPay_Fail", UnpaidReason);
                }
            });
        }
    }
}
