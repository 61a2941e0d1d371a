// Stands in for Unity's UnityEngine.EventSystems: the pointer handlers, PointerEventData, and the host's pointer.
using System;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        // Screen pixels, which are the canvas's world space.
        public Vector2 position { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    // Each event goes, as in Unity, to the nearest object from the target up that has an active,
    // enabled handler for it, and there to each such handler. Drops are not sent.
    public static class EventSystem
    {
        // A tap at target's screen position: pointer-up, then click. False when nothing takes it.
        public static bool Click(GameObject target)
        {
            var data = new PointerEventData { position = target.transform.position };
            GameObject press = Find<IPointerClickHandler>(target);
            Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            return press != null;
        }

        // Press on target, five drag steps to the screen point to, release there. A drag is no click.
        public static bool Drag(GameObject target, Vector2 to)
        {
            Vector2 from = target.transform.position;
            GameObject press = Find<IPointerClickHandler>(target);
            GameObject drag = Find<IDragHandler>(target);
            var data = new PointerEventData { position = from, pointerDrag = drag };
            if (drag == null)
            {
                return false;
            }
            Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
            if (press != drag)
            {
                Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            }
            for (int i = 1; i <= 5; i++)
            {
                data.position = from + (to - from) * (i / 5f);
                Send<IDragHandler>(drag, h => h.OnDrag(data));
            }
            if (press == drag)
            {
                Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            }
            Send<IEndDragHandler>(drag, h => h.OnEndDrag(data));
            return true;
        }

        private static bool Live<T>(Component c) => c is T && c is Behaviour b && b.isActiveAndEnabled;

        private static GameObject Find<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t.gameObject.components.Exists(Live<T>))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Each handler is checked when its turn comes; an exception is logged and the rest go on.
        private static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (Component c in go ? go.components.ToArray() : new Component[0])
            {
                if (Live<T>(c))
                {
                    EngineHost.Guard(() => call((T)(object)c));
                }
            }
        }
    }
}
