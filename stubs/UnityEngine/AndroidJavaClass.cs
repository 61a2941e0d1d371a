// Stands in for UnityEngine.AndroidJavaClass, whose only class is the Bmob pay SDK's "cn.bmob.pay.UnityHelper" (billing stand-in).
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        // Set by a test's own call only: makes `pay` answer paid. A reset clears it.
        internal static bool AnswerPaid;
        private static int orders;

        static AndroidJavaClass() => EngineHost.Resetting += () => AnswerPaid = false;

        public AndroidJavaClass(string className)
        {
            if (className != "cn.bmob.pay.UnityHelper")
            {
                throw new System.Exception("java.lang.ClassNotFoundException: " + className);
            }
        }

        // `init` is accepted; `pay` answers the object named by its last argument on the next frame.
        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("Pay SDK " + methodName + " " + string.Join(", ", args));
            if (methodName != "pay")
            {
                return;
            }
            string receiver = (string)args[args.Length - 1];
            string order = AnswerPaid ? "StandIn" + (++orders).ToString("D8") : null;
            EngineHost.RunOnMainThread(() =>
            {
                GameObject target = GameObject.Find(receiver);
                if (order == null)
                {
                    target.SendMessage("OnPay_Fail", "no payment was made (billing stand-in)");
                    return;
                }
                target.SendMessage("OnPay_OrderId", order);
                target.SendMessage("OnPay_Succeed", order);
            });
        }
    }
}
