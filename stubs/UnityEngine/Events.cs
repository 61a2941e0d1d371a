// Stand-in for Unity's UnityEngine.Events: the UnityAction delegate and UnityEvent, the event a
// Button's onClick is. Listeners added from code are runtime state, so a copy made by Instantiate
// starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> m_Listeners;

        public void AddListener(UnityAction call)
        {
            if (m_Listeners == null)
            {
                m_Listeners = new List<UnityAction>();
            }
            m_Listeners.Add(call);
        }

        /// <summary>Calls the listeners in the order they were added; one added meanwhile waits for the next Invoke.</summary>
        public void Invoke()
        {
            if (m_Listeners == null)
            {
                return;
            }
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }
    }
}
