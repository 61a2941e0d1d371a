// Stands in for Unity's UnityEngine.Events: UnityAction and UnityEvent.
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Listeners added from code are runtime state: Instantiate does not copy them.
        [NonSerialized]
        private UnityAction m_Calls;

        public void AddListener(UnityAction call) => m_Calls += call;

        public void Invoke() => m_Calls?.Invoke();
    }
}
